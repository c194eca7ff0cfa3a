/*
 * Groups a day count, a location flag and a RewardGoods reward for one attendance entry.
 */
namespace Zenletia.Model
{
    public class UserCheckAttendanceReward
    {
        /** 来訪日数 */
        public int attendanceDay;
        /** ピンポイントチケットの場所 */
        public bool isNowLocation;
        /** 報酬 */
        public RewardGoods rewardGoods;
    }
}
