namespace Zenletia.Model
{
    /// <summary>
    /// 아이템 정보
    /// </summary>
    public class Goods
    {
        /// <summary>
        /// 아이템 종류
        /// </summary>
        public GoodsType goodsType { get; set; }


        /// <summary>
        /// 보유한 수량
        /// </summary>
        public int amount { get; set; }


        /// <summary>
        /// 타겟 ID
        /// </summary>
        public string targetId { get; set; }
    }
}
