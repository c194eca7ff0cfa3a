/*
 * Runs a battle ranking screen with three main tabs (friends, weekly, team) and two team sub-tabs
 * (my team, top team). Init caches child objects by fixed hierarchy paths and pairs each tab with
 * its scroll area in parallel arrays. Show activates the panel and loads the friends ranking. Each
 * tab load requests the first 100 entries, binds the returned list to an endless scroll view,
 * updates the player's own rank labels and then invokes the stored Callback. The friends response
 * also supplies the event, team and reward state that later tab switches and team layers read, and
 * any request error sends the player to the World scene.
 */
using System;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections;
using System.Collections.Generic;


namespace Zenletia.Battle
{
    /// <summary>
    /// Panel component; Init must run before Show because every tab, label and scroll reference
    /// used later is resolved there.
    /// </summary>
    public class BattleRankUI : MonoBehaviour
    {
        private BattleUIManager battleUIManager;
        private GameObject friendsTab;
        private GameObject weeklyTab;
        private GameObject teamTab;
        private GameObject teamListTab;
        private GameObject friendsScroll;
        private GameObject weeklyScroll;
        private GameObject teamScroll;
        private EndlessScrollView friendsScrollView;
        private EndlessScrollView weeklyScrollView;
        private EndlessScrollView teamScrollView;
        private UILabel resetRanking;
        private UILabel ranking;
        private UILabel point;
        private UILabel level;
        private UISprite levelIcon;
        private GameObject rewardBtn;
        private GameObject myTeamTab;
        private GameObject topTeamTab;
        private GameObject myTeamScroll;
        private GameObject topTeamScroll;
        private GridItemBase myTeamUserItem;
        private GridItemBase topTeamUserItem;
        private GameObject rankEmpty;
        private bool isExistRankingList = true;

        private GameObject randomBattleButton;
        private GameObject randomBattleButtonPrefab;

        /// <summary>
        /// mainTab and mainScroll are parallel: the tab at index i owns the scroll object at the
        /// same index, and MainTabOn relies on that pairing.
        /// </summary>
        private GameObject[] mainTab;
        /// <summary>
        /// subTab and subScroll follow the same index pairing for the my-team and top-team
        /// sub-tabs.
        /// </summary>
        private GameObject[] subTab;
        private GameObject[] mainScroll;
        private GameObject[] subScroll;
        private List<UserMatch> matchFriendRankingList;
        private List<UserMatch> matchWeeklyRankingList;
        private List<UserMatch> matchMyTeamRankingList;
        private List<MatchTeamRanking> matchTopTeamRankingList;
        /// <summary>
        /// matchEventInfo, matchTeamRankingRewards, currentEventPeriodIndex, battleTeam and
        /// isFirstAttendFromMatchDay are filled only by the friends ranking response, so the team
        /// tab and team layers see the values from the latest friends load.
        /// </summary>
        private MatchEventInfo matchEventInfo;
        private List<MatchTeamRankingRewards> matchTeamRankingRewards;
        /// <summary>
        /// Set by Show and invoked once each load finishes, whether it succeeds or fails, and also
        /// immediately when Show finds the panel already active.
        /// </summary>
        private Action Callback;
        /// <summary>
        /// Blocks repeated random-battle taps until PlayRandomBattle finishes; it is also cleared
        /// whenever Show reopens the panel.
        /// </summary>
        private bool isRandomBattleButtonClicked = false;
        private int currentEventPeriodIndex;
        private BattleTeam battleTeam;
        private bool isFirstAttendFromMatchDay;
        /// <summary>
        /// When true, ShowTeamBattleInfo skips the ongoing team info layer; ShowBattleInfo sets it,
        /// and ShowTeamBattleInfo sets it after showing the layer once.
        /// </summary>
        private bool isShowedTeamBattleInfo = false;

        void OnDestroy()
        {
            friendsScrollView = null;
            weeklyScrollView = null;
            levelIcon = null;
            battleUIManager = null;
        }
        
        /// <summary>
        /// Resolves the child objects first, then builds the tab arrays, because the arrays capture
        /// the references SetRefObject has just assigned.
        /// </summary>
        public void Init(BattleUIManager manager)
        {
            SetRefObject(); //属性を取得

            battleUIManager = manager;
            // The order friends, weekly, team must match the scroll order on the next line so
            // index i pairs a tab with its own scroll.
            mainTab = new GameObject[]{ friendsTab, weeklyTab, teamTab };
            mainScroll = new GameObject[]{ friendsScroll, weeklyScroll, teamScroll };

            subTab = new GameObject[]{ myTeamTab, topTeamTab };
            subScroll = new GameObject[]{ myTeamScroll, topTeamScroll };
        }

