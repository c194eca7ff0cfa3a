namespace Zenletia.Model
{
    /// <summary>
    /// 초대 보상 정보
    /// </summary>
    public class InviteReward
    {
        /// <summary>
        /// 보상할 재화 종류
        /// </summary>
        public RewardType rewardType { get; set; }

        /// <summary>
        /// 펫(rewardType이 RewardType.PET일때)
        /// </summary>
        public int pet { get; set; }

        /// <summary>
        /// 초대 보상 횟수
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 추가 보상할 재화 종류
        /// </summary>
        public RewardType subRewardType { get; set; }

        /// <summary>
        /// 추가 보상 횟수
        /// </summary>
        public int subAmount { get; set; }

        /// <summary>
        /// 초대 횟수
        /// </summary>
        public int inviteCount { get; set; }
    }
}
