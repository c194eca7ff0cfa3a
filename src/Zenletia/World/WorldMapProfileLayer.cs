/*
 * Shows one user's profile: the local user's, or another user's when a non-empty id is passed in.
 * The profile is fetched from the server with ApiRequest.GameFriendProfile. Initialize picks the
 * id and calls Show, whose success callback fills the header, status message, world-info and
 * battle-info panels, selects the world tab and only then calls the base two-argument Show; a
 * failed fetch closes the layer instead. For another user the edit buttons are disabled and heart
 * request and send buttons appear, whose state is kept in step with the profile's enableHeart
 * flags and with CFaceBook_Manager. A long status message scrolls by a coroutine that Close stops
 * before hiding the layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Extensions;

namespace Zenletia.World
{
    public class WorldMapProfileLayer : Zenletia.Support.LayerManager
    {
        public delegate void VoidEvent();
        /// <summary>
        /// Raised when the image list layer opened from this layer reports refreshed data; see
        /// OnProfilePictureClicked and OnProfileFrameClicked.
        /// </summary>
        public event VoidEvent onRefreshProfilePictureList;
        public event VoidEvent onRefreshProfileFrameList;
        
        /// <summary>
        /// Id of the user whose profile is shown; SetProfile compares it with the local user's mid
        /// to choose between own-profile mode and friend mode.
        /// </summary>
        string mid;

        /// <summary>
        /// Last profile received in Show; the heart callbacks clear its enableHeartRequest or
        /// enableHeartSend flag locally once that action is done.
        /// </summary>
        GameFriendProfile gameFriendProfile;

        UISprite profileTitle;
        UserProfileUI profileUi;

        /// <summary>
        /// Shown only when the fetched profile has no frame of its own.
        /// </summary>
        GameObject defaultPictureFrame;

        Zenletia.Common.Button nickNameChangeButton;
        UILabel statusMessage;
        UILabel defaultMessage;         // 프로필 초기 설정값.

        // 스테이터스 영역.
        GameObject worldInfoOn;
        GameObject worldInfoOff;

        GameObject panelWorldInfo;
        GameObject panelBattleInfo;

        UILabel stageNum;
        UILabel starNum;

        GameObject battleInfoOn;
        GameObject battleInfoOff;

        UILabel winNum;
        UILabel loseNum;
        UILabel winRatioNum;

        UISprite levelIcon;
        UILabel levelNum;
        UILabel gradeName;

        /// <summary>
        /// Three pet slots, each with Empty and Image children that SetBattleInfo toggles.
        /// </summary>
        GameObject[] petSlot;

        // 프로필 사진, 프레임 변경 버튼 표시
        GameObject myButton;
        GameObject friendButton;

        GameObject profilePictureNew;
        Zenletia.Common.Button profilePictureButton;

        GameObject profileFrameNew;
        Zenletia.Common.Button profileFrameButton;

        // 테스트
        GameObject requestButton;
        GameObject requestButtonEnable;
        GameObject requestButtonDisable;

        UISprite requestIcon;
        UILabel requestText;
        UILabel requestDoneText;

        GameObject sendButton;
        GameObject sendButtonEnable;
        GameObject sendButtonDisable;

        UISprite sendIcon;
        UILabel sendText;
        UILabel sendDoneText;

        /// <summary>
        /// Turned off while a heart request or send is in progress, so the title close button
        /// cannot be used until one of the callbacks turns it back on.
        /// </summary>
        BoxCollider closeBoxCollider;

        /// <summary>
        /// Icon colors captured in SetProfile before any dimming, so the disable methods scale the
        /// unfaded color and the enable methods restore it exactly.
        /// </summary>
        Color requestIconOriginalColor;
        Color sendIconOriginalColor;

        /// <summary>
        /// Set only when the scroll coroutine starts; Close uses it to tell whether there is a
        /// tween to stop and destroy.
        /// </summary>
        TweenPosition statusMessageTweenPosition;

        /// <summary>
        /// Defaults to the local user; a non-empty string in param[0] selects another user instead.
        /// Show is asynchronous, so the layer's content is filled only after the server answers.
        /// </summary>
        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            mid = LocalInfo.instance.User.mid;

            if(param != null && param.Length > 0)
            {
                if(param[0] != null && string.IsNullOrEmpty((string)param[0]) == false)
                {
                    mid = (string)param[0];
                }
            }

            Show();
        }

        protected override void GetRefObject()
        {
            // Three entries, matching the pet loops here and in SetBattleInfo.
            petSlot = new GameObject[3];

            Transform tr = this.transform;

            profileTitle = tr.Find("Title/Text").GetComponent<UISprite>();
            profileUi = gameObject.GetComponent<UserProfileUI>();

            defaultPictureFrame = tr.Find("Profile/Picture/Profile_Box").gameObject;

            nickNameChangeButton = tr.Find("Profile/Desc/Name_Box/EditButton").GetComponent<Zenletia.Common.Button>();
            statusMessage = tr.Find("Profile/Desc/Status_Message_Panel/Status_Message").GetComponent<UILabel>();
            defaultMessage = tr.Find("Profile/Desc/Status_Message_Panel/Default_Message").GetComponent<UILabel>();

            // 스테이터스 영역.
            worldInfoOn = tr.Find("WorldInfo/On").gameObject;
            worldInfoOff = tr.Find("WorldInfo/Off").gameObject;

            battleInfoOn = tr.Find("BattleInfo/On").gameObject;
            battleInfoOff = tr.Find("BattleInfo/Off").gameObject;

            panelWorldInfo = tr.Find("PanelWorldInfo").gameObject;
            panelBattleInfo = tr.Find("PanelBattleInfo").gameObject;

            stageNum = tr.Find("PanelWorldInfo/Stage/StageNum").GetComponent<UILabel>();
            starNum = tr.Find("PanelWorldInfo/Star/StarNum").GetComponent<UILabel>();
            
            winNum = tr.Find("PanelBattleInfo/Win/Num").GetComponent<UILabel>();
            loseNum = tr.Find("PanelBattleInfo/Lose/Num").GetComponent<UILabel>();
            winRatioNum = tr.Find("PanelBattleInfo/WinRatio/Num").GetComponent<UILabel>();

            levelIcon = tr.Find("PanelBattleInfo/Level/Icon").GetComponent<UISprite>();
            levelNum = tr.Find("PanelBattleInfo/Level/Num").GetComponent<UILabel>();
            gradeName = tr.Find("PanelBattleInfo/Grade/Name").GetComponent<UILabel>();
            
            // Slot objects are named by index, PanelBattleInfo/Pet/0 to PanelBattleInfo/Pet/2.
            for (int i = 0; i < 3; i++)
                petSlot[i] = tr.Find(string.Format("PanelBattleInfo/Pet/{0}", i)).gameObject;

            // 프로필 사진, 프레임 변경 버튼 표시
            myButton = tr.Find("Button/Me").gameObject;
            friendButton = tr.Find("Button/Friend").gameObject;

            profilePictureNew = tr.Find("PrifleButton/ProfilePicture/Enable/New").gameObject;
            profilePictureButton = tr.Find("PrifleButton/ProfilePicture").GetComponent<Zenletia.Common.Button>();

            profileFrameNew = tr.Find("PrifleButton/ProfileFrame/Enable/New").gameObject;
            profileFrameButton = tr.Find("PrifleButton/ProfileFrame").GetComponent<Zenletia.Common.Button>();

            // 테스트
            requestButton = tr.Find("Button/Friend/Request_Heart").gameObject;
            requestButtonEnable = tr.Find("Button/Friend/Request_Heart/Button_Enable").gameObject;
            requestButtonDisable = tr.Find("Button/Friend/Request_Heart/Button_Disable").gameObject;

            requestIcon = tr.Find("Button/Friend/Request_Heart/Icon").GetComponent<UISprite>();
            requestText = tr.Find("Button/Friend/Request_Heart/Request").GetComponent<UILabel>();
            requestDoneText = tr.Find("Button/Friend/Request_Heart/Done").GetComponent<UILabel>();

            sendButton = tr.Find("Button/Friend/Send_Heart").gameObject;
            sendButtonEnable = tr.Find("Button/Friend/Send_Heart/Button_Enable").gameObject;
            sendButtonDisable = tr.Find("Button/Friend/Send_Heart/Button_Disable").gameObject;

            sendIcon = tr.Find("Button/Friend/Send_Heart/Icon").GetComponent<UISprite>();
            sendText = tr.Find("Button/Friend/Send_Heart/Send").GetComponent<UILabel>();
            sendDoneText = tr.Find("Button/Friend/Send_Heart/Done").GetComponent<UILabel>();

            closeBoxCollider = tr.Find("Title/Close").GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Resets to the own-profile defaults: world tab highlighted, own buttons shown, New badges
        /// hidden, and both panels hidden until ShowWorldInfo picks one.
        /// </summary>
        protected override void SetActiveStatus()
        {
            worldInfoOn        .SetActive(true);
            worldInfoOff       .SetActive(false);

            battleInfoOn       .SetActive(false);
            battleInfoOff      .SetActive(true);

            myButton           .SetActive(true);
            friendButton       .SetActive(false);

            profilePictureNew  .SetActive(false);
            profilePictureButton.SetButtonEnable(true);

            profileFrameNew    .SetActive(false);
            profileFrameButton .SetButtonEnable(true);

            panelWorldInfo     .gameObject.SetActive(false);
            panelBattleInfo    .gameObject.SetActive(false);
        }

        #region 프로필 정보 가져오기.

        /// <summary>
        /// Fetches the profile for mid and, on success, fills every part of the layer in a fixed
        /// order before calling the base two-argument Show.
        /// </summary>
        void Show()
        {
            Hashtable hash = new Hashtable();
            hash.Add("friendMid", mid);

            ApiRequest.GameFriendProfile(hash).Call(
                result =>
                {
                    gameFriendProfile = result.gameFriendProfile;
                    // bool.ToString gives "True" or "False"; SetProfile compares these strings
                    // with "False" to decide which heart buttons to dim.
                    CFaceBook_Manager.instance.EnableHeartSend = gameFriendProfile.enableHeartSend.ToString();
                    CFaceBook_Manager.instance.EnableHeartRequest = gameFriendProfile.enableHeartRequest.ToString();

                    SetProfile();
                    SetWorldInfo();
                    SetBattleInfo();

                    // Starts on the world tab, which also plays the input sound.
                    ShowWorldInfo();

                    Show(null, null);
                },
                    errorType =>
                {
                    Zenletia.Support.Logger.Debug(errorType.ToString());
                    // A failed fetch logs the error type and hides the layer instead of showing
                    // it.
                    Close();
                }
            );
        }

        /// <summary>
        /// Chooses friend mode or own-profile mode from mid, then fills the shared parts: picture,
        /// frame, status message and heart buttons.
        /// </summary>
        void SetProfile()
        {
            // Someone else's profile: picture, frame and nickname editing are disabled and the
            // friend buttons replace the own buttons.
            if(mid != LocalInfo.instance.User.mid)
            {
                profileTitle.spriteName = "profile_tittle_friend";

                myButton.SetActive(false);
                friendButton.SetActive(true);

                profilePictureButton.SetButtonEnable(false);
                profileFrameButton.SetButtonEnable(false);

                nickNameChangeButton.SetButtonEnable(false);
            }
            else
            {
                // Own profile: each New badge follows the local user's matching flag.
                profilePictureNew.SetActive(LocalInfo.instance.User.HasNewProfilePicture);
                profileFrameNew.SetActive(LocalInfo.instance.User.HasNewProfileFrame);

                nickNameChangeButton.SetButtonEnable(true);
            }

            profileUi.Refresh(gameFriendProfile);

            defaultPictureFrame.SetActive(!gameFriendProfile.HasFrame());

            // Must run before disableRequestHeart or disableSendHeart below, which scale these
            // saved colors; capturing them after dimming would make the dimmed color the baseline.
            requestIconOriginalColor = requestIcon.color;
            sendIconOriginalColor = sendIcon.color;

            if (string.IsNullOrEmpty(gameFriendProfile.statusMessage) == false)
            {
                statusMessage.text = gameFriendProfile.statusMessage;         
            }
            else
            {
                // A null or empty message falls back to the localized default text, drawn in the
                // Default_Message label's color.
                statusMessage.text = ScriptLocalization.Get("Text.DefaultMessage");
                statusMessage.color = defaultMessage.color;
            }

            // 프로필 글자 수 표시 반영.
            if(statusMessage.width > 320)
            {
                // Started by name so Close can stop it with StopCoroutine using the same name. A
                // label 400 wide scrolls, while one 300 wide stays still.
                StartCoroutine("statusMessageMove");
            }

            // Both flags must be set; each button is dimmed only when its own flag reads "False",
            // and is otherwise left in its current state.
            if (string.IsNullOrEmpty(CFaceBook_Manager.instance.EnableHeartSend) == false && string.IsNullOrEmpty(CFaceBook_Manager.instance.EnableHeartRequest) == false)
            {
                if (CFaceBook_Manager.instance.EnableHeartSend.Equals("False") == true)
                {
                    disableSendHeart();
                }

                if (CFaceBook_Manager.instance.EnableHeartRequest.Equals("False") == true)
                {
                    disableRequestHeart();
                }
            }
        }

        void SetWorldInfo()
        {
            stageNum.text = gameFriendProfile.activeStage.ToString();
            // Shows stars against a maximum of three per stage, in NGUI color markup. For example,
            // 45 stars with lastStageNum 20 gives "45/[FFFB00]60[-]", with only the 60 colored.
            starNum  .text = string.Format("{0}/[FFFB00]{1}[-]", gameFriendProfile.adventureModeProfile.star, SharedData.instance.lastStageNum * 3);
        }

        void SetBattleInfo()
        {
            winNum.text = gameFriendProfile.matchModeProfile.win.ToString();
            loseNum.text = gameFriendProfile.matchModeProfile.lose.ToString();
            // Win rate as a truncated percent; see CalcuPCT.
            winRatioNum.text = string.Format("{0}%", CalcuPCT(gameFriendProfile.matchModeProfile.win, gameFriendProfile.matchModeProfile.lose));

            levelIcon.spriteName = ZenleTiaUtils.GetLevelSpriteName(gameFriendProfile.matchModeProfile.level);
            levelNum.text = string.Format("Lv.{0}", gameFriendProfile.matchModeProfile.level);
            // The localization key is "Text.Battle.Grade" followed by the value GetConvertGrade
            // returns for the match level.
            gradeName.text = ScriptLocalization.Get("Text.Battle.Grade" + ZenleTiaUtils.GetConvertGrade(gameFriendProfile.matchModeProfile.level));
            
            // With no pet list, the slots keep whatever state they already have.
            if (gameFriendProfile.matchModeProfile.activePets != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    // A slot counts as filled only when its entry exists and its pet id is zero or
                    // more; otherwise the Empty child is shown instead.
                    if (gameFriendProfile.matchModeProfile.activePets[i] != null && gameFriendProfile.matchModeProfile.activePets[i].pet >= 0)
                    {
                        petSlot[i].transform.Find("Empty").gameObject.SetActive(false);
                        petSlot[i].transform.Find("Image").gameObject.SetActive(true);

                        UITexture petTexture = petSlot[i].transform.Find("Image").GetComponent<UITexture>();

                        Pet pet = PetInspector.instance.GetPetInfo(gameFriendProfile.matchModeProfile.activePets[i].pet, true);

                        petTexture.mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
                        // Sizes the texture to its pixel dimensions first, then halves it.
                        petTexture.MakePixelPerfect();
                        petTexture.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

                        petTexture.gameObject.MakeObjectSlopping();
                    }
                    else
                    {
                        petSlot[i].transform.Find("Empty").gameObject.SetActive(true);
                        petSlot[i].transform.Find("Image").gameObject.SetActive(false);
                    }
                }
            }            
        }

        /// <summary>
        /// Tab switch: each On/Off pair and the two panels are set to opposite states, so one tab
        /// and one panel show.
        /// </summary>
        void ShowWorldInfo()
        {
            SoundManager.instance.PlaySound("input_common");

            worldInfoOn        .SetActive(true);
            worldInfoOff       .SetActive(false);

            battleInfoOn       .SetActive(false);
            battleInfoOff      .SetActive(true);

            panelWorldInfo     .SetActive(true);
            panelBattleInfo    .SetActive(false);
        }

        /// <summary>
        /// Mirror of ShowWorldInfo for the battle tab.
        /// </summary>
        void ShowBattleInfo()
        {
            SoundManager.instance.PlaySound("input_common");

            worldInfoOn        .SetActive(false);
            worldInfoOff       .SetActive(true);

            battleInfoOn       .SetActive(true);
            battleInfoOff      .SetActive(false);

            panelWorldInfo     .SetActive(false);
            panelBattleInfo    .SetActive(true);
        }

        /// <summary>
        /// Adds a TweenPosition once. Then every 8 seconds it rewinds the tween and scrolls the
        /// label from x 180 to -180 minus its width over 8 seconds, so each pass ends as the next
        /// begins. With a width of 500 the label travels from 180 to -680. It runs until Close
        /// stops it.
        /// </summary>
        IEnumerator statusMessageMove()
        {
            statusMessageTweenPosition = statusMessage.gameObject.AddComponent<TweenPosition>();

            while(true)
            {
                statusMessageTweenPosition.ResetToBeginning();
                statusMessageTweenPosition.from = new Vector3(180, 0, 0);
                statusMessageTweenPosition.to = new Vector3((-180) + -statusMessage.width, 0, 0);
                statusMessageTweenPosition.duration = 8;

                statusMessageTweenPosition.PlayForward();

                yield return new WaitForSeconds(8);
            }
        }

        #endregion

        #region 유틸.

        /// <summary>
        /// Percent of wins over all matches, truncated by the int cast. 3 wins and 1 loss give 75,
        /// and 2 and 1 give 66 (66.67 cut down). No matches give 0 instead of dividing by zero.
        /// </summary>
        int CalcuPCT(int win, int lose)
        {
            if(win + lose == 0)
                return 0;

            return (int)(((float)win / (win + lose)) * 100);
        }

        #endregion

        #region 렌딩컵 테스트

        void ShowCouponInfoLayer()
        {
            SceneManager.instance.ShowLayer("CouponInfoLayer", SceneManager.HidePrevLayerType.ONE);
        }

        void ShowPurchaseInfoLayer()
        {
            SceneManager.instance.ShowLayer("PurchaseInfo_Layer", SceneManager.HidePrevLayerType.ONE);
        }

        /// <summary>
        /// Asks for confirmation with the friend's name cut to 8 characters plus "...", so
        /// "ABCDEFGHIJ" becomes "ABCDEFGH...". The profile is stored in
        /// CFaceBook_Manager.RequestFriend before the call.
        /// </summary>
        void RequestHeart()
        {
            // Locks closing until one of the three callbacks below runs; each of them turns the
            // collider back on.
            closeBoxCollider.enabled = false;

            string name = gameFriendProfile.displayName;

            if (name.Length > 8)
                name = name.Substring(0, 8) + "...";

            CFaceBook_Manager.instance.RequestFriend = gameFriendProfile;

            HeartManager.instance.RequestHeart(gameFriendProfile,
                                                string.Format(ScriptLocalization.Get("Text.Question.RequestHeart"), name),
                                                () =>
                                                {
                                                    disableRequestHeart();

                                                    gameFriendProfile.enableHeartRequest = false;

                                                    closeBoxCollider.enabled = true;
                                                },
                                                apiErrorType =>
                                                {
                                                    // NO_SUCH_USER is handled like success: the button
                                                    // is marked done and the local flag cleared, so it
                                                    // cannot be retried. Any other error only unlocks
                                                    // closing.
                                                    if(apiErrorType == ApiErrorType.NO_SUCH_USER)
                                                    {
                                                        disableRequestHeart();

                                                        gameFriendProfile.enableHeartRequest = false;
                                                        closeBoxCollider.enabled = true;
                                                    }
                                                    else
                                                    {
                                                        closeBoxCollider.enabled = true;
                                                    }
                                                },
                                                () =>
                                                {
                                                    // The third callback only unlocks closing and leaves
                                                    // the button usable.
                                                    closeBoxCollider.enabled = true;
                                                });
        }

        /// <summary>
        /// Same flow as RequestHeart, for sending a heart; the profile is stored in
        /// CFaceBook_Manager.SendFriend.
        /// </summary>
        void SendHeart()
        {
            closeBoxCollider.enabled = false;

            string name = gameFriendProfile.displayName;

            if (name.Length > 8)
                name = name.Substring(0, 8) + "...";

            CFaceBook_Manager.instance.SendFriend = gameFriendProfile;

            HeartManager.instance.SendHeart(gameFriendProfile,
                                                string.Format(ScriptLocalization.Get("Text.Question.SendHeart"), name),
                                                () =>
                                                {
                                                    disableSendHeart();
                                                    gameFriendProfile.enableHeartSend = false;
                                                    closeBoxCollider.enabled = true;
                                                },
                                                apiErrorType =>
                                                {
                                                    if (apiErrorType == ApiErrorType.NO_SUCH_USER)
                                                    {
                                                        disableSendHeart();

                                                        gameFriendProfile.enableHeartSend = false;
                                                        closeBoxCollider.enabled = true;
                                                    }
                                                    else
                                                    {
                                                        closeBoxCollider.enabled = true;
                                                    }
                                                },
                                                () =>
                                                {
                                                    closeBoxCollider.enabled = true;
                                                });
        }

        /// <summary>
        /// Marks the request button done. The icon alpha is scaled to 0.67 of the saved one (1.0
        /// becomes 0.67), the disabled art and Done text are shown, and the button's BoxCollider is
        /// turned off so it takes no more taps.
        /// </summary>
        void disableRequestHeart()
        {
            requestIcon.color = new Color(requestIconOriginalColor.r, requestIconOriginalColor.g, requestIconOriginalColor.b, requestIconOriginalColor.a * 0.67f);

            requestButtonDisable.SetActive(true);
            requestButtonEnable.SetActive(false);

            requestButton.GetComponent<BoxCollider>().enabled = false;

            requestText.gameObject.SetActive(false);
            requestDoneText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Inverse of disableRequestHeart, restoring the exact saved color.
        /// </summary>
        void enableRequestHeart()
        {
            requestIcon.color = requestIconOriginalColor;

            requestButtonDisable.SetActive(false);
            requestButtonEnable.SetActive(true);

            requestButton.GetComponent<BoxCollider>().enabled = true;

            requestText.gameObject.SetActive(true);
            requestDoneText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Send-button counterpart of disableRequestHeart, with the same 0.67 alpha factor.
        /// </summary>
        void disableSendHeart()
        {
            sendIcon.color = new Color(sendIconOriginalColor.r, sendIconOriginalColor.g, sendIconOriginalColor.b, sendIconOriginalColor.a * 0.67f);

            sendButtonDisable.SetActive(true);
            sendButtonEnable.SetActive(false);

            sendButton.GetComponent<BoxCollider>().enabled = false;

            sendText.gameObject.SetActive(false);
            sendDoneText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Inverse of disableSendHeart.
        /// </summary>
        void enableSendHeart()
        {
            sendIcon.color = sendIconOriginalColor;

            sendButtonDisable.SetActive(false);
            sendButtonEnable.SetActive(true);

            sendButton.GetComponent<BoxCollider>().enabled = true;

            sendText.gameObject.SetActive(true);
            sendDoneText.gameObject.SetActive(false);
        }

        #endregion

        #region 프로필 변경

        void OnProfileNameClicked()
        {            
            // Passes the current profile; WorldMapProfileNickNameLayer reads its displayNickName
            // as the input's starting value.
            SceneManager.instance.ShowLayer("WorldMapProfileNickNameLayer", SceneManager.HidePrevLayerType.ONE, new object[] { gameFriendProfile });
        }

        void OnProfilePictureClicked()
        {
            // Opens the image list in picture mode. The callback receives the new layer and, if
            // something already listens here, forwards the list's onRefreshData to
            // onRefreshProfilePictureList.
            SceneManager.instance.ShowLayer("WorldMapProfileImageListLayer", SceneManager.HidePrevLayerType.ONE, new object[] { WorldMapProfileImageListLayer.ImageType.PictureImage },
                (layer) =>
                {
                    // Checked when the list layer opens, so a listener added to this layer later
                    // is not hooked up.
                    if (onRefreshProfilePictureList != null)
                    {
                        var profileImageListLayer = layer as WorldMapProfileImageListLayer;
                        if (profileImageListLayer != null)
                        {
                            profileImageListLayer.onRefreshData += () =>
                            {
                                onRefreshProfilePictureList();
                            };
                        }
                    }
                });
        }

        void OnProfileFrameClicked()
        {
            // Frame counterpart of OnProfilePictureClicked, forwarding to
            // onRefreshProfileFrameList.
            SceneManager.instance.ShowLayer("WorldMapProfileImageListLayer", SceneManager.HidePrevLayerType.ONE, new object[] { WorldMapProfileImageListLayer.ImageType.FrameImage },
                (layer) =>
                {
                    if (onRefreshProfileFrameList != null)
                    {
                        var profileImageListLayer = layer as WorldMapProfileImageListLayer;
                        if (profileImageListLayer != null)
                        {
                            profileImageListLayer.onRefreshData += () =>
                            {
                                onRefreshProfileFrameList();
                            };
                        }
                    }
                });
        }

        #endregion

        #region 닫기

        void Close()
        {
            // Non-null only if the scroll coroutine ran, so a short message goes straight to
            // hiding.
            if(statusMessageTweenPosition != null)
            {
                StopCoroutine("statusMessageMove");
                // The coroutine added the TweenPosition at runtime, so it is destroyed here after
                // the loop is stopped.
                NGUITools.Destroy(statusMessage.GetComponent<TweenPosition>());
            }
            
            SceneManager.instance.HideLayer();
        }

        #endregion
    }
}
