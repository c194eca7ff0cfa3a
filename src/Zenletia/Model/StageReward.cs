/*
 * Holds a stage number with the goods type and amount granted there.
 */
namespace Zenletia.Model {

    /**
     * ステージ到達報酬
     * 
     */
    public class StageReward {
        public int stageNum { get; set; }
        public GoodsType goodsType { get; set; }
        public int amount { get; set; }
    }
}