        /// <summary>
        /// Every lookup uses a fixed path under this transform. If a child is missing, Find returns
        /// null and the following .gameObject or GetComponent access throws.
        /// </summary>
        private void SetRefObject()
        {
            friendsTab = transform.Find("Contents/Frame/Top/Tab/Friends").gameObject;
            weeklyTab = transform.Find("Contents/Frame/Top/Tab/Weekly").gameObject;
            teamTab = transform.Find("Contents/Frame/Top/Tab/Team").gameObject;
            teamListTab = transform.Find("Contents/Frame/Top/TeamTab").gameObject;
            friendsScroll = transform.Find("Contents/FriendsScroll").gameObject;
            weeklyScroll = transform.Find("Contents/WeeklyScroll").gameObject;
            teamScroll = transform.Find("Contents/TeamScroll").gameObject;
            friendsScrollView = friendsScroll.GetComponent<EndlessScrollView>();
            weeklyScrollView = weeklyScroll.GetComponent<EndlessScrollView>();
            teamScrollView = teamScroll.GetComponent<EndlessScrollView>();
            resetRanking = transform.Find("Contents/Frame/Top/Info/ResetRanking/Text").GetComponent<UILabel>();
            ranking = transform.Find("Contents/Frame/Top/Info/Ranking/Text").GetComponent<UILabel>();
            level = transform.Find("Contents/Frame/Top/Info/Level/Text").GetComponent<UILabel>();
            levelIcon = transform.Find("Contents/Frame/Top/Info/Level/Icon").GetComponent<UISprite>();
            point = transform.Find("Contents/Frame/Top/Info/Point/Text").GetComponent<UILabel>();
            rewardBtn = transform.Find("Contents/Frame/Top/RewardBtn").gameObject;

            // チームタブ
            myTeamTab = transform.Find("Contents/Frame/Top/TeamTab/MyTeam").gameObject;
            topTeamTab = transform.Find("Contents/Frame/Top/TeamTab/TopTeam").gameObject;
            // The two team grids are looked up under teamScroll, so teamScroll must be resolved
            // above this line.
            myTeamScroll = teamScroll.transform.Find("MyTeamGrid").gameObject;
            topTeamScroll = teamScroll.transform.Find("TopTeamGrid").gameObject;
            // These grid items are the row templates that SwitchTeamScroll swaps into the shared
            // team scroll view.
            myTeamUserItem = myTeamScroll.transform.Find("BattleUserInfo").GetComponent<GridItemBase>();
            topTeamUserItem = topTeamScroll.transform.Find("BattleTeamUserInfo").GetComponent<GridItemBase>();
            rankEmpty = transform.Find("Contents/Frame/RankEmpty").gameObject;

            randomBattleButton = transform.Find("Bottom/RandomBattleEffect").gameObject;
            // The click effect prefab is loaded once here and instantiated again on each
            // random-battle tap.
            randomBattleButtonPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("battle", 
                                      "effect_vs_main_button_click");
        }

        public void Show(Action callback)
        {
            Callback = callback;
            // An already visible panel is not reloaded; the caller's callback simply runs at once.
            if (gameObject.activeSelf)
            {
                Callback();
            }
            else
            {
                gameObject.SetActive(true);
                // The callback passed to Show runs later, when the friends load completes or
                // fails, not on this path.
                SetFriends();
                isRandomBattleButtonClicked = false;
            }

        }

        /// <summary>
        /// Runs only when the player belongs to a team. The creation flag is cleared before the
        /// select layer opens, so that layer appears once per team; either path then continues to
        /// ShowBattleInfo.
        /// </summary>
        void ShowTeamSelection()
        {
            if (battleTeam != null)
            {
                if (battleTeam.needCreationEffect)
                {
                    battleTeam.needCreationEffect = false;
                    SceneManager.instance.ShowLayer("BattleTeamSelectLayer",
                                                   SceneManager.HidePrevLayerType.NONE,
                                                   new object[] { battleTeam,
                                                                  new Action(() => {
                                                                       ShowBattleInfo();
                                                                  }) },
                                                   null);
                }
                else
                {
                    ShowBattleInfo();
                }
            }
        }

