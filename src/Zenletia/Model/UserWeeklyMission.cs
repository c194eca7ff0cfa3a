/*
 * Tracks one weekly mission's progress toward its maximum and the reward goods it grants.
 */
namespace Zenletia.Model
{
    public class UserWeeklyMission
    {
        public WeeklyMissionType weeklyMissionType;
        public int progress { get; set; }
        public int maxProgress { get; set; }
        public bool rewardExists { get; set; }

        public RewardGoods rewardGoods;
    }
}
