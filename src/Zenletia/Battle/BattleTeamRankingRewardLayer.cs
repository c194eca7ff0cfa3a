/*
 * Shows the results of the last team match: the player's own rank and score, their team's rank and
 * bonus rewards, and a scrolling list of the top team rankings. Initialize reads both ranking
 * records from SharedData and hooks the wrap content callback before Show, so rows initialized
 * later find the list already set. OnOKClicked closes at once when there is nothing to claim.
 * Otherwise it opens BattleTeamRankingRewardPopup on top, passing a single action that closes this
 * layer once the popup is dismissed.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using System.Collections.Generic;
using Zenletia.World;

namespace Zenletia.Battle
{
    public class BattleTeamRankingRewardLayer : WorldPopupLayer
    {
        public UISprite teamMarkUi;
        public UILabel teamRankNumUi;
        public ItemInfoListUI teamBonusRewardsUi;
        public ItemInfoListUI rankingBonusrewardsUi;
        public UserProfileUI profileUi;
        public UILabel userRankNumUi;
        public UILabel userScoreUi;
        public UIScrollView scrollUi;
        public UIWrapContent wrapContentUi;

        private List<MatchTeamRanking> lastMatchTeamTopRankings = null;
        private MatchTeamRanking lastMatchTeamRanking = null;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            lastMatchTeamTopRankings = SharedData.instance.lastMatchTeamTopRankings;
            lastMatchTeamRanking = SharedData.instance.lastMatchTeamRanking;
            wrapContentUi.onInitializeItem += OnInitializeItem;
            Show();
        }

        protected override void Show()
        {
            User user = SingletonGameobject<LocalInfo>.instance.User;
            profileUi.Refresh(SingletonGameobject<LocalInfo>.instance.User);
            userRankNumUi.text = GetRankingString("Text.Battle.TeamRanking.UserRanking", lastMatchTeamRanking.ranking);
            userScoreUi.text = lastMatchTeamRanking.score.ToString();
            // The player's team is found among the top rankings by matching team, not by index,
            // and entries without a team are skipped.
            MatchTeamRanking myTeamRanking = lastMatchTeamTopRankings.Find(r => { return r.battleTeam != null && r.battleTeam.IsSameTeam(lastMatchTeamRanking.battleTeam); });
            if (myTeamRanking != null)
            {
                teamMarkUi.spriteName = ImagePath.GetTeamMarkImage(myTeamRanking.battleTeam.battleTeamType, myTeamRanking.battleTeam.id);
                teamRankNumUi.text = GetRankingString("Text.Battle.TeamRanking.TeamRanking", myTeamRanking.ranking);
                teamBonusRewardsUi.Refresh(myTeamRanking.goodsList, myTeamRanking.rewardPets);
            }
            else
            {
                // When the team is not among the top rankings, the team mark, rank and bonus
                // rewards are left unchanged and only an error is logged.
                TLog.LogError("my team ranking is null..");
            }
            rankingBonusrewardsUi.Refresh(lastMatchTeamRanking.goodsList, lastMatchTeamRanking.rewardPets);

            int itemCount = lastMatchTeamTopRankings.Count;
            // A vertical wrap content counts real indexes down from 0, so the range is set to the
            // negatives. For example, 10 rankings give minIndex -9 and maxIndex 0, and
            // OnInitializeItem flips the sign back.
            if (scrollUi.movement == UIScrollView.Movement.Vertical)
            {
                wrapContentUi.minIndex = -itemCount + 1;
                wrapContentUi.maxIndex = 0;
            }
            else
            {
                wrapContentUi.maxIndex = itemCount - 1;
            }
            wrapContentUi.SortBasedOnScrollMovement();
            scrollUi.ResetPosition();

            base.Show();
        }

        private string GetRankingString(string keyString, int ranking)
        {
            // A rank of 0 or below is shown as the fixed text "No Score" rather than a localized
            // string.
            if (ranking <= 0)
            {
                return "No Score";
            }
            else
            {
                return string.Format(ScriptLocalization.Get(keyString), ZenleTiaUtils.GetRankSuffix(ranking));
            }
        }

        private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            BattleTeamRankingRewardEntity view = go.GetComponent<BattleTeamRankingRewardEntity>();
            if (view != null)
            {
                int index = realIndex;
                if (scrollUi.movement == UIScrollView.Movement.Vertical)
                {
                    index *= -1;
                }
                // Indexes outside the list hide the row instead of filling it, which covers wrap
                // slots past the last ranking.
                if (0 <= index && index < lastMatchTeamTopRankings.Count)
                {
                    view.SetData(lastMatchTeamTopRankings[index]);
                    view.gameObject.SetActive(true);
                }
                else
                {
                    view.gameObject.SetActive(false);
                }
            }
        }

        void OnOKClicked()
        {
            // With nothing to claim there is no sound and no popup, only the closing of this
            // layer.
            if (lastMatchTeamRanking == null || !lastMatchTeamRanking.HasReward())
            {
                Close();
                return;
            }

            //報酬表示
            SoundManager.instance.PlaySound("result_global_ranking");
            SceneManager.instance.ShowLayer("BattleTeamRankingRewardPopup", SceneManager.HidePrevLayerType.NONE, new object[]
                {
                    (System.Action)(() => {
                        Close();
                    })
                });
        }
    }
}