        /// <summary>
        /// Example: on first attendance the flag starts true, so isShowedTeamBattleInfo becomes
        /// false, the BEGINNING info layer opens and closing it switches to the weekly tab; the
        /// ongoing layer can still appear once when the team tab is opened later. Otherwise
        /// isShowedTeamBattleInfo becomes true and nothing is shown.
        /// </summary>
        void ShowBattleInfo()
        {
            isShowedTeamBattleInfo = !isFirstAttendFromMatchDay;

            if (isFirstAttendFromMatchDay == true)
            {
                // The flag is cleared before the layer opens, so a later friends load in this
                // session does not show the beginning info again unless a new response sets it
                // back.
                isFirstAttendFromMatchDay = false;
                SceneManager.instance.ShowLayer("BattleTeamInfoLayer",
                                               SceneManager.HidePrevLayerType.NONE,
                                               new object[] { matchEventInfo,
                                                              battleTeam,
                                                              BattleTeamInfoLayer.BATTLE_TEAM_STATUS.BEGINNING,
                                                              currentEventPeriodIndex,
                                                              new Action(() => {
                                                                  SetWeekly();
                                                              })},
                                               null);
            }
        }

        /// <summary>
        /// Opens the ONGOING variant at most once until ShowBattleInfo resets the flag. It has no
        /// close action, so the team tab stays selected.
        /// </summary>
        void ShowTeamBattleInfo()
        {
            if (isShowedTeamBattleInfo == false) {
                isShowedTeamBattleInfo = true;
                SceneManager.instance.ShowLayer("BattleTeamInfoLayer",
                                               SceneManager.HidePrevLayerType.NONE,
                                               new object[] { matchEventInfo,
                                                              battleTeam,
                                                              BattleTeamInfoLayer.BATTLE_TEAM_STATUS.ONGOING,
                                                              currentEventPeriodIndex,
                                                              null},
                                               null);
                }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 選択中のメインタブを取得
        /// </summary>
        private bool IsTabOn(GameObject go)
        {
            return (go.transform.Find("On").gameObject.activeSelf);
        }

        private void SelectFriendsTab()
        {
            if (!IsTabOn(friendsTab))
            {
                SetFriends();
            }
        }

        private void SelectWeeklyTab()
        {
            if (!IsTabOn(weeklyTab))
            {
                SetWeekly();
            }
        }

        /// <summary>
        /// The team tab stays closed with a popup while the event has no team match; matchEventInfo
        /// comes from the friends load, which must have completed first.
        /// </summary>
        private void SelectTeamTab()
        {
            if (!matchEventInfo.teamMatch)
            {
                string text = ScriptLocalization.Get("Text.Battle.Team.NotOpen");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL,
                                                SceneManager.HidePrevLayerType.NONE,
                                                text,
                                                UIWidget.Pivot.Center,
                                                null,
                                                null);
                return;
            }

            if (!IsTabOn(teamTab))
            {
                SetTeam();
            }
        }

        private void SelectMyTeamTab()
        {
            if (!IsTabOn(myTeamTab))
            {
                SetMyTeam();
            }
        }

        private void SelectTopTeamTab()
        {
            if (!IsTabOn(topTeamTab))
            {
                SetTopTeam();
            }
        }

        /// <summary>
        /// Tab visuals, team selection and the reward button change only inside the load callback,
        /// after the data has arrived.
        /// </summary>
        private void SetFriends()
        {
            LoadFriendsData(() =>
            {
                MainTabOn(friendsTab);
                ShowTeamSelection();
                ShowRewardBtn(TAB.FRIENDS);
            });
        }

        private void SetWeekly()
        {
            LoadWeeklyData(() =>
            {
                MainTabOn(weeklyTab);
                ShowRewardBtn(TAB.WEEKLY);
            });
        }

        /// <summary>
        /// Unlike the other tabs, visuals switch before any data loads, and the reward button is
        /// set up as MY_TEAM because the my-team sub-tab is always selected first.
        /// </summary>
        private void SetTeam()
        {
            MainTabOn(teamTab);
            ShowRewardBtn(TAB.MY_TEAM);
            ShowTeamBattleInfo();
            SetMyTeam();
        }

        private void SetMyTeam()
        {
            SubTabOn(myTeamTab);
            LoadMyTeamData();
        }

        private void SetTopTeam()
        {
            SubTabOn(topTeamTab);
            LoadTopTeamData();
        }

