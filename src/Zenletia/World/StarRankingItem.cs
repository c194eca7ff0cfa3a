/*
 * Drives one reusable row of a friend star-score ranking list. Init or Reposition stores a Ranking
 * entry and calls UpdateInfo, which sets the medal, score, background and buttons from the entry's
 * rank, from whether it is the local user, and from its dormant wake-up state. For the CURRENT
 * ranking type, Init also caches the rank, pet, costume, dormant and wake-up children, so the
 * CURRENT branches of UpdateInfo and SetCostume depend on Init having run with that type. A
 * once-per-second coroutine counts down the wake-up cooldown on the shared dormantWakeUpInfo
 * object. Tapping wake-up runs popup, server request, reward popup, then a refresh of the owning
 * StarRankingLayer, while heart sending blocks that layer's close until a callback re-enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Model;

namespace Zenletia
{
    namespace World
    {
        /// <summary>
        /// Refilled through Reposition as the list scrolls, so every path in UpdateInfo must set or
        /// hide the widgets it uses, or an earlier entry's state can remain visible.
        /// </summary>
        public class StarRankingItem : ListReuseItem
        {
            /// <summary>
            /// Init, Reposition and the two invite methods always set these two roots to opposite
            /// states: the invite root in invite mode, the star root when an entry is shown.
            /// </summary>
            public GameObject inviteFriendObj;
            public GameObject starRankObj;

            public UILabel score;
            public UISprite medal;
            public UILabel rankingLabel;
            public UISprite bg;

            /// <summary>
            /// For a friend without wake-up info, exactly one of these is shown: send while
            /// enableHeartSend is true, done otherwise. Both are hidden for the local user's own
            /// row and for friends with wake-up info.
            /// </summary>
            public GameObject sendButton;
            public GameObject doneButton;

            /// <summary>
            /// These children are found by path in Init only for the CURRENT ranking type; in LAST
            /// rows they stay null, and the LAST branch of UpdateInfo never reads them.
            /// </summary>
            GameObject _dormantFriend;
            GameObject _requestWakeUpButton;
            UISprite _requestWakeUpButtonBg;
            UISprite _requestWakeUpButtonIcon;
            GameObject _requestWakeUpButtonLabel;
            UILabel _requestWakeUpButtonRemain;
            GameObject _rank;
            GameObject _rankInfo;
            public GameObject _petInfo;
            public UISprite petInfoEmpty;
            public UITexture petInfoIcon;
            public UILabel petInfoLevel;

            /// <summary>
            /// The entry currently drawn. It is null in invite mode, and UpdateInfo then
            /// deactivates the row.
            /// </summary>
            Ranking ranking;
            StarRankingLayer.STAR_RANKING_TYPE rankingType;
            StarRankingLayer starRankingLayer;

            /// <summary>
            /// Taken from this same GameObject in Init and refreshed with the friend on every
            /// UpdateInfo.
            /// </summary>
            UserProfileUI profileUi;

            UISprite defaultPictureFrame;

            /// <summary>
            /// Row position, and the only value Order compares.
            /// </summary>
            public int index
            {
                get;
                set;
            }

            /// <summary>
            /// Sets up a row for a ranking entry. Init must run before UpdateInfo or Reposition,
            /// since profileUi and defaultPictureFrame are resolved only here. Transform.Find
            /// returns null for a missing path, so a prefab without these children fails at the
            /// .gameObject or GetComponent calls.
            /// </summary>
            public void Init(Ranking ranking, int index, StarRankingLayer.STAR_RANKING_TYPE rankingType, StarRankingLayer starRankingLayer)
            {
                inviteFriendObj.SetActive(false);
                starRankObj.SetActive(true);

                this.ranking = ranking;
                this.index = index;
                this.rankingType = rankingType;
                this.starRankingLayer = starRankingLayer;

                profileUi = gameObject.GetComponent<UserProfileUI>();
                defaultPictureFrame = transform.Find("StarRanking/FriendInfo/DefaultFrame").GetComponent<UISprite>();

                // Only the CURRENT layout has rank, pet, costume and wake-up children to cache.
                if (rankingType == StarRankingLayer.STAR_RANKING_TYPE.CURRENT)
                {
                    _rank = transform.Find("StarRanking/Rank").gameObject;
                    _rankInfo = transform.Find("StarRanking/Ranking_Info").gameObject;
                    _petInfo = transform.Find("StarRanking/PetInfo").gameObject;
                    _costume = transform.Find("StarRanking/Costume").gameObject;
                    costumeIcon = transform.Find("StarRanking/Costume/Icon").GetComponent<UITexture>();

                    _dormantFriend = transform.Find("StarRanking/DormantFriend").gameObject;

                    _requestWakeUpButton = transform.Find("StarRanking/Button/RequestWakeUp").gameObject;
                    _requestWakeUpButtonBg = _requestWakeUpButton.transform.Find("Bg").GetComponent<UISprite>();
                    _requestWakeUpButtonIcon = _requestWakeUpButton.transform.Find("Icon").GetComponent<UISprite>();
                    _requestWakeUpButtonLabel = _requestWakeUpButton.transform.Find("Text").gameObject;
                    _requestWakeUpButtonRemain = _requestWakeUpButton.transform.Find("Remain").GetComponent<UILabel>(); 
                }

                UpdateInfo();
            }

            /// <summary>
            /// Redraws the row from ranking. Without an entry or friend, the row is deactivated and
            /// the early return leaves every other widget as it was.
            /// </summary>
            public override void UpdateInfo()
            {
                if (ranking == null || ranking.gameFriend == null)
                {
                    gameObject.SetActive(false);
                    return;
                }

                profileUi.Refresh(ranking.gameFriend);

                // Dormant entries leave the rank, score and medal widgets unchanged; in the
                // CURRENT layout they are hidden further down.
                if (!ranking.isDormant)
                {
                    // Ranks 1 to 3 show only a medal, so the number is blanked. Rank 2 gets an
                    // empty label and the silver sprite; rank 4 shows "4" with the wood sprite.
                    if (ranking.rank <= 3)
                    {
                        rankingLabel.text = string.Empty;
                    }
                    else
                    {
                        rankingLabel.text = ranking.rank.ToString();
                    }
                    score.text = ranking.score.ToString();

                    if (ranking.rank == 1)
                    {
                        medal.spriteName = "starrank_gold";
                    }
                    else if (ranking.rank == 2)
                    {
                        medal.spriteName = "starrank_silver";
                    }
                    else if (ranking.rank == 3)
                    {
                        medal.spriteName = "starrank_bronze";
                    }
                    else
                    {
                        medal.spriteName = "starrank_wood";
                    }
                }

                // CURRENT checks three cases in this order. The local user's own row gets the 02
                // background and no buttons. A friend without wake-up info gets the heart buttons.
                // A friend with wake-up info gets the wake-up button, plus the dormant panel in
                // place of rank, pet and costume if the entry is dormant.
                switch (rankingType)
                {
                    case StarRankingLayer.STAR_RANKING_TYPE.CURRENT:
                        if (ranking.gameFriend.mid == SingletonGameobject<LocalInfo>.instance.User.mid)
                        {
                            doneButton.SetActive(false);
                            sendButton.SetActive(false);

                            _rank.SetActive(true);
                            _rankInfo.SetActive(true);
                            _petInfo.SetActive(true);
                            _costume.SetActive(true);

                            _dormantFriend.SetActive(false);
                            _requestWakeUpButton.SetActive(false);
                            _requestWakeUpButtonRemain.gameObject.SetActive(false);

                            bg.spriteName = "sho_bar01_02";
                        }
                        else if (ranking.gameFriend.dormantWakeUpInfo == null)
                        {
                            if (ranking.gameFriend.enableHeartSend)
                            {
                                doneButton.SetActive(false);
                                sendButton.SetActive(true);
                            }
                            else
                            {
                                doneButton.SetActive(true);
                                sendButton.SetActive(false);
                            }

                            _rank.SetActive(true);
                            _rankInfo.SetActive(true);
                            _petInfo.SetActive(true);
                            _costume.SetActive(true);

                            _dormantFriend.SetActive(false);
                            _requestWakeUpButton.SetActive(false);
                            _requestWakeUpButtonRemain.gameObject.SetActive(false);

                            bg.spriteName = "sho_bar01_01";
                        }
                        else
                        {
                            doneButton.SetActive(false);
                            sendButton.SetActive(false);

                            // Shown for any friend carrying wake-up info, whether or not the entry
                            // itself is dormant.
                            _requestWakeUpButton.SetActive(true);

                            if (!ranking.isDormant)
                            {
                                _rank.SetActive(true);
                                _rankInfo.SetActive(true);
                                _petInfo.SetActive(true);
                                _costume.SetActive(true);

                                _dormantFriend.SetActive(false);

                                bg.spriteName = "sho_bar01_01";
                            }
                            else
                            {
                                _rank.SetActive(false);
                                _rankInfo.SetActive(false);
                                _petInfo.SetActive(false);
                                _costume.SetActive(false);

                                _dormantFriend.SetActive(true);

                                bg.spriteName = "sho_bar01_02";

                                // Found by path each time a dormant row is drawn and filled with
                                // the friend's display name.
                                UILabel dormantRankingLabel = _dormantFriend.transform.Find("Ranking_Info/Name").GetComponent<UILabel>();
                                dormantRankingLabel.text = ranking.gameFriend.displayName;
                            }

                            // A positive remainSeconds means a wake-up request is pending. The
                            // countdown replaces the text label, and the background shows btn_01_1
                            // if the local user sent the request, btn_05 if someone else did.
                            if (ranking.gameFriend.dormantWakeUpInfo.remainSeconds > 0)
                            {
                                _requestWakeUpButtonLabel.SetActive(false);
                                _requestWakeUpButtonRemain.gameObject.SetActive(true);

                                if (ranking.gameFriend.dormantWakeUpInfo.wakeupMid == SingletonGameobject<LocalInfo>.instance.User.mid)
                                {
                                    _requestWakeUpButtonBg.spriteName = "btn_01_1";
                                }
                                else
                                {
                                    _requestWakeUpButtonBg.spriteName = "btn_05";
                                }

                                // Stopping by name first leaves one countdown per row when
                                // UpdateInfo runs again. The string form of StopCoroutine only
                                // stops coroutines started with the same string form.
                                StopCoroutine("DormantRemainTime");
                                StartCoroutine("DormantRemainTime");
                            }
                            else
                            {
                                _requestWakeUpButtonLabel.SetActive(true);
                                _requestWakeUpButtonRemain.gameObject.SetActive(false);
                                _requestWakeUpButtonBg.spriteName = "btn_01_1";

                                // Ends any countdown still running from an entry this reused row
                                // showed before.
                                StopCoroutine("DormantRemainTime");
                            }

                            // The dormant event's goodsList must hold at least one entry; the
                            // first one's type sets the button icon.
                            ItemManager.SetItemIcon(_requestWakeUpButtonIcon, SharedData.instance.dormantEvent.goodsList[0].goodsType);
                        }
                        break;
                    // LAST changes only the background: 02 for the local user, 01 for others.
                    case StarRankingLayer.STAR_RANKING_TYPE.LAST:
                        if (ranking.gameFriend.mid == SingletonGameobject<LocalInfo>.instance.User.mid)
                        {
                            bg.spriteName = "sho_bar01_02";
                        }
                        else
                        {
                            bg.spriteName = "sho_bar01_01";
                        }

                        break;
                }

                // A negative petCode means no pet. The whole pet block runs only when petInfoEmpty
                // is assigned, so rows without that widget skip pet display entirely.
                if (ranking.petCode >= 0)
                {
                    if (petInfoEmpty != null)
                    {
                        petInfoEmpty.gameObject.SetActive(false);

                        petInfoIcon.gameObject.SetActive(true);
                        // The looked-up pet is used without a null check, so petCode must be one
                        // PetInspector knows.
                        Pet petInfo = PetInspector.instance.GetPetInfo(ranking.petCode);

                        petInfoIcon.mainTexture = PetInspector.instance.GetTextureSmall(petInfo.petString);
                        petInfoIcon.MakePixelPerfect();

                        petInfoIcon.gameObject.MakeObjectSlopping();
                    }
                }
                else
                {
                    if (petInfoEmpty != null)
                    {
                        petInfoEmpty.gameObject.SetActive(true);
                        petInfoIcon.gameObject.SetActive(false);
                    }
                }

                // When the friend has no custom frame, the default frame uses stroke 2 for the
                // local user or a dormant entry and stroke 1 otherwise. When a frame exists, the
                // default is hidden.
                if (defaultPictureFrame != null)
                {
                    if (!ranking.gameFriend.HasFrame())
                    {
                        if (ranking.gameFriend.mid == SingletonGameobject<LocalInfo>.instance.User.mid || ranking.isDormant)
                        {
                            defaultPictureFrame.spriteName = "ranking_stroke_2";
                        }
                        else
                        {
                            defaultPictureFrame.spriteName = "ranking_stroke_1";
                        }
                        defaultPictureFrame.MakePixelPerfect();
                        defaultPictureFrame.gameObject.SetActive(true);
                    }
                    else
                    {
                        defaultPictureFrame.gameObject.SetActive(false);
                    }
                }

                // Runs for every drawn entry, but SetCostume acts only in the CURRENT layout.
                SetCostume();
            }

            /// <summary>
            /// Decrements remainSeconds on the shared dormantWakeUpInfo before each display, so
            /// ShowWakeUpPopup reads the same live value. For example, 3725 seconds becomes 3724
            /// and shows 01:02:04 at once. Hours are capped at 99 to stay two digits: 360001
            /// becomes 360000, which is 100 hours and shows 99:00:00. Once the count reaches 0 or
            /// the info disappears, the button returns to its idle label and background.
            /// </summary>
            IEnumerator DormantRemainTime()
            {
                while (ranking != null && ranking.gameFriend != null && ranking.gameFriend.dormantWakeUpInfo != null && ranking.gameFriend.dormantWakeUpInfo.remainSeconds > 0)
                {
                    --ranking.gameFriend.dormantWakeUpInfo.remainSeconds;
                    System.TimeSpan timeSpan = new System.TimeSpan(0, 0, ranking.gameFriend.dormantWakeUpInfo.remainSeconds);

                    _requestWakeUpButtonRemain.text = string.Format(
                        "{0:D2}:{1:D2}:{2:D2}",
                        Mathf.Min(99, Mathf.FloorToInt((float)timeSpan.TotalHours)),
                        timeSpan.Minutes,
                        timeSpan.Seconds
                    );
                    
                    yield return new WaitForSeconds(1f);
                }

                if (_requestWakeUpButtonLabel != null)
                {
                    _requestWakeUpButtonLabel.SetActive(true);
                }

                if (_requestWakeUpButtonRemain != null)
                {
                    _requestWakeUpButtonRemain.gameObject.SetActive(false);
                }

                if (_requestWakeUpButtonBg != null)
                {
                    _requestWakeUpButtonBg.spriteName = "btn_01_1";
                }
            }

            /// <summary>
            /// Resolved in Init for the CURRENT type only.
            /// </summary>
            private GameObject _costume;
            private UITexture costumeIcon;
            /// <summary>
            /// Sets costumeIcon to the friend's costume texture. Only the CURRENT layout caches
            /// that child, so other types skip this; the friend's costume must not be null.
            /// </summary>
            private void SetCostume()
            {
                if (rankingType == StarRankingLayer.STAR_RANKING_TYPE.CURRENT)
                {
                    CostumeInspector.instance.AttachCostumeTextureById(costumeIcon, CostumeInspector.instance.GetCostumeId(ranking.gameFriend.costume.costumeId));
                    costumeIcon.gameObject.MakeObjectSlopping();
                }
            }

            /// <summary>
            /// Called by the reusable list to show another entry in this instance. The ranking
            /// type, layer and cached children from Init are kept, so Init must have run first. A
            /// non-Ranking object makes the cast throw; null passes the cast, and UpdateInfo then
            /// hides the row.
            /// </summary>
            public override void Reposition(int index, object ranking) 
            {
                inviteFriendObj.SetActive(false);
                starRankObj.SetActive(true);

                this.ranking = (Ranking)ranking;
                this.index = index;

                UpdateInfo();
            }

            public override void ShowPicture()
            {
                // NOP 丸アイコン制御でデフォルトは丸アイコン表示しない
            }

            /// <summary>
            /// Switches the row to invite mode without storing an entry or a layer and without
            /// caching children. A later UpdateInfo with no entry simply hides the row.
            /// </summary>
            public void InitForInviteFriend(int index, StarRankingLayer.STAR_RANKING_TYPE rankingType)
            {
                inviteFriendObj.SetActive(true);
                starRankObj.SetActive(false);

                this.index = index;
                this.rankingType = rankingType;
            }

            /// <summary>
            /// Clears ranking so that a later UpdateInfo or Reposition with no entry hides the row
            /// instead of drawing the last friend again.
            /// </summary>
            public void ShowInviteFriend(int index)
            {
                this.index = index;
                this.ranking = null;

                bg.spriteName = "sho_bar01_01";
                inviteFriendObj.SetActive(true);
                starRankObj.SetActive(false);
            }

            /// <summary>
            /// Sends a heart to this row's friend. The layer's close stays disabled until one of
            /// the three callbacks runs, and each of them re-enables it. Names longer than 8
            /// characters are shortened for the prompt, so a 10-character name becomes its first 8
            /// characters plus "...".
            /// </summary>
            void SendHeart()
            {
                starRankingLayer.DisableClose();

                string friendName = ranking.gameFriend.displayName;
                if (friendName.Length > 8)
                {
                    friendName = friendName.Substring(0, 8) + "...";
                }

                SingletonGameobject<CFaceBook_Manager>.instance.SendFriend = ranking.gameFriend;

                HeartManager.instance.SendHeart(
                    ranking.gameFriend,
                    string.Format(ScriptLocalization.Get("Text.Question.SendHeart"), friendName),
                    delegate ()
                    {
                        ranking.gameFriend.enableHeartSend = false;
                        sendButton.SetActive(false);
                        doneButton.SetActive(true);
                        starRankingLayer.EnableClose();
                    },
                    delegate (ApiErrorType apiErrorType)
                    {
                        // NO_SUCH_USER is handled like success for the buttons, so send is not
                        // offered again. Other errors only re-enable closing and leave the send
                        // button in place.
                        if (apiErrorType == ApiErrorType.NO_SUCH_USER)
                        {
                            ranking.gameFriend.enableHeartSend = false;
                            sendButton.SetActive(false);
                            doneButton.SetActive(true);
                            starRankingLayer.EnableClose();
                        }
                        else
                        {
                            starRankingLayer.EnableClose();
                        }
                    },
                    delegate ()
                    {
                        starRankingLayer.EnableClose();
                    }
                );
            }

            /// <summary>
            /// Picks what tapping wake-up shows. Without wake-up info, nothing. While a cooldown
            /// runs, a message that depends on who made the request. While wakeUpCount is below
            /// maxWakeUpCount, the request popup. Otherwise, the limit-reached message.
            /// </summary>
            private void ShowWakeUpPopup()
            {
                if (ranking.gameFriend.dormantWakeUpInfo != null)
                {
                    if (ranking.gameFriend.dormantWakeUpInfo.remainSeconds > 0)
                    {
                        string messsage = string.Empty;
                        if (ranking.gameFriend.dormantWakeUpInfo.wakeupMid == SingletonGameobject<LocalInfo>.instance.User.mid)
                        {
                            messsage = ScriptLocalization.Get("Text.DormantWakeUp.AlreadyRequest.User");
                        }
                        else
                        {
                            messsage = ScriptLocalization.Get("Text.DormantWakeUp.AlreadyRequest.Friend");
                        }

                        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, messsage);
                    }
                    else if (starRankingLayer.starRankingInfo.wakeUpCount < starRankingLayer.starRankingInfo.maxWakeUpCount)
                    {
                        // Needs at least two dormant event goods. Item names come from keys built
                        // from each goods type's number, such as Text.Item.<number>.Name.
                        string description
                            = string.Format(
                                ScriptLocalization.Get("Text.DormantWakeUp.RequestWakeUp.Description"),
                                ScriptLocalization.Get("Text.Item." + (int)SharedData.instance.dormantEvent.goodsList[0].goodsType + ".Name"),
                                SharedData.instance.dormantEvent.goodsList[0].amount,
                                ScriptLocalization.Get("Text.Item." + (int)SharedData.instance.dormantEvent.goodsList[1].goodsType + ".Name"),
                                SharedData.instance.dormantEvent.goodsList[1].amount
                            );

                        string messageCount
                            = string.Format(ScriptLocalization.Get("Text.DormantWakeUp.RequestWakeUp.MessageCount"), starRankingLayer.starRankingInfo.wakeUpCount, starRankingLayer.starRankingInfo.maxWakeUpCount);

                        // Passed to the popup layer as its confirm action, which sends the
                        // request.
                        System.Action callback = delegate ()
                        {
                            RequestWakeUp();
                        };

                        ShowWakeUpPopup(DormantWakeUpPopupLayer.PopupType.REQUEST_WAKE_UP, description, messageCount, callback);
                    }
                    else
                    {
                        string messsage = string.Format(ScriptLocalization.Get("Text.DormantWakeUp.AlreadyRequest.Max"), starRankingLayer.starRankingInfo.maxWakeUpCount);
                        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, messsage);
                    }
                }
            }

            /// <summary>
            /// Opens DormantWakeUpPopupLayer without hiding the previous layer. The callback may be
            /// null, as it is for the response popup.
            /// </summary>
            private void ShowWakeUpPopup(DormantWakeUpPopupLayer.PopupType popupType, string description, string messageCount, System.Action callback)
            {
                SceneManager.instance.ShowLayer("DormantWakeUpPopupLayer",
                                                SceneManager.HidePrevLayerType.NONE,
                                                popupType,
                                                description,
                                                messageCount,
                                                callback);
            }

            /// <summary>
            /// Sends the wake-up request for this friend after SaveMoneyDataBeforeAction. On
            /// success, the new wake-up info and counts are written back before the response popup,
            /// so its count text and the following UpdateStarRanking see the new values. Errors are
            /// only logged.
            /// </summary>
            private void RequestWakeUp()
            {
                ClientEvents.SaveMoneyDataBeforeAction();
                System.Collections.Hashtable reqParams = new System.Collections.Hashtable();
                reqParams.Add("friendMid", ranking.gameFriend.mid);
                ApiRequest.GameFriendsWakeUp(reqParams).Call(
                    (requestWakeUpResult) =>
                    {
                        ranking.gameFriend.dormantWakeUpInfo = requestWakeUpResult.dormantWakeUpInfo;

                        starRankingLayer.starRankingInfo.wakeUpCount = requestWakeUpResult.wakeUpCount;
                        starRankingLayer.starRankingInfo.cumulativeWakeUpCount = requestWakeUpResult.cumulativeWakeUpCount;

                        ResponseWakeUp(requestWakeUpResult);
                        SendGrowthyData(requestWakeUpResult.wakeUpReward);

                        starRankingLayer.UpdateStarRanking();
                    },
                    (errorType) =>
                    {
                        TLog.Log(errorType.ToString());
                    }
                );
            }

            /// <summary>
            /// Builds the reward popup text from the response. If the response carries a cumulative
            /// count other than -1 and a cumulative reward, the cumulative layer also opens when
            /// that count, as a string, is a key in cumulativeWakeUpRewardsMap; a count of 5 needs
            /// the key "5".
            /// </summary>
            private void ResponseWakeUp(Result requestWakeUpResult)
            {
                string description
                    = string.Format(
                        ScriptLocalization.Get("Text.DormantWakeUp.ResponseWakeUp.Description"),
                        ScriptLocalization.Get("Text.Item." + (int)requestWakeUpResult.wakeUpReward.goodsType + ".Name"),
                        requestWakeUpResult.wakeUpReward.amount
                    );

                string messageCount
                    = string.Format(
                        ScriptLocalization.Get("Text.DormantWakeUp.RequestWakeUp.MessageCount"),
                        requestWakeUpResult.wakeUpCount,
                        starRankingLayer.starRankingInfo.maxWakeUpCount
                    );

                if (requestWakeUpResult.cumulativeWakeUpCount > -1 && requestWakeUpResult.cumulativeWakeUpReward != null)
                {
                    if (starRankingLayer.starRankingInfo.cumulativeWakeUpRewardsMap.ContainsKey(requestWakeUpResult.cumulativeWakeUpCount.ToString()))
                    {
                        SceneManager.instance.ShowLayer("DormantCumulativeWakeUpPopupLayer", SceneManager.HidePrevLayerType.NONE, starRankingLayer.starRankingInfo, requestWakeUpResult.cumulativeWakeUpCount);
                    }
                }

                ShowWakeUpPopup(DormantWakeUpPopupLayer.PopupType.RESPONSE_WAKE_UP, description, messageCount, null);
            }

            /// <summary>
            /// A guest is first switched to a logged-in user; the friend layer opens in that
            /// callback and hides one previous layer.
            /// </summary>
            private void ShowInviteFriendLayer()
            {
                SingletonGameobject<SNS>.instance.SwitchToLoginUserIfGuest(() =>
                {
                    SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE);
                });
            }

            /// <summary>
            /// Sort comparison by index, ascending, using branches only. Indexes 2 and 5 give -1,
            /// equal indexes give 0.
            /// </summary>
            public static int Order(StarRankingItem item1, StarRankingItem item2)
            {
                if (item1.index < item2.index)
                {
                    return -1;
                }
                else if (item1.index == item2.index)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }

            /// <summary>
            /// Logs the received wake-up reward as a money event tagged by its goods type.
            /// </summary>
            private void SendGrowthyData(Goods goods)
            {
                ClientEvents.MoneyLog(ClientEvents.GetMoneyTag(goods.goodsType), GrowthyCode.MONEY_CODE.G_DORMANCY_WAKE_REWARD, string.Empty);
            }
        }
    }
}
