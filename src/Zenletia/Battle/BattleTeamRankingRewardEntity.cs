/*
 * Fills one row of the team ranking list with its rank mark, rank number, team mark, score and
 * rewards; BattleTeamRankingRewardLayer calls SetData for each visible row.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
    public class BattleTeamRankingRewardEntity : MonoBehaviour
    {
        public UISprite rankingMarkUi;
        public UILabel raningNumUi;
        public UISprite teamMarkUi;
        public UILabel userScoreUi;
        public ItemInfoListUI rewardsUi;

        public void SetData(MatchTeamRanking data)
        {
            rankingMarkUi.spriteName = ImagePath.GetRankingMarkImage(data.ranking);
            // The number label is shown only for ranks above 3, so ranks 1 to 3 are shown by the
            // mark sprite alone.
            raningNumUi.gameObject.SetActive(data.ranking > 3);
            raningNumUi.text = data.ranking.ToString();
            teamMarkUi.spriteName = ImagePath.GetTeamMarkImage(data.battleTeam.battleTeamType, data.battleTeam.id);
            userScoreUi.text = data.score.ToString();
            rewardsUi.Refresh(data.goodsList, data.rewardPets);
        }
    }
}
