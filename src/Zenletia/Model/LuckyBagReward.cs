using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 럭키백 아이템 구매시 받는 보상 리스트
    /// </summary>
    public class LuckyBagReward
    {
        /// <summary>
        /// 구매해서 받는 룰렛 보상들, 코인/젬/포션/의상쿠폰/특정 의상
        /// </summary>
        public List<Goods> rewards;

        /// <summary>
        /// 추가로 주는 보상(코인/젬/포션)
        /// </summary>
        public List<Goods> bonusRewards;

        /// <summary>
        /// 보상 합산(미리 더해 놓은 값을 클라에 줌, 리스트)
        /// </summary>
        public List<Goods> totalRewards;

        /// <summary>
        /// 보상 펫
        /// </summary>
        public List<RewardPet> rewardPets;

        /// <summary>
        /// 보상 의상ID
        /// </summary>
        public string rewardCostumeId;
    }
}
