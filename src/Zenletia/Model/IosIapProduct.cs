namespace Zenletia.Model
{
    /// <summary>
    /// iOS에서 사용되는 단품 상품 정보
    /// </summary>
    public class IosIapProduct
    {
        /// <summary>
        /// 通貨
        /// </summary>
        public string currency { get; set; }

        /// <summary>
        /// 表示する価格
        /// </summary>
        public string displayPrice { get; set; }

        /// <summary>
        /// 価格
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// location
        /// </summary>
        public string location { get; set; }

        /// <summary>
        /// product id
        /// </summary>
        public string productId { get; set; }

    }
}
