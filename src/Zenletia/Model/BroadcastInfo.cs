using System.Collections.Generic;

#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class BroadcastInfo
    {
        public Zenletia.Game.BattleFriend.DebuffType debuffType { get; set; }
        public MatchPlayer toPlayer { get; set; }
        public int targetStage;
        public double debuffTime { get; set; }
    }

    public class MatchReadyInfo
    {
        public string mid;
        public List<MatchDebuff> debuffMerGung;

        public void AddVictim(string targetMid, int targetStage, Zenletia.Game.BattleFriend.DebuffType type)
        {
            if (debuffMerGung == null)
            {
                debuffMerGung = new List<MatchDebuff>();
            }

            debuffMerGung.Add(new MatchDebuff
            {
                toPlayer = targetMid,
                targetStage = targetStage,
                debuffType = type
            });

        }
    }

    public class MatchDebuff
    {

        public string toPlayer;
        public int targetStage;
        public Zenletia.Game.BattleFriend.DebuffType debuffType;
    }
}
