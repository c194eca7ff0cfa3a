using Zenletia.Extensions;
using Zenletia.Game;

#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class BonusStage
    {
        public int maxBonusStageCount { get; set; }
        public int requireHeartMileage { get; set; }
        public bool bonusStagePlayable { get; set; }
        public bool bonusStageExpired { get; set; }
        public int bonusStageCount { get; set; }
        public bool bonusStageEvent { get; set; }

        public int goldbarBlocks { get; set; }
    }
}
