using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// Gate opening result; the three world numbers record the user's world range at the moment the
    /// gate opened, plus any rewards granted.
    /// </summary>
    public class GateOpen
    {
        /// <summary>
        /// 게이트 개방시 유저가 갖고 있던 시작 월드 넘버
        /// </summary>
        public int startWorldNum;

        /// <summary>
        /// 게이트가 개방된 월드 넘버
        /// </summary>
        public int activeWorldNum;

        /// <summary>
        /// 게이트 개방시 유저가 갖고 있던 마지막 월드 넘버
        /// </summary>
        public int endWorldNum;

        /// <summary>
        /// 보상이 있는지 여부
        /// </summary>
        public bool hasReward;

        /// <summary>
        /// 재화
        /// </summary>
        public List<Goods> rewards;

        /// <summary>
        /// 펫
        /// </summary>
        public List<RewardPet> rewardPets;
        
        /// <summary>
        /// 의상
        /// </summary>
        public List<RewardCostume> rewardCostumes;
    }
}
