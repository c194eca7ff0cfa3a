#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class DailyMission
    {
        public DailyMissionType dailyMissionType { get; set; }
        public int progress { get; set; }
        public int maxProgress { get; set; }
        public bool rewardExists { get; set; }
        public GoodsType rewardGoodsType { get; set; }
        public int rewardAmount { get; set; }
    }
}
