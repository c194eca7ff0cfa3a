using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>
    /// A stage's map as the server sends it: stage-wide settings and one StagePhase per phase.
    /// </summary>
    public class PlayMap
    {
        public int time;
        public int grandPrixTime;
        public int difficulty;
        public int[] blocks;
        public int[] timeGrade;
        public bool beginner;
        public int blackBombTime;
        public int redBombTime;
        public int purpleBombTime;
        public bool lastStageInWorld;
        public bool bossStage;
        public BossStageInfo bossStageInfo;
        public StageDetailType stageDetailType;
        public List<StagePhase> phases;
    }
}
