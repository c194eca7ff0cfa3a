/*
 * Shows a scrollable popup of friend star rankings for either the current or the previous period,
 * chosen in Initialize from the parameter array or a shared flag. Initialize asks the SNS friend
 * service for the ranking, and the callback stores it, sorts it by rank and, for the current
 * period, may put a dormant friend at the top before starting StartToShow. StartToShow picks the
 * panel and grid for the type, builds a pool of seven row items, fills them with the first entries
 * and shows the layer. After a one-second wait, clip moves go to OnMove, which recycles rows that
 * leave one edge to the other end with the next or previous entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Support.SNS_;

namespace Zenletia.World
{
    public class StarRankingLayer : WorldPopupLayer
    {
        /// <summary>
        /// Selects which period is shown; CURRENT also asks the server for current data and turns
        /// on the countdown text and the dormant event banner.
        /// </summary>
        public enum STAR_RANKING_TYPE
        {
            CURRENT,
            LAST
        }
        
        private UISprite currentRankingTitle;
        private UISprite lastRankingTitle;

        private GameObject inviteFriend;
        private GameObject currentRanking;
        private GameObject currentRankingGrid;
        private GameObject lastRanking;
        private GameObject lastRankingGrid;

        private UILabel currentRankingNpcWord;
        private UILabel lastRankingNpcWord;

        private GameObject dormantCumulativeWakeUpEvent;
        
        private BoxCollider closeBoxCollider;
        
        /// <summary>
        /// Set by the ranking request callback; a null response closes the layer instead of showing
        /// it.
        /// </summary>
        [HideInInspector]
        public StarRankingInfo starRankingInfo;

        /// <summary>
        /// Point at the current or last ranking panel and grid once InitRankingItem has run; the
        /// scroll handlers read them, so they must not run before that.
        /// </summary>
        private GameObject activePanel;
        private GameObject activeGrid;

        /// <summary>
        /// Pool of reused row views, filled with seven entries in InitRankingItem and re-sorted
        /// after each recycling pass.
        /// </summary>
        private BetterList<StarRankingItem> items = new BetterList<StarRankingItem>();
        /// <summary>
        /// Row height in grid units; with seven rows the pool spans 875 units, and half of that
        /// (437.5) is the distance from the view centre at which a row is recycled.
        /// </summary>
        private int frameHeight = 125;
  
        /// <summary>
        /// Panel y seen on the previous clip move, compared in OnMove to tell the scroll direction.
        /// </summary>
        private float lastPanelPositionY;

        /// <summary>
        /// Next score reset time from the response, used for the days/hours countdown text.
        /// </summary>
        private DateTime targetDateTime;
        
        private STAR_RANKING_TYPE rankingType;
                
        public StarRankingLayer()
        {
        }

        public override void Initialize (object[] param)
        {
            base.Initialize (param);

            // An explicit type in param[1] wins; otherwise the shared last-week flag decides, and
            // CURRENT is the fallback.
            if (param != null && param.Length > 1 && param[1] != null)
            {
                rankingType = ((STAR_RANKING_TYPE)param[1]);
            }
            else if (SharedData.instance.displayLastWeekStarRanking)
            {
                rankingType = STAR_RANKING_TYPE.LAST;
            }
            else
            {
                rankingType = STAR_RANKING_TYPE.CURRENT;
            }
                        
            GetStarRanking(); 
        }

        protected override void GetRefObject()
        {
            currentRankingTitle = transform.Find("Top/Current_Ranking_Title").GetComponent<UISprite>();
            lastRankingTitle = transform.Find("Top/Last_Ranking_Title").GetComponent<UISprite>();
            inviteFriend = transform.Find("BodyPanel/InviteFriend").gameObject;
            currentRanking = transform.Find("BodyPanel/CurrentRankingPanel").gameObject;
            currentRankingGrid = transform.Find("BodyPanel/CurrentRankingPanel/Grid").gameObject;
            lastRanking = transform.Find("BodyPanel/LastRankingPanel").gameObject;
            lastRankingGrid = transform.Find("BodyPanel/LastRankingPanel/Grid").gameObject;

            currentRankingNpcWord = transform.Find("Banner/Current_Ranking_Text").GetComponent<UILabel>();
            lastRankingNpcWord = transform.Find("Banner/Last_Ranking_Text").GetComponent<UILabel>();
            dormantCumulativeWakeUpEvent = transform.Find("Banner/DormantCumulativeWakeUpEvent").gameObject;
            closeBoxCollider = transform.Find("Top/Close").GetComponent<BoxCollider>();
        }
        
        /// <summary>
        /// Hides the optional sections; InitRankingItem then turns on the ones the chosen type
        /// needs.
        /// </summary>
        protected override void SetActiveStatus()
        {
            currentRankingTitle.gameObject.SetActive(false);
            inviteFriend.gameObject.SetActive(false);
            currentRanking.gameObject.SetActive(false);
            lastRanking.gameObject.SetActive(false);
            dormantCumulativeWakeUpEvent.SetActive(false);
        }

        protected override Vector3 GetInitPosition()
        {
            return new Vector3(0f, -50f, 0f);
        }
                
        private void GetStarRanking()
        {
            var snsFriend = SingletonGameobject<SNS>.instance.snsFriend;
            
            // The first argument is true for the current period and false for the last one.
            snsFriend.RequestStarRanking(rankingType == STAR_RANKING_TYPE.CURRENT,
                (StarRankingInfo info) =>
                {
                    starRankingInfo = info;

                    if (starRankingInfo != null)
                    {
                        targetDateTime = starRankingInfo.nextScoreResetTime;                        
                        // Kept in shared data so InitRankingItem can decide whether to show the
                        // dormant wake-up banner.
                        SharedData.instance.dormantEvent = starRankingInfo.dormantEvent != null ? starRankingInfo.dormantEvent : null;

                        // Ascending by rank, so ranks 3, 1, 2 become 1, 2, 3 and row 0 shows the
                        // top friend.
                        starRankingInfo.rankings.Sort((Ranking rank_alpha, Ranking rank_beta) =>
                        {
                            return rank_alpha.rank - rank_beta.rank;
                        });

                        // Friends carrying dormant wake-up info are collected, and if there are
                        // any, one is chosen at random and copied into a new entry marked
                        // isDormant that is inserted at index 0. Real rankings then shift down by
                        // one, and the new entry keeps the default rank.
                        if (rankingType == STAR_RANKING_TYPE.CURRENT)
                        {
                            var rankMembers = new List<Ranking>();
                            
                            for (int i = 0; i < starRankingInfo.rankings.Count; i++)
                            {
                                if (starRankingInfo.rankings[i].gameFriend != null && starRankingInfo.rankings[i].gameFriend.dormantWakeUpInfo != null)
                                {
                                    rankMembers.Add(starRankingInfo.rankings[i]);
                                }
                            }

                            if (rankMembers.Count > 0)
                            {
                                var rd = new System.Random();
                                var ran = rankMembers[rd.Next(0, rankMembers.Count)];
                                var rankItem = new Ranking();
                                rankItem.gameFriend = ran.gameFriend;
                                rankItem.isDormant = true;
                                starRankingInfo.rankings.Insert(0, rankItem);
                            }
                        }

                        StartCoroutine(StartToShow());
                    }
                    else
                    {
                        Close();
                    }
                });
        }

        /// <summary>
        /// Rows are built and filled before the layer is shown and pictures are loaded. Clip moves
        /// reach OnMove only after the one-second wait, so scrolling before then does not recycle
        /// rows.
        /// </summary>
        private IEnumerator StartToShow()
        {
            InitRankingItem();
            activePanel.SetActive(true);
            activePanel.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
            
            AttachStarRankingItems();

            base.Show();
            
            ShowProfilePictures();
            
            yield return new WaitForSeconds(1);
                        
            activePanel.GetComponent<UIPanel>().onClipMove = OnMove;
            
            // The panel y is recorded before ResetPosition; the single downward pass that follows
            // recycles any rows already beyond the threshold.
            lastPanelPositionY = activePanel.transform.localPosition.y;
            
            activePanel.GetComponent<UIScrollView>().ResetPosition();

            ItemRepositionByDown();
        }       

        private void InitRankingItem()
        {
            switch (rankingType)
            {
                case STAR_RANKING_TYPE.CURRENT:
                    activePanel = currentRanking;
                    activeGrid = currentRankingGrid;
                    currentRankingTitle.gameObject.SetActive(true);
                    lastRankingTitle.gameObject.SetActive(false);

                    currentRankingNpcWord.gameObject.SetActive(true);
                    lastRankingNpcWord.gameObject.SetActive(false);
                    
                    // TimeSpan parts of the time left: a reset 2 days and 5 hours away gives days
                    // 2 and hours 5; a reset time already past gives negative values.
                    var ts = targetDateTime - DateTime.Now;
                    var days = ts.Days;
                    var hours = ts.Hours;
                    currentRankingNpcWord.text = string.Format(ScriptLocalization.Get("Text.StarRanking.Current.NpcWord"), targetDateTime.ToString("yyyy/MM/dd"), days, hours);
                    
                    // The banner appears only while the shared dormant event exists and still has
                    // remaining seconds.
                    if (SharedData.instance.dormantEvent != null && SharedData.instance.dormantEvent.remainSeconds > 0)
                    {
                        dormantCumulativeWakeUpEvent.SetActive(true);
                    }
                    else
                    {
                        dormantCumulativeWakeUpEvent.SetActive(false);
                    }
                        
                    break;
                
                case STAR_RANKING_TYPE.LAST:
                    activePanel = lastRanking;
                    activeGrid = lastRankingGrid;
                    currentRankingTitle.gameObject.SetActive(false);
                    lastRankingTitle.gameObject.SetActive(true);
                    
                    currentRankingNpcWord.gameObject.SetActive(false);
                    lastRankingNpcWord.gameObject.SetActive(true);
                    
                    lastRankingNpcWord.text = ScriptLocalization.Get("Text.StarRanking.Last.NpcWord");
                    break;
            }

            // The grid child named "0" is the template; it becomes pool item 0 and is cloned six
            // times as children named "1" to "6".
            var tmpColInItem = activeGrid.transform.Find("0").gameObject;
            for (int i = 0; i < 7; i++)
            {
                GameObject rankingItem;

                if (0 < i)
                {
                    rankingItem = NGUITools.AddChild(activeGrid, tmpColInItem);
                    rankingItem.name = i.ToString();
                }
                else
                {
                    rankingItem = tmpColInItem;
                }
                items.Add(rankingItem.GetComponent<StarRankingItem>());
            }
        }

        /// <summary>
        /// Returns the rank of the entry whose friend mid matches the local user, or 0 when no
        /// entry matches.
        /// </summary>
        private int GetMyRank()
        {
            var myRank = 0;

            for (int i = 0; i < starRankingInfo.rankings.Count; i++)
            {
                if (starRankingInfo.rankings[i].gameFriend.mid == SingletonGameobject<LocalInfo>.instance.User.mid)
                {
                    myRank = starRankingInfo.rankings[i].rank;
                    break;
                }
            }
            return myRank;
        }

        /// <summary>
        /// The guide popup appears once per device; the PlayerPrefs key is set to 1 and saved right
        /// after it is shown.
        /// </summary>
        private void ShowNickNameGuide()
        {
            bool hasShown = PlayerPrefs.GetInt("IsFirstOpenStarRankingLayer") == 1;
            
            if (hasShown == false)
            {
                string data = ScriptLocalization.Get("Text.Ranking.Guide");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, data, UIWidget.Pivot.Center, null, null);
                PlayerPrefs.SetInt("IsFirstOpenStarRankingLayer", 1);
                PlayerPrefs.Save();                
            }
        }
        
        private void AttachStarRankingItems()
        {
            // With the invite event on and no rankings, a single entry for the local user is added
            // at rank 1 with zero score and marked as mine, so the list is never empty in that
            // mode.
            if (SharedData.instance.friendsInviteEvent)
            {
                if (starRankingInfo.rankings == null || starRankingInfo.rankings.Count == 0)
                {
                    starRankingInfo.rankings = new List<Ranking>();
                    
                    var myProfile = new GameFriend();
                    myProfile.mid = SingletonGameobject<LocalInfo>.instance.User.mid;
                    myProfile.pictureUrl = SingletonGameobject<LocalInfo>.instance.User.pictureUrl;
                    myProfile.displayName = SingletonGameobject<LocalInfo>.instance.User.displayName;
                    
                    var myRank = new Ranking();
                    myRank.rank = 1;
                    myRank.score = 0;
                    myRank.clearGrade = 0;
                    myRank.mine = true;
                    myRank.gameFriend = myProfile;
                    
                    starRankingInfo.rankings.Add(myRank);
                }
            }
            
            // At most seven rows are filled from the data; with 3 entries, rows 0 to 2 are filled
            // and rows 3 to 6 go through the next loop. Entries past seven appear only through
            // recycling while scrolling.
            var count = Mathf.Min(items.size, starRankingInfo.rankings.Count);
            for (int i = 0; i < count; i++)
            {
                items[i].Init(starRankingInfo.rankings[i], i, rankingType, this);
            }

            var isInvitedFriend = true;
            // Pool rows past the filled count go here; each one that takes the else branch is
            // deactivated.
            for (int i = count; i < items.size; i++)
            {
                if (SharedData.instance.friendsInviteEvent && isInvitedFriend == false)
                {
                    items[i].InitForInviteFriend(i, rankingType);
                    isInvitedFriend = true;
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                }
            }

            // The invite panel shows when the list holds only the local user's placeholder (event
            // on, one entry) or is empty (event off); && binds tighter than ||.
            if (SharedData.instance.friendsInviteEvent && starRankingInfo.rankings.Count == 1 ||
                SharedData.instance.friendsInviteEvent == false && starRankingInfo.rankings.Count == 0)
            {
                inviteFriend.SetActive(true);
            }
            else
            {
                inviteFriend.SetActive(false);
            }
        }

        private void ShowProfilePictures()
        {
            for (int i = 0; i < items.size; i++)
            {
                items[i].ShowPicture();
            }
        }
        
        /// <summary>
        /// A rising panel y runs the downward recycling pass and a falling one runs the upward
        /// pass; an unchanged y only updates the stored value.
        /// </summary>
        public void OnMove(UIPanel panel)
        {
            if (panel.transform.localPosition.y > lastPanelPositionY)
            {
                ItemRepositionByDown();
            }
            else if (panel.transform.localPosition.y < lastPanelPositionY)
            {
                ItemRepositionByUp();
            }

            lastPanelPositionY = panel.transform.localPosition.y;
        }

        /// <summary>
        /// Converts the panel corners into grid space and takes the midpoint of corners 0 and 2 as
        /// the view centre. A row more than half the pool span above it moves down by the full span
        /// and takes the entry after the pool's current last index. For example, with centre y
        /// -300, a row at 200 has diff 500 &gt; 437.5 and moves to -675.
        /// </summary>
        private void ItemRepositionByDown()
        {
            var frameHalfMax = frameHeight * items.size * 0.5f;
            
            Vector3[] panelRange = activePanel.GetComponent<UIPanel>().worldCorners;
            for (int i = 0; i < 4; i++)
            {
                Vector3 v3 = panelRange[i];
                v3 = activeGrid.transform.InverseTransformPoint(v3);
                panelRange[i] = v3;
            }
            Vector3 centerPos = Vector3.Lerp(panelRange[0], panelRange[2], 0.5f);
            
            var lastIndex = items[items.size - 1].index;
            // With the invite event on, one slot past the data is allowed: when lastIndex reaches
            // Count that row shows the invite item instead of a ranking.
            var rankDataMaxIndex = SharedData.instance.friendsInviteEvent ? starRankingInfo.rankings.Count : starRankingInfo.rankings.Count - 1;
            
            for (int i = 0; i < items.size; i++)
            {
                Transform trans = items[i].gameObject.transform;

                float diff = trans.localPosition.y - centerPos.y;

                if (diff > frameHalfMax && lastIndex < rankDataMaxIndex)
                {
                    trans.localPosition -= new Vector3(0f, frameHalfMax * 2, 0f);

                    lastIndex++;

                    if (SharedData.instance.friendsInviteEvent)
                    {
                        if (lastIndex < rankDataMaxIndex)
                        {
                            items[i].Reposition(lastIndex, starRankingInfo.rankings[lastIndex]);
                        }
                        else
                        {
                            items[i].ShowInviteFriend(lastIndex);
                        }
                    }
                    else
                    {
                        items[i].Reposition(lastIndex, starRankingInfo.rankings[lastIndex]);
                    }
                }
            }

            // The next pass reads items[0] and items[size-1] as the pool's ends, so the pool is
            // re-sorted with StarRankingItem.Order after rows move.
            items.Sort(StarRankingItem.Order);
        }

        /// <summary>
        /// Mirror of the downward pass: walks the pool from its end, moves rows more than half the
        /// span below the centre up by the full span and gives each the previous index, stopping
        /// once index 0 is reached.
        /// </summary>
        private void ItemRepositionByUp()
        {
            var frameHalfMax = frameHeight * items.size * 0.5f;
            
            Vector3[] panelRange = activePanel.GetComponent<UIPanel>().worldCorners;
            for (int i = 0; i < 4; i++)
            {
                Vector3 v3 = panelRange[i];
                v3 = activeGrid.transform.InverseTransformPoint(v3);
                panelRange[i] = v3;
            }

            Vector3 centerPos = Vector3.Lerp(panelRange[0], panelRange[2], 0.5f);

            var firstIndex = items[0].index;

            for (int i = items.size - 1; i >= 0; i--)
            {
                Transform trans = items[i].gameObject.transform;
                float diff = trans.localPosition.y - centerPos.y;

                if (diff < -frameHalfMax && firstIndex > 0)
                {
                    trans.localPosition += new Vector3(0f, frameHalfMax * 2, 0f);

                    firstIndex--;
                    items[i].Reposition(firstIndex, starRankingInfo.rankings[firstIndex]);
                }
            }

            items.Sort(StarRankingItem.Order);
        }

        /// <summary>
        /// Refreshes each pooled row's shown data without rebuilding the pool.
        /// </summary>
        public void UpdateStarRanking()
        {
            for (int i = 0; i < items.size; i++)
            {
                items[i].UpdateInfo();
            }
        }

        /// <summary>
        /// Opens the cumulative wake-up popup on top of this layer, passing the ranking info and
        /// its cumulative wake-up count.
        /// </summary>
        private void DormantCumulativeWakeUp()
        {
            SceneManager.instance.ShowLayer(
                "DormantCumulativeWakeUpPopupLayer",
                SceneManager.HidePrevLayerType.NONE,
                new object[] { starRankingInfo, starRankingInfo.cumulativeWakeUpCount },
                null
            );
        }

        /// <summary>
        /// Closing the last-period view clears the shared last-week rankings before the base close
        /// runs.
        /// </summary>
        protected override void Close()
        {
            if (rankingType == STAR_RANKING_TYPE.LAST)
            {
                SharedData.instance.lastWeekStarRankgs = null;
            }

            base.Close();
        }
        
        /// <summary>
        /// Turns off the close button's collider so taps on it are ignored until EnableClose turns
        /// it back on.
        /// </summary>
        public void DisableClose()
        {
            closeBoxCollider.enabled = false;
        }

        public void EnableClose()
        {
            closeBoxCollider.enabled = true;
        }
    }
}