        /// <summary>
        /// MainTabの表示を新しいものに切り替えます。
        /// </summary>
        private void MainTabOn(GameObject go)
        {
            // Sets On/Off, the scroll area and the team sub-tab bar in one pass. The sub-tab bar
            // is shown only when the team tab is the one selected.
            bool isTaggled;

            for (int i = 0; i < mainTab.Length; i++)
            {
                isTaggled = mainTab[i] == go;

                mainTab[i].transform.Find("On").gameObject.SetActive(isTaggled);
                mainTab[i].transform.Find("Off").gameObject.SetActive(!isTaggled);

                mainScroll[i].SetActive(isTaggled);

                if (go == teamTab)
                {
                    teamListTab.SetActive(true);
                }
                else
                {
                    teamListTab.SetActive(false);
                }
            }
        }

        /// <summary>
        /// SubTabの表示を新しいものに切り替えます。
        /// </summary>
        private void SubTabOn(GameObject go)
        {
            bool isTaggled;

            for (int i = 0; i < subTab.Length; i++)
            {
                isTaggled = subTab[i] == go;

                subTab[i].transform.Find("On").gameObject.SetActive(isTaggled);
                subTab[i].transform.Find("Off").gameObject.SetActive(!isTaggled);

                subScroll[i].SetActive(isTaggled);
            }
        }

        /// <summary>
        /// Requests entries from 0 to 100 and sends the item string saved under "usedItems"; that
        /// key is cleared only after a successful response.
        /// </summary>
        private void LoadFriendsData(Action action)
        {
            Hashtable pointTable = new Hashtable();
            pointTable.Add("start", 0);
            pointTable.Add("count", 100);
            pointTable.Add("unattendedItemsStr", PlayerPrefs.GetString("usedItems"));

            ApiRequest.BattleFriendsRanking(pointTable).Call(
                (Result result) =>
                {
                    // Besides the ranking list, this response refreshes the shared products,
                    // friend IDs and invite rewards, and all the event and team fields that the
                    // other tabs use.
                    SharedData.instance.outplayProducts = result.productsMap;
                    SharedData.instance.friendsMids = result.friendsMids;
                    matchFriendRankingList = result.matchFriendRankings;
                    SharedData.instance.inviteFriendsForBattleRewards = result.inviteMatchReward;
                    matchEventInfo = result.matchEventInfo;
                    matchTeamRankingRewards = result.matchTeamRankingRewards;
                    currentEventPeriodIndex = result.ongoingEventSetIndex;
                    battleTeam = result.userBattleTeam;
                    isFirstAttendFromMatchDay = result.firstAttendFromMatchDay;
                    resetRanking.text = this.SetRemainTime(result.nextMatchRankingRemainSec);

                    // The caller's tab switching runs before the list is bound and refreshed, so
                    // tab selection and scroll activation happen first.
                    action();

                    friendsScrollView.List = matchFriendRankingList;

                    // The first bind does a full Refresh and resets the scroll position; later
                    // binds call RefreshAgain on the view that is already set up.
                    if (!friendsScrollView.IS_INITIALIZED)
                    {
                        friendsScrollView.Refresh();
                        friendsScrollView.ResetPosition();
                    }
                    else
                    {
                        friendsScrollView.RefreshAgain();
                    }

                    this.SetMyRankInfo(result.userMatch);
                    // The empty-ranking notice is shown when the list is null or has no entries.
                    var isEmpty = true;
                    if (matchFriendRankingList != null && matchFriendRankingList.Count > 0)
                    {
                        isEmpty = false;
                    }

                    this.ShowEmptyRanking(isEmpty);

                    // Every successful ranking load clears "usedItems", including the loads that
                    // did not send it.
                    PlayerPrefs.SetString("usedItems", string.Empty);
                    PlayerPrefs.Save();
                    Callback();
                },
                (ApiErrorType apiErrorType) =>
                {
                    // On any API error the panel leaves for the World scene with the intro
                    // animation skipped; Callback still runs so the caller is not left waiting.
                    SharedData.instance.skipIntroAnimation = true;
                    SceneManager.instance.GoToScene("World");
                    Callback();
                    return;
                });
        }

