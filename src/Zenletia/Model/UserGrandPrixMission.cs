/*
 * Describes one grand prix mission by type and amount, with a reward and separate complete and
 * gived flags.
 */
namespace Zenletia.Model
{
    public class UserGrandPrixMission
    {
        public enum GrandPrixMissionType
        {
            STAGE_CLEAR,
            CLEAR_IN_TIME,
            CLEAR_IN_RANKING
        }
        public GrandPrixMissionType missionType;
        public int missionAmount;
        public Goods rewardGoods;
        public bool complete;
        public bool gived;
    }
}
