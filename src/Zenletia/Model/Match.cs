/*
 * Holds the settings needed to start a match with friends and turns block-generation entries into
 * lists of blocks. Match carries the key, socket uri, type, difficulty, limits and a list of
 * InfiniteMatch entries; each entry maps category names to counts, and GetBlocksToCreate expands
 * that map into Blocks values, returning null when the map is empty or any name fails to parse.
 */
using System.Collections.Generic;

using Zenletia.Game;
using static Zenletia.Game.GameLogic;
using static Zenletia.Battle.BattleUIManager;

namespace Zenletia.Model
{
    /// <summary>
    /// 대결친과 플레이할 게임 시작에 필요한 정보를 담고 있는 클래스
    /// </summary>
    public class Match
    {
        /// <summary>
        /// match key
        /// </summary>
        public string matchKey;

        /// <summary>
        /// match web socket server uri
        /// </summary>
        public string uri;

        // 대결 유형
        public MatchType matchType;

        /// <summary>
        /// 대결 난이도
        /// </summary>
        public MatchDifficulty difficulty;

        /// <summary>
        /// 대결 방장
        /// </summary>
        public string inviterMid;

        /// <summary>
        /// 참가 인원
        /// </summary>
        public int numUser;

        /// <summary>
        /// 제한 시간(초)
        /// </summary>
        public int timeLimit;

        public int removableBlocks;

        public MatchMode matchMode;

        public int maxBlocks;

        /// <summary>
        /// Each entry expands into blocks through InfiniteMatch.GetBlocksToCreate.
        /// </summary>
        public List<InfiniteMatch> blockGenerations;

        public bool existMapBorderOfInfiniteMode;
    }

    public class InfiniteMatch
    {
        public int second;

        public int usableBlockDesignCnt;

        /// <summary>
        /// Keys are BlockCategory names, matched ignoring case; values are how many blocks of that
        /// category to add.
        /// </summary>
        public Dictionary<string, int> blockCategory;
        
        public List<Blocks> GetBlocksToCreate()
        {
            // A null or empty map returns null, not an empty list, so callers have to check for
            // null.
            if (blockCategory != null && blockCategory.Count > 0)
            {
                List<Blocks> result = new List<Blocks>();

                foreach (KeyValuePair<string,int> pair in blockCategory)
                {
                    Blocks blockToCreate = Blocks.NORMAL;
                    BlockCategory category = BlockCategory.GENERAL;

                    try
                    {
                        // ignoreCase is true, so "flicker" and "FLICKER" both parse; Enum.Parse
                        // also accepts numeric strings.
                        category = (BlockCategory)System.Enum.Parse(typeof(BlockCategory), pair.Key, true);
                    }
                    catch (System.Exception e)
                    {
                        Support.TLog.LogErrorFormat("fail to convert BlockCategory {0}.. \n{1}", pair.Key, e.ToString());
                        // One bad key discards everything built so far: the whole call returns
                        // null after logging.
                        return null;
                    }
                    
                    // Categories without a case here keep the NORMAL default set above.
                    switch (category)
                    {
                        case BlockCategory.GENERAL:
                            blockToCreate = Blocks.NORMAL;
                            break;
                        case BlockCategory.QUESTION_MARK:
                            blockToCreate = Blocks.QUESTION;
                            break;
                        case BlockCategory.FLICKER:
                            blockToCreate = Blocks.BLINK;
                            break;
                        case BlockCategory.FATE:
                            blockToCreate = Blocks.DESTINY;
                            break;
                        case BlockCategory.DISTURBANCE:
                            blockToCreate = Blocks.ICE;
                            break;
                    }

                    // Example: {"GENERAL":2, "FLICKER":1} gives NORMAL, NORMAL, BLINK in the
                    // dictionary's enumeration order; a zero or negative count adds nothing.
                    for (int i = 0; i < pair.Value; i++)
                    {
                        result.Add(blockToCreate);
                    }
                }

                return result;
            }

            return null;
        }
    }
}
