namespace Zenletia.Model
{
    /// <summary>
    /// 레벨 아이템의 디테일 정보
    /// </summary>
    public class LevelItemResult
    {
        /// <summary>
        /// A reward entry; receive turns true once the reward has been claimed.
        /// </summary>
        public int stage;// 도전 가능스테이지
        public int rewardPet;// 보상펫
        public GoodsType rewardGoodsType;// 보상 재화 종류
        public int rewardAmount;// 보상 재화 개수
        public GoodsType rewardSubGoodsType;// 보상 보조 재화 종류
        public int rewardSubAmount;// 보상 보조 재화 개수
        public bool receive;//수령 챙겼는지에 대한 유무
    }
}
