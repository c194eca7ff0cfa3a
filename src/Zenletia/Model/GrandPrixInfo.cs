/*
 * Holds grand prix schedule values, remaining seconds, reward start, map, country, join type and
 * status.
 */
namespace Zenletia.Model
{
    public class GrandPrixInfo
    {
        public long begin;
        public long end;
        public int remainSeconds;
        public long rewardBegin;
        public string mapId;
        public string country;
        public GrandPrixJoinType grandPrixJoinType;
        public string status;
    }
}
