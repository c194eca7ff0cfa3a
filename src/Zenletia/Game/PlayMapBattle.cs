using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>
    /// One phase of a battle stage as the match server sends it; MapData joins the list into a
    /// PlayMap.
    /// </summary>
    public class PlayMapBattle
    {
        public int time;
        public int grandPrixTime;
        public int difficulty;
        public int[] blocks;
        public bool beginner;
        public int blackBombTime;
        public int redBombTime;
        public int purpleBombTime;
        public bool lastStageInWorld;
        public bool bossStage;
        public BossStageInfo bossStageInfo;
        public int pairs;
        public int matchRemovableBlocks;
        public int molePopup;
        public bool npc;
        public bool npcTutu;
        public int jellyBlocks;
        public string jellyBlockType;
        public float shuffleBlockAProb;
        public float shuffleBlockBProb;
        public int goldbarBlocks;
        public int[][] map;
    }
}
