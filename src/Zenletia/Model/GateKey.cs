namespace Zenletia.Model
{
    /// <summary>
    /// 게이트를 열 때 사용하는 아이템 초대에 사용함
    /// </summary>
    public class GateKey
    {
        /// <summary>
        /// 게이트를 개방시키는 월드 넘버
        /// </summary>
        public int worldNum { get; set; }

        /// <summary>
        /// 게이트를 개방할 아이템을 보낸 놈
        /// </summary>
        public LineUser sender { get; set; }
    }
}
