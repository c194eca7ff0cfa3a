namespace Zenletia.Model
{
    /// <summary>
    /// Growthy에 보낼 아이템 로그 정보
    /// </summary>
    public class GrowthyItemLog
    {
        /// <summary>
        /// Tag, code and category classify the item log entry.
        /// </summary>
        public GrowthyCode.ITEM_TAG tag;
        public GrowthyCode.ITEM_CODE code;
        public GrowthyCode.ITEM_CATEGORY category;

        public int maxClearedStage; // 최고 클리어 스테이지
        public int playedStage; // 아이템을 사용한 스테이지
        /// <summary>
        /// itemId should be a value from ITEM_ID, and itemName the matching ITEM_NAME entry, so
        /// that the two tables agree.
        /// </summary>
        public string itemId; // 아이템 ID : GrowthyCode.ITEM_ID 참조
        public string itemName; // 아이템 명 : GrowthyCode.ITEM_NAME 참조
        public int amount; // 수량
        public int level; // 레벨
        public int prevLevel; // 증감 또는 강화 전 레벨
        public string desc; // 설명
    }
}
