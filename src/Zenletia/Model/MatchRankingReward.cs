using System.Collections.Generic;
namespace Zenletia.Model
{
    /// <summary>
    /// Reward for ranks from min through max.
    /// </summary>
    public class MatchRankingReward
    {
        /// <summary> 보상 값 </summary>
        public List<Goods> rewards;

        /// <summary> 펫 보상 </summary>
        public List<RewardPet> rewardPets;

        /// <summary> 랭킹 최소값 </summary>
        public int min;

        /// <summary> 랭킹 최대값</summary>
        public int max;
    }
}