        private void LoadWeeklyData(Action action)
        {
            Hashtable pointTable = new Hashtable();
            pointTable.Add("start", 0);
            pointTable.Add("count", 100);
            // Same paging as the friends load but with the WEEK period; this response updates only
            // the weekly list, the reset timer and the player's rank labels.
            pointTable.Add("period", "WEEK");
            ApiRequest.BattleWeeklyRanking(pointTable).Call(
                (Result result) =>
                {
                    resetRanking.text = this.SetRemainTime(result.nextMatchRankingRemainSec);
                    matchWeeklyRankingList = result.matchRankings;

                    action();

                    weeklyScrollView.List = matchWeeklyRankingList;

                    if (!weeklyScrollView.IS_INITIALIZED)
                    {
                        weeklyScrollView.Refresh();
                        weeklyScrollView.ResetPosition();
                    }
                    else
                    {
                        weeklyScrollView.RefreshAgain();
                    }
                    this.SetMyRankInfo(result.userMatch);
                    var isEmpty = true;
                    if (matchWeeklyRankingList != null && matchWeeklyRankingList.Count > 0)
                    {
                        isEmpty = false;
                    }
                    this.ShowEmptyRanking(isEmpty);

                    PlayerPrefs.SetString("usedItems", string.Empty);
                    PlayerPrefs.Save();
                    Callback();
                    
                },
                (ApiErrorType apiErrorType) =>
                {
                    SharedData.instance.skipIntroAnimation = true;
                    SceneManager.instance.GoToScene("World");
                    Callback();
                    return;
                });
        }


        /// <summary>
        /// Loads the player's own team ranking with the ALL period into the shared team scroll
        /// view.
        /// </summary>
        private void LoadMyTeamData()
        {
            Hashtable pointTable = new Hashtable();
            pointTable.Add("start", 0);
            pointTable.Add("count", 100);
            pointTable.Add("period", "ALL");

            ApiRequest.BattleMyTeamRanking(pointTable).Call(
                (Result result) =>
                {
                    // The team scroll view is shared by both sub-tabs, so its grid and row
                    // template must be switched before the new list is bound.
                    SwitchTeamScroll("MY_TEAM");

                    resetRanking.text = SetRemainTime(result.nextMatchRankingRemainSec);
                    matchMyTeamRankingList = result.matchRankings;
                    teamScrollView.List = matchMyTeamRankingList;
                    if (!teamScrollView.IS_INITIALIZED)
                    {
                        teamScrollView.Refresh();
                        teamScrollView.ResetPosition();
                    }
                    else
                    {
                        teamScrollView.RefreshAgain();
                    }

                    SetMyRankInfo(result.userMatch);
                    var isEmpty = true;
                    if (matchMyTeamRankingList != null && matchMyTeamRankingList.Count > 0)
                    {
                        isEmpty = false;
                    }
                    ShowEmptyRanking(isEmpty);


                    PlayerPrefs.SetString("usedItems", string.Empty);
                    PlayerPrefs.Save();
                    Callback();
                },
                (ApiErrorType apiErrorType) =>
                {
                    SharedData.instance.skipIntroAnimation = true;
                    SceneManager.instance.GoToScene("World");
                    Callback();
                    return;
                });
        }

        /// <summary>
        /// Top team ranking: no period is sent and SetMyRankInfo is not called, so the rank, level
        /// and point labels keep the values from the previous load.
        /// </summary>
        private void LoadTopTeamData()
        {
            Hashtable pointTable = new Hashtable();
            pointTable.Add("start", 0);
            pointTable.Add("count", 100);

            ApiRequest.BattleTopTeamRanking(pointTable).Call(
                (Result result) =>
                {
                    SwitchTeamScroll("TOP_TEAM");

                    resetRanking.text = SetRemainTime(result.nextMatchRankingRemainSec);
                    matchTopTeamRankingList = result.matchTeamRankings;
                    teamScrollView.List = matchTopTeamRankingList;
                    if (!teamScrollView.IS_INITIALIZED)
                    {
                        teamScrollView.Refresh();
                        teamScrollView.ResetPosition();
                    }
                    else
                    {
                        teamScrollView.RefreshAgain();
                    }

                    var isEmpty = true;
                    if (matchTopTeamRankingList != null && matchTopTeamRankingList.Count > 0)
                    {
                        isEmpty = false;
                    }
                    ShowEmptyRanking(isEmpty);


                    PlayerPrefs.SetString("usedItems", string.Empty);
                    PlayerPrefs.Save();
                    Callback();
                },
                (ApiErrorType apiErrorType) =>
                {
                    SharedData.instance.skipIntroAnimation = true;
                    SceneManager.instance.GoToScene("World");
                    Callback();
                    return;
                });
        }

