using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 게이트 에그 이벤트 응모 보상
    /// </summary>
    public class GateOpenEventReward
    {
        /// <summary>
        /// 응모 가능 게이트 개수
        /// </summary>
        public int rangeMax;

        /// <summary>
        /// 응모한 게이트 개수
        /// </summary>
        public int gateCount;

        /// <summary>
        /// 가방 보상
        /// </summary>
        public List<Goods> rewards;

        /// <summary>
        /// 펫 보상
        /// </summary>
        public List<RewardPet> rewardPets;
        
        /// <summary>
        /// 의상 보상
        /// </summary>
        public List<RewardCostume> rewardCostumes;
    }
}
