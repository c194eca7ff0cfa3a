/*
 * Shows the combined rewards earned in the last team match; BattleTeamRankingRewardLayer opens it
 * with a close action. Refresg gathers the team's rewards, found among the top rankings by
 * matching team, and then appends the player's own rewards. It passes both lists to the reward
 * list widget before showing the layer. OnOkClicked hides the layer and then runs the stored close
 * action.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using System;

namespace Zenletia.World
{
    public class BattleTeamRankingRewardPopup : LayerManager
    {
        public ItemInfoListUI rewardUis;
        private Action closeAction = null;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            // The close action is taken only when exactly one parameter is passed; a value that is
            // not an Action leaves it null.
            if (param != null && param.Length == 1)
            {
                closeAction = param[0] as Action;
            }

            Refresg();
        }

        private void Refresg()
        {
            //チームと個人記録のリソースコードを取得
            MatchTeamRanking rankingInfo = SharedData.instance.lastMatchTeamRanking;
            if (rankingInfo != null)
            {
                List<MatchTeamRanking> topRankginInfoList = SharedData.instance.lastMatchTeamTopRankings;
                MatchTeamRanking teamRankingInfo = topRankginInfoList.Find(r => 
                    {
                        return r.battleTeam != null && r.battleTeam.IsSameTeam(rankingInfo.battleTeam); 
                    });

                List<Goods> rewardGoodsList = new List<Goods>();
                List<RewardPet> rewardPetList = new List<RewardPet>();

                //まずはチームの報酬を設定
                if (teamRankingInfo != null && teamRankingInfo.HasReward())
                {
                    if (teamRankingInfo.goodsList != null)
                    {
                        rewardGoodsList.AddRange(teamRankingInfo.goodsList);
                    }
                    if (teamRankingInfo.rewardPets != null)
                    {
                        rewardPetList.AddRange(teamRankingInfo.rewardPets);
                    }
                }
                //個人の報酬を設定
                if (rankingInfo.HasReward())
                {
                    if (rankingInfo.goodsList != null)
                    {
                        rewardGoodsList.AddRange(rankingInfo.goodsList);
                    }
                    if (rankingInfo.rewardPets != null)
                    {
                        rewardPetList.AddRange(rankingInfo.rewardPets);
                    }
                }
                rewardUis.Refresh(rewardGoodsList, rewardPetList);
            }
            else
            {
                // With no ranking record, the list is refreshed with no goods and no pets.
                rewardUis.Refresh(null, null);
            }

            Show (null, null);
        }

        public void OnOkClicked()
        {
            SceneManager.instance.HideLayer(() =>
                {
                    closeAction();
                });
        }
    }
}
