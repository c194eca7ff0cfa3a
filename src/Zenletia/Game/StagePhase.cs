namespace Zenletia.Game
{
    /// <summary>
    /// One phase of a stage: its map (rows of GameLogic.StageBlockType cells) and the special
    /// blocks dealt on it.
    /// </summary>
    public class StagePhase
    {
        public int[][] map;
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
        public int firecrackerCount;
        public int spinFirecrackerCount;
        public int blinkingBlockCount;
        public int exclamationMarkCount;
        public int spinExclamationMarkCount;
        public int questionBlockCount;
        public int spinBlock;
    }
}
