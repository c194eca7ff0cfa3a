using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// A team's ranking and its rewards for the user's own team.
    /// </summary>
    public class MatchTeamRanking
    {
        /// <summary> 팀마다 지닌 랭킹 </summary>
        public int ranking;

        /// <summary> 팀의 점수 </summary>
        public int score;

        /// <summary> 팀 정보 </summary>
        public BattleTeam battleTeam;

        /// <summary> 팀 내 개인 중  no1</summary>
        public MatchRanking no1Ranker;

        /// <summary> 팀내 마이팀 보상(행운의 선물/보물/코인 등) </summary>
        public List<Goods> goodsList;

        /// <summary> 팀내 마이팀 보상(펫) </summary>
        public List<RewardPet> rewardPets;

        /// <summary>
        /// True if there is at least one goods or pet reward; null lists count as empty.
        /// </summary>
        public bool HasReward()
        {
            return (goodsList != null && goodsList.Count > 0) || (rewardPets != null && rewardPets.Count > 0);
        }
    }
}
