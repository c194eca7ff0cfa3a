/*
 * Builds one reward tier card: a title for the team rank range, then up to four rows of reward
 * icons. The first row holds the team reward and the rest hold the individual rewards tied to that
 * tier, each labelled with its rank range. Init stores the tier and must come before the child
 * lookups and the filling, which read it.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Battle
{
    public class BattleTeamRewardList : MonoBehaviour
    {
        private MatchTeamRankingRewards rankingRewards;

        private GameObject titleImage;
        private UILabel titleText;

        /// <summary>
        /// The prefab has four content rows; rows holds the column labels of Row2 to Row4 only,
        /// since Row1 carries the team reward and gets no rank label.
        /// </summary>
        private GameObject[] contents = new GameObject[4];
        private UILabel[]rows = new UILabel[3];

        public void Init(MatchTeamRankingRewards rankingRewards)
        {
            this.rankingRewards = rankingRewards;

            SetRefObject();
            SetData();
        }

        private void SetRefObject()
        {
            titleImage = transform.Find("Title/Image").gameObject;
            titleText = transform.Find("Title/Text").GetComponent<UILabel>();

            for (int i = 0; i < contents.Length; i++)
            {
                contents[i] = transform.Find("Row" + (i + 1) + "/Content").gameObject;
                if (i >= 1)
                {
                    // rows is offset by one: Row2 goes to rows[0] and Row4 to rows[2].
                    rows[i - 1] = transform.Find("Row" + (i + 1) + "/Column").GetComponent<UILabel>();
                }
            }
        }

        private void SetData()
        {
            // A tier starting at rank 1 shows the title image with the plain title. Any other tier
            // hides the image, prefixes the rank range and centres the text in its place.
            if (rankingRewards.teamRankingReward.min == 1)
            {
                titleImage.SetActive(true);
                titleText.text = ScriptLocalization.Get("Text.Battle.TeamRanking.Title2");
            }
            else
            {
                titleImage.SetActive(false);
                titleText.text = SetRankData(rankingRewards.teamRankingReward.min, rankingRewards.teamRankingReward.max) + " " + ScriptLocalization.Get("Text.Battle.TeamRanking.Title2");
                titleText.pivot = UIWidget.Pivot.Center;
                titleText.transform.localPosition = Vector3.zero;
            }

            // Index 0 is the team reward and the individual rewards follow, so this list lines up
            // with contents. It must hold at most four entries, or contents[i] goes out of range.
            List<MatchRankingReward> matchRankingRewards = new List<MatchRankingReward>();
            matchRankingRewards.Add(rankingRewards.teamRankingReward);
            for (int i = 0; i < rankingRewards.individualRankingRewards.Count; i++)
            {
                matchRankingRewards.Add(rankingRewards.individualRankingRewards[i]);
            }

            List<RewardGoods> rewards = new List<RewardGoods>();

            GameObject reward;
            for (int i = 0; i < matchRankingRewards.Count; i++)
            {
                // One list is reused for every tier, so it is cleared before each tier's pets and
                // items are gathered.
                rewards.Clear();

                //pet
                if (matchRankingRewards[i].rewardPets.Count > 0)
                {
                    for (int j = 0; j < matchRankingRewards[i].rewardPets.Count; j++)
                    {
                        // Pet entries set only petId and amount, and item entries only goodsType
                        // and amount; within a row, pets are listed before items.
                        rewards.Add(new RewardGoods() { petId = matchRankingRewards[i].rewardPets[j].pet, amount = matchRankingRewards[i].rewardPets[j].amount });
                    }
                }
                //item
                if (matchRankingRewards[i].rewards.Count > 0)
                {
                    for (int j = 0; j < matchRankingRewards[i].rewards.Count; j++)
                    {
                        rewards.Add(new RewardGoods() { goodsType = matchRankingRewards[i].rewards[j].goodsType, amount = matchRankingRewards[i].rewards[j].amount });
                    }
                }

                //set reward
                for (int j = 0; j < rewards.Count; j++)
                {
                    reward = NGUITools.AddChild(contents[i], AssetBundleManager.instance.LoadFrom<GameObject>("battle", "BattleTeamRewardItem"));
                    reward.GetComponent<BattleTeamRewardItem>().Init(rewards[j]);
                }

                if (i >= 1)
                {
                    rows[i - 1].text = SetRankData(matchRankingRewards[i].min, matchRankingRewards[i].max);
                }
            }
        }

        /// <summary>
        /// Joins a rank range with "~", or gives a single rank when both ends match. For example, 1
        /// and 3 give "1st~3rd", and 4 and 4 give "4th".
        /// </summary>
        private string SetRankData(int min, int max)
        {
            string data = string.Empty;
            if (min == max)
            {
                data = GetRankString(min);
            }
            else
            {
                data = GetRankString(min) + "~" + GetRankString(max);
            }

            return data;
        }

        private string GetRankString(int rank)
        {
            // Only ranks 1, 2 and 3 get their own suffix; any other value falls through to "th".
            string unit = "th";
            switch (rank)
            {
                case 1:
                    unit = "st";
                    break;
                case 2:
                    unit = "nd";
                    break;
                case 3:
                    unit = "rd";
                    break;
                default:
                    break;
            }

            return rank + unit;
        }
    }
}
