/*
 * Holds a goods type, an amount and a stage number, with no logic.
 */
namespace Zenletia.Model
{
    public class StageSpecialGift
    {
        public GoodsType goodsType { get; set; }
        public int amount { get; set; }
        public int stageNum { get; set; }
    }
}