        /// <summary>
        /// Any value other than "TOP_TEAM" selects the my-team grid and template.
        /// </summary>
        private void SwitchTeamScroll(string type)
        {
            if (type == "TOP_TEAM")
            {
                teamScrollView.grid = topTeamScroll.GetComponent<UIGrid>();
                teamScrollView.item_origin = topTeamUserItem;
            }
            else
            {
                teamScrollView.grid = myTeamScroll.GetComponent<UIGrid>();
                teamScrollView.item_origin = myTeamUserItem;
            }
        }

        void ShowEmptyRanking(bool isShow)
        {
            rankEmpty.SetActive(isShow);
        }


        /// <summary>
        /// Example: 200000 seconds gives hours = 55, days = 2, hours = 55 % 24 = 7, and minutes =
        /// (200000 % 3600) / 60 = 2000 / 60 = 33, formatted as days 2, hours 7, minutes 33. When
        /// days is 0, hours is already below 24 and the modulo is skipped.
        /// </summary>
        string SetRemainTime(long remainSeconds)
        {
            int hours = (int)(remainSeconds / 3600);
            int days = hours / 24;
            if (days != 0) hours = hours % 24;

            int minutes = (int)(remainSeconds % 3600 / 60);

            return string.Format(ScriptLocalization.Get("Text.Battle.ResetRankingTime"), days.ToString(), hours.ToString(), minutes.ToString());
        }

        /// <summary>
        /// Does nothing when matchRanking is null, leaving the labels as they were. A positive
        /// ranking shows a localized place string for Japanese or Chinese and an ordinal suffix
        /// otherwise; 0 or below shows the unranked text.
        /// </summary>
        void SetMyRankInfo(UserMatch userMatch)
        {

            if (userMatch.matchRanking != null)
            {
                if (userMatch.matchRanking.ranking > 0)
                {
                    string cultureName = PlayerPrefs.GetString("LANGUAGE");
                    if (cultureName == SystemLanguage.Japanese.ToString() || cultureName == SystemLanguage.Chinese.ToString())
                    {
                        ranking.text = string.Format(ScriptLocalization.Get("Text.Battle.MyPlace"), userMatch.matchRanking.ranking);
                    }
                    else
                    {
                        ranking.text = ZenleTiaUtils.GetRankSuffix(userMatch.matchRanking.ranking);
                    }
                }
                else
                {
                    ranking.text = ScriptLocalization.Get("Text.Battle.UnRanked");
                }

                levelIcon.spriteName = ZenleTiaUtils.GetLevelSpriteName(userMatch.level, false);
                level.text = string.Format(" Lv.{0}", userMatch.level.ToString());

            }

            if (userMatch.matchRanking != null)
            {
                // Guarded by the same null check as the block above, so the score label is updated
                // together with rank and level.
                point.text = userMatch.matchRanking.score.ToString();
            }
        }
        /// <summary>
        /// Used only to choose the reward button setup; MY_TEAM and TOP_TEAM share one branch.
        /// </summary>
        enum TAB
        {
            FRIENDS = 0,
            WEEKLY = 1,
            MY_TEAM = 2,
            TOP_TEAM = 3
        }

        void ShowRewardBtn(TAB tab)
        {
            switch (tab)
            {
                // On the friends tab the button shows the team mark and has its collider disabled,
                // so it cannot be clicked. The team mark is set only when battleTeam is non-null.
                case TAB.FRIENDS:
                    if (battleTeam != null)
                    {
                        rewardBtn.GetComponent<UISprite>().spriteName =
                                  ImagePath.GetTeamMarkImage(battleTeam.battleTeamType, battleTeam.id);
                    }
                    rewardBtn.GetComponent<BoxCollider>().enabled = false;
                    break;
                case TAB.WEEKLY:
                    rewardBtn.GetComponent<UISprite>().spriteName = "battle_gift_btn";
                    rewardBtn.GetComponent<BoxCollider>().enabled = true;
                    // UIButtonMessage calls the named method on click, so this routes the button
                    // to ShowWeeklyReward; the team case routes it to ShowTeamReward. The friends
                    // case leaves the name unchanged but disables the collider.
                    rewardBtn.GetComponent<UIButtonMessage>().functionName = "ShowWeeklyReward";
                    break;
                case TAB.MY_TEAM:
                case TAB.TOP_TEAM:
                    rewardBtn.GetComponent<UISprite>().spriteName = "battle_gift_btn";
                    rewardBtn.GetComponent<BoxCollider>().enabled = true;
                    rewardBtn.GetComponent<UIButtonMessage>().functionName = "ShowTeamReward";
                    break;

            }
        }

