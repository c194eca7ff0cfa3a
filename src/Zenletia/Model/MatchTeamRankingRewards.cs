using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// Team reward, plus individual rewards grouped by rank range.
    /// </summary>
    public class MatchTeamRankingRewards
    {
        /// <summary> 팀 랭킹 보상 </summary>
        public MatchRankingReward teamRankingReward;

        /// <summary> 개인랭킹 보상 </summary>
        public List<MatchRankingReward> individualRankingRewards;
    }
}
