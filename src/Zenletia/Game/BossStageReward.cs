using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>What a cleared boss stage gave, and how much of it the result screen has shown.</summary>
    public class BossStageReward
    {
        public GoodsType reward;
        public int rewardAmount;
        public GoodsType reward2;
        public int rewardAmount2;
        public GoodsType eventReward;
        public int eventRewardAmount;
        public TreasurePieceResult bossTreasurePieceResult;
        public BossBonusResultDisplayStep resultDisplayed;
    }
}