        /// <summary>
        /// Passes the friend's mid to the manager unchanged.
        /// </summary>
        public void InviteBattle(string mid)
        {
            battleUIManager.PlayFriendBattle(mid);
        }

        /// <summary>
        /// Touch input is disabled until the coroutine turns it back on, and the guard ignores
        /// further taps for the whole 1.5-second sequence.
        /// </summary>
        void PlayBattle()
        {
            if (!isRandomBattleButtonClicked)
            {
                isRandomBattleButtonClicked = true;
                // 画面遷移防止
                SceneManager.instance.DisableTouchScreen();
                ShowEffectRandomBattleButton();
                StartCoroutine("PlayRandomBattle");
            }

        }

        /// <summary>
        /// Sequence: wait 1 s for the button effect, re-enable touch, start the battle, wait 0.5 s
        /// more, and only then accept another tap.
        /// </summary>
        IEnumerator PlayRandomBattle()
        {
            //1秒ウエイト
            yield return new WaitForSeconds(1.0f);
            // 画面遷移禁止　解除
            SceneManager.instance.EnableTouchScreen();
            battleUIManager.PlayRandomBattle();

            //0.5秒間隔あける
            yield return new WaitForSeconds(0.5f);
            isRandomBattleButtonClicked = false;
        }

        /// <summary>
        /// Blocks touch, raises the dim depth, plays the click effect and sound, then changes scene
        /// after 1 second through Invoke by method name.
        /// </summary>
        void GoToWorld()
        {
            // 画面遷移禁止
            SceneManager.instance.DisableTouchScreen().ChangeDimDepth(1);
            transform.Find("Bottom/Home/ClickEffect").gameObject.SetActive(true);
            SoundManager.instance.PlaySound("stamp_event",false);
            Invoke("MoveToWorld", 1f);
        }
        void MoveToWorld()
        {
            SceneManager.instance.GoToScene("World");
        }

        /// <summary>
        /// Adds one effect instance under the button object and schedules its removal after 1
        /// second.
        /// </summary>
        void ShowEffectRandomBattleButton()
        {
            SoundManager.instance.PlaySound("se_battle_random", false);
            GameObject effect = NGUITools.AddChild(randomBattleButton, randomBattleButtonPrefab);
            Invoke("HideEffectRandomBattleButton", 1f);
        }

        /// <summary>
        /// Destroys every child of the button object, not only the effect added last. Unity defers
        /// Destroy to the end of the frame, so childCount stays stable while the index loop runs.
        /// </summary>
        void HideEffectRandomBattleButton()
        {
            for (int i = 0; i < randomBattleButton.transform.childCount; i++)
            {
                Destroy(randomBattleButton.transform.GetChild(i).gameObject);
            }
        }

        void ShowPost()
        {
            SceneManager.instance.ShowLayer("PostLayer", SceneManager.HidePrevLayerType.ONE, null);
        }

        void ShowItem()
        {
            // The layer's BattleOptionUI receives the manager through Init before ShowOption is
            // called.
            BattleOptionUI option = SceneManager.instance.ShowLayer("BattleReadyLayer", SceneManager.HidePrevLayerType.NONE, null).GetComponent<BattleOptionUI>();
            option.Init(battleUIManager);
            option.ShowOption();
        }

        void ShowWeeklyReward()
        {
            SceneManager.instance.ShowLayer("WeeklyRewardLayer", SceneManager.HidePrevLayerType.ALL, null);
        }

        /// <summary>
        /// Passes the team reward list taken from the latest friends load; if the friends load has
        /// not completed, no list has been set yet.
        /// </summary>
        void ShowTeamReward()
        {
            SceneManager.instance.ShowLayer("BattleTeamRewardLayer",
                                            SceneManager.HidePrevLayerType.ALL,
                                            new object[] { matchTeamRankingRewards },
                                            null);
        }

        void ShowPet()
        {
            SceneManager.instance.ShowLayer(
                "PetShopLayer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { null, true },
                null);
        }

        void ShowTutorial()
        {
            // バトルのチュートリアルを表示します
            battleUIManager.ShowTutorial();
        }
    }

}
