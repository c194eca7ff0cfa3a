using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Extensions;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// The rules of the board. Each cell of MapData's map holds a shape; two blocks of the same
    /// shape are removed together when a line of at most three straight segments (two folds)
    /// joins them through empty cells. The map's border ring is empty, so a line may go round
    /// the outside unless the stage walls it off (borderObstacle).
    /// Shapes: 0 blank, 1..999 normal, 1000+n question, 2000+n blink (n its normal shape), the
    /// 3xxx range the single special blocks, 4900+n bomb, 5000+n key, 5100+n lock, 5300+n
    /// number, 5400+n destiny (5450+ plus block), 5500+n jelly.
    /// </summary>
    public class GameLogic : MonoBehaviour
    {
        /// <summary>What the logic is asked to create; turned into a shape by ShapeOf.</summary>
        public enum Blocks
        {
            NONE, NORMAL, QUESTION, BLINK, ICE, DESTINY, PLUS_BLOCK, HINT, HINT_DESTINY, TIME, TIME_DESTINY,
            SCORE, SCORE_TREASURE, TIME_TREASURE, PVP_EXP, PVP_HINT, PVP_BOMB, PVP_NPC
        }

        public enum ShuffleType { FREE, PAID, BLOCK_A, BLOCK_B }

        /// <summary>
        /// Cell values of a stage map. Values of 1000 and above are a fixed special shape placed
        /// as it is (e.g. 5001 a key, 5101 its lock, 6201 a mission block); SHEAR_BROKEN is the
        /// obstacle wall on the border.
        /// </summary>
        public enum StageBlockType { BLANK = 0, NORMAL = 1, OBSTACLE = 2, ICE = 3, SCISSOR_PAIR = 4, GEAR = 5, MOLE = 6, SHEAR_BROKEN = 9002 }

        public class Position
        {
            public int x;
            public int y;
            public int z;

            public void SetPosition(int x, int y, int z)
            {
                this.x = x;
                this.y = y;
                this.z = z;
            }
        }

        /// <summary>One block to create, and who made it (pet, another player, the board itself).</summary>
        public class BlockCreationInfo
        {
            public enum CreationType { Normal, InfiniteBlocks, PetSkill, OtherUser }

            public Blocks blockType;
            public CreationType creationType;
            public int PetCode;
            public string userMid;

            public BlockCreationInfo(Blocks blockType, CreationType creationType)
            {
                this.blockType = blockType;
                this.creationType = creationType;
            }

            public static BlockCreationInfo CreateWithPet(Blocks blockType, int petCode)
            {
                return new BlockCreationInfo(blockType, CreationType.PetSkill) { PetCode = petCode };
            }

            public static BlockCreationInfo CreateWithOtherUser(Blocks blockType, string userMid)
            {
                return new BlockCreationInfo(blockType, CreationType.OtherUser) { userMid = userMid };
            }

            public override bool Equals(object obj)
            {
                var o = obj as BlockCreationInfo;
                return o != null && o.blockType == blockType && o.creationType == creationType && o.PetCode == PetCode && o.userMid == userMid;
            }

            public override int GetHashCode()
            {
                return ((int)blockType * 31 + (int)creationType) * 31 + PetCode;
            }
        }

        // shapes
        const int BLANK = 0, NORMAL_MAX = 999, QUESTION = 1000, BLINK = 2000;
        const int OBSTACLE = 3001, ICE = 3003;
        const int COIN = 3101, SCORE = 3102, TIME = 3103, HINT = 3104, SHUFFLE = 3105, HAMMER = 3106, EXP = 3107, HEART = 3108, SPADE = 3109;
        const int COIN_PET = 3201, SCORE_PET = 3202, TIME_PET = 3203, HINT_PET = 3204;
        const int PVP_EXP = 3301, PVP_BOMB = 3302, PVP_HINT = 3303, PVP_NPC = 3304;
        const int TREASURE = 3401, COIN_TREASURE = 3402, SCORE_TREASURE = 3403, TIME_TREASURE = 3404, EXP_TREASURE = 3405, HEART_TREASURE = 3406, SPADE_TREASURE = 3407;
        const int TIME_DESTINY = 3501, HINT_DESTINY = 3502;
        const int OBSTACLE_BORDER_SHAPE = (int)StageBlockType.SHEAR_BROKEN;
        const int COLLABO_HINT = 3601, MEDAL = 3602, FIRECRACKER = 3603, GOLDBAR = 3604, ALPHABET = 3605, EXCLAMATION_MARK = 3607,
            SPIRIT_FEED = 3608, BOSS = 3609, MOLE = 3610, NPC = 3611, RUNAWAY_NPC = 3612, GEAR = 3613, STOP = 3614, SPIN = 3615;
        const int MISSION = 6201, MISSION_KINDS = 6;
        const int TIME_SPIN = 3701, HINT_SPIN = 3702, HEART_SPIN = 3703, SPADE_SPIN = 3704, SHUFFLE_SPIN = 3705, HAMMER_SPIN = 3706,
            FIRECRACKER_SPIN = 3707, EXCLAMATION_MARK_SPIN = 3708, COIN_SPIN = 3709, SCORE_SPIN = 3710, EXP_SPIN = 3711;
        const int BOMB = 4900, KEY = 5000, LOCK = 5100, NUMBER = 5300, DESTINY = 5400, PLUS_BLOCK = 5450, JELLY = 5500;

        [HideInInspector] public int removableBlock;
        [HideInInspector] public int remainBlock;
        [HideInInspector] public int blankBlockCount;
        [HideInInspector] public bool borderObstacle;
        /// <summary>The folds of the line found by the last successful IsMatch; null for a straight line.</summary>
        [HideInInspector] public List<int[]> foldingPoint;

        int[,,] board;
        int numCol, numRow, numDepth;
        List<int> normalShapes = new List<int>();
        List<int> candidateShapes = new List<int>();
        Dictionary<int, int> jellyUnder = new Dictionary<int, int>();
        List<int[]> npcBlock = new List<int[]>();
        List<int[]> prevNpcBlock;
        List<int[]> nextNpcBlock;
        int npcShape;

        GridItem Grid { get { return GetComponent<GridItem>(); } }
        GameManager Manager { get { return GetComponent<GameManager>(); } }

        #region deal
        /// <summary>
        /// Deals the current phase of MapData: copies the fixed cells, puts the special blocks the
        /// phase, the stage and the pet ask for, and fills the rest with pairs of normal shapes
        /// from the stage's block groups. A deal is retried a few times until it offers at least
        /// the stage's difficulty in removable pairs.
        /// </summary>
        public IEnumerator Init(Pet petInfo)
        {
            int required = MapData.instance.GetDifficulty();
            int[,,] best = null;
            int bestRemovable = -1;
            Dictionary<int, int> bestJelly = null;

            for (int tries = 0; tries < 10; tries++)
            {
                Deal(petInfo);
                UpdateRemovableBlock();
                if (removableBlock > bestRemovable)
                {
                    best = (int[,,])board.Clone();
                    bestJelly = new Dictionary<int, int>(jellyUnder);
                    bestRemovable = removableBlock;
                }
                if (removableBlock >= required)
                    break;
            }

            board = best;
            jellyUnder = bestJelly;
            UpdateRemainBlock();
            UpdateRemovableBlock();
            yield return null;
        }

        void Deal(Pet petInfo)
        {
            MapData map = MapData.instance;
            int[,,] cells = map.GetMap();
            numDepth = cells.GetLength(0);
            numRow = cells.GetLength(1);
            numCol = cells.GetLength(2);
            board = new int[numDepth, numRow, numCol];
            jellyUnder.Clear();
            npcBlock.Clear();
            prevNpcBlock = null;
            nextNpcBlock = null;
            borderObstacle = map.GetObstacle();
            candidateShapes = ChooseNormalShapes(map.GetUseBlockGroup());
            normalShapes = new List<int>();

            var slots = new List<int[]>();
            var scissorSlots = new List<int[]>();
            var hiddenSlots = new List<int[]>();
            for (int z = 0; z < numDepth; z++)
                for (int y = 0; y < numRow; y++)
                    for (int x = 0; x < numCol; x++)
                    {
                        int cell = cells[z, y, x];
                        int shape = BLANK;
                        switch (cell)
                        {
                            case (int)StageBlockType.BLANK: break;
                            case (int)StageBlockType.NORMAL: slots.Add(new[] { x, y, z }); break;
                            case QUESTION:
                            case BLINK: hiddenSlots.Add(new[] { x, y, z, cell }); break;
                            case (int)StageBlockType.SCISSOR_PAIR: scissorSlots.Add(new[] { x, y, z }); break;
                            case (int)StageBlockType.OBSTACLE: shape = OBSTACLE; break;
                            case (int)StageBlockType.ICE: shape = ICE; break;
                            case (int)StageBlockType.GEAR: shape = GEAR; break;
                            case (int)StageBlockType.MOLE: shape = MOLE; break;
                            case (int)StageBlockType.SHEAR_BROKEN: shape = OBSTACLE_BORDER_SHAPE; break;
                            default: shape = cell >= QUESTION ? cell : BLANK; break;
                        }
                        board[z, y, x] = shape;
                    }

            // Scissor cells pair up among themselves (MapData keeps their number even).
            scissorSlots = scissorSlots.Shuffle();
            for (int i = 0; i + 1 < scissorSlots.Count; i += 2)
            {
                int shape = RandomNormalShape();
                Set(scissorSlots[i], shape);
                Set(scissorSlots[i + 1], shape);
            }

            // Special pairs, each taking two free plain slots; question and blink cells come last.
            slots = slots.Shuffle();
            hiddenSlots = hiddenSlots.Shuffle();
            slots.AddRange(hiddenSlots);
            var specials = new List<int>();
            int[] bombs = map.GetBomb();
            for (int i = 0; i < bombs.Length; i++)
                if (bombs[i] > 0) specials.Add(BOMB + 1 + i);
            if (map.HasFirecracker()) specials.Add(FIRECRACKER);
            if (map.GetSpinFirecrackerCount() > 0) specials.Add(FIRECRACKER_SPIN);
            if (map.HasExclamationMark()) specials.Add(EXCLAMATION_MARK);
            if (map.GetSpinExclamationMarkCount() > 0) specials.Add(EXCLAMATION_MARK_SPIN);
            if (map.GetSpinBlock() > 0) { specials.Add(SPIN); specials.Add(STOP); }
            if (map.GetStageDetailType() == StageDetailType.MISSION_BLOCK)
                for (int k = 0; k < 3; k++) specials.Add(MISSION + k);
            if (map.isBossStage) specials.Add(BOSS);
            if (SharedData.instance.ingameTreasureBoxType != TreasureBoxType.NONE) specials.Add(TREASURE);
            if (SharedData.instance.medalPointEvent != null) specials.Add(MEDAL);
            if (SharedData.instance.userBlockCollection != null && SharedData.instance.userBlockCollection.gainBlock != null && map.IsFirstPhase()) specials.Add(ALPHABET);
            StagePhase phase = map.GetPlayMap().phases[map.currentPhase];
            for (int i = 0; i < phase.goldbarBlocks / 2; i++) specials.Add(GOLDBAR);
            if (petInfo != null && petInfo.petSkills != null)
                foreach (PetSkill skill in petInfo.petSkills)
                {
                    int shape = PetSkillShape(skill.skillType);
                    if (shape != BLANK) specials.Add(shape);
                }

            int next = 0;
            foreach (int shape in specials)
            {
                if (next + 1 >= slots.Count) break;
                Set(slots[next++], shape);
                Set(slots[next++], shape);
            }

            // The rest get normal pairs, each shape used for `pairs` pairs; an odd slot left over
            // stays blank.
            int pairsPerShape = map.GetPairs() > 0 ? map.GetPairs() : 2;
            int shapeCount = Mathf.Clamp(((slots.Count - next) / 2 + pairsPerShape - 1) / pairsPerShape, 1, candidateShapes.Count);
            normalShapes = candidateShapes.GetRange(0, shapeCount);
            for (int n = 0; next + 1 < slots.Count; next += 2, n++)
            {
                int shape = normalShapes[n / pairsPerShape % shapeCount];
                Set(slots[next], shape);
                Set(slots[next + 1], shape);
            }

            // Question and blink cells hide the colour of the normal block dealt on them.
            foreach (int[] p in hiddenSlots)
                if (IsNormalBlock(Get(p))) Set(p, p[3] + Get(p));

            var normals = FindAll(IsNormalBlock);
            normals = normals.Shuffle();
            int index = 0;
            // Jelly covers normal pairs; removing a jelly pair uncovers what lies beneath.
            int jellyType = 1;
            int.TryParse(map.GetJellyBlockType(), out jellyType);
            int jellies = map.GetJellyBlocks() / 2 * 2;
            for (int i = 0; i < jellies && index < normals.Count; i++, index++)
            {
                jellyUnder[Key(normals[index])] = Get(normals[index]);
                Set(normals[index], JELLY + Math.Max(jellyType, 1));
            }
        }

        /// <summary>The shapes of the stage's block groups, in random order.</summary>
        List<int> ChooseNormalShapes(int[] useGroups)
        {
            var shapes = new List<int>();
            List<BlockGroup> groups = new BlockGroupData().GetBlockGroupData();
            foreach (BlockGroup group in groups)
                if (useGroups == null || useGroups.Length == 0 || Array.IndexOf(useGroups, group.seq) >= 0)
                    for (int i = 0; i < group.count; i++) shapes.Add(group.startNum + i);
            return shapes.Shuffle();
        }

        int RandomNormalShape()
        {
            List<int> shapes = normalShapes.Count > 0 ? normalShapes : candidateShapes;
            return shapes[UnityEngine.Random.Range(0, shapes.Count)];
        }

        static int PetSkillShape(PET_SKILL_TYPE type)
        {
            switch (type)
            {
                case PET_SKILL_TYPE.COIN: return COIN_PET;
                case PET_SKILL_TYPE.SCORE: return SCORE_PET;
                case PET_SKILL_TYPE.TIME: return TIME_PET;
                case PET_SKILL_TYPE.CREATE_HINT: return HINT_PET;
                case PET_SKILL_TYPE.CREATE_SHUFFLE: return SHUFFLE;
                case PET_SKILL_TYPE.CREATE_HAMMER: return HAMMER;
                case PET_SKILL_TYPE.COLLABO_HINT: return COLLABO_HINT;
                case PET_SKILL_TYPE.PVP_EXP: return PVP_EXP;
            }
            return BLANK;
        }

        /// <summary>Forgets the board before the next phase is dealt.</summary>
        public void Reset()
        {
            board = null;
            removableBlock = 0;
            remainBlock = 0;
            blankBlockCount = 0;
            foldingPoint = null;
            jellyUnder.Clear();
            npcBlock.Clear();
            prevNpcBlock = null;
            nextNpcBlock = null;
        }
        #endregion

        #region board access
        public int GetBlockShape(int x, int y, int z)
        {
            return board[z, y, x];
        }

        int Get(int[] p) { return board[p[2], p[1], p[0]]; }
        void Set(int[] p, int shape) { board[p[2], p[1], p[0]] = shape; }
        int Key(int[] p) { return (p[2] * numRow + p[1]) * numCol + p[0]; }

        List<int[]> FindAll(Func<int, bool> predicate)
        {
            var result = new List<int[]>();
            for (int z = 0; z < numDepth; z++)
                for (int y = 0; y < numRow; y++)
                    for (int x = 0; x < numCol; x++)
                        if (predicate(board[z, y, x])) result.Add(new[] { x, y, z });
            return result;
        }

        bool IsInner(int x, int y)
        {
            return x > 0 && y > 0 && x < numCol - 1 && y < numRow - 1;
        }

        /// <summary>Blocks that are never removed by a match: they only stand in the way.</summary>
        bool IsFixed(int shape)
        {
            return IsObstacleBlock(shape) || IsObstacleBorder(shape) || IsIceBlock(shape) || IsGearBlock(shape);
        }

        /// <summary>A block the player may pick to pair now.</summary>
        bool IsSelectable(int shape)
        {
            return !IsBlank(shape) && !IsFixed(shape) && !IsLockBlock(shape) && !(IsNumberBlock(shape) && !IsEnableNumberBlock(shape));
        }

        /// <summary>Question and blink blocks pair by the normal shape they hide.</summary>
        int MatchKey(int shape)
        {
            return SpecialToNormal(shape);
        }

        public int SpecialToNormal(int shape)
        {
            if (IsQuestionBlock(shape)) return shape - QUESTION;
            if (IsBlinkBlock(shape)) return shape - BLINK;
            return shape;
        }

        public bool IsSameShapeBlock(Block block1, Block block2)
        {
            return MatchKey(block1.shape) == MatchKey(block2.shape);
        }

        /// <summary>True when the cell has no block object or its block is being removed.</summary>
        public bool IsDeadBlock(int x, int y, int z)
        {
            Block block = Grid != null ? Grid.GetBlockByPosition(x, y, z) : null;
            return block == null || block.IsDead;
        }
        #endregion

        #region matching
        bool IsPassable(int x, int y, int z)
        {
            return x >= 0 && y >= 0 && x < numCol && y < numRow && board[z, y, x] == BLANK;
        }

        /// <summary>Every cell strictly between a and b (same row or column) is empty.</summary>
        bool IsClearLine(int x1, int y1, int x2, int y2, int z)
        {
            if (x1 == x2)
            {
                for (int y = Math.Min(y1, y2) + 1; y < Math.Max(y1, y2); y++)
                    if (!IsPassable(x1, y, z)) return false;
                return true;
            }
            if (y1 == y2)
            {
                for (int x = Math.Min(x1, x2) + 1; x < Math.Max(x1, x2); x++)
                    if (!IsPassable(x, y1, z)) return false;
                return true;
            }
            return false;
        }

        bool IsOneFold(int x1, int y1, int x2, int y2, int z, out int[] fold)
        {
            fold = null;
            if (IsPassable(x1, y2, z) && IsClearLine(x1, y1, x1, y2, z) && IsClearLine(x1, y2, x2, y2, z))
                fold = new[] { x1, y2, z };
            else if (IsPassable(x2, y1, z) && IsClearLine(x1, y1, x2, y1, z) && IsClearLine(x2, y1, x2, y2, z))
                fold = new[] { x2, y1, z };
            return fold != null;
        }

        /// <summary>
        /// Finds a line of at most three segments from (x1,y1) to (x2,y2) through empty cells and
        /// returns its folds (empty for a straight line), or null when there is none.
        /// </summary>
        List<int[]> FindLine(int x1, int y1, int x2, int y2, int z)
        {
            if ((x1 == x2 || y1 == y2) && IsClearLine(x1, y1, x2, y2, z))
                return new List<int[]>();

            int[] fold;
            if (IsOneFold(x1, y1, x2, y2, z, out fold))
                return new List<int[]> { fold };

            int[][] dirs = { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } };
            foreach (int[] d in dirs)
            {
                for (int x = x1 + d[0], y = y1 + d[1]; IsPassable(x, y, z); x += d[0], y += d[1])
                {
                    if (IsOneFold(x, y, x2, y2, z, out fold))
                        return new List<int[]> { new[] { x, y, z }, fold };
                }
            }
            return null;
        }

        /// <summary>The folds of the line that joins a pair (see FindLine), or null when a and b are no pair.</summary>
        List<int[]> PairLine(int[] a, int[] b)
        {
            int sa = Get(a), sb = Get(b);
            if ((a[0] == b[0] && a[1] == b[1] && a[2] == b[2]) || !IsSelectable(sa) || !IsSelectable(sb)
                || MatchKey(sa) != MatchKey(sb) || a[2] != b[2])
                return null;
            return FindLine(a[0], a[1], b[0], b[1], a[2]);
        }

        public bool IsMatch(int x1, int y1, int z1, int x2, int y2, int z2)
        {
            List<int[]> folds = PairLine(new[] { x1, y1, z1 }, new[] { x2, y2, z2 });
            if (folds == null)
                return false;
            foldingPoint = folds.Count > 0 ? folds : null;
            return true;
        }

        /// <summary>Every removable pair on the board, or just the first one found.</summary>
        List<int[][]> FindPairs(bool firstOnly, Func<int, bool> filter = null)
        {
            var pairs = new List<int[][]>();
            foreach (List<int[]> group in GroupByMatchKey(p => filter == null || filter(Get(p))).Values)
                for (int i = 0; i < group.Count; i++)
                    for (int j = i + 1; j < group.Count; j++)
                        if (PairLine(group[i], group[j]) != null)
                        {
                            pairs.Add(new[] { group[i], group[j] });
                            if (firstOnly) return pairs;
                        }
            return pairs;
        }

        /// <summary>The selectable blocks that keep accepts, grouped by the shape they pair by.</summary>
        Dictionary<int, List<int[]>> GroupByMatchKey(Func<int[], bool> keep)
        {
            var byKey = new Dictionary<int, List<int[]>>();
            foreach (int[] p in FindAll(IsSelectable))
            {
                if (!keep(p)) continue;
                int key = MatchKey(Get(p));
                if (!byKey.ContainsKey(key)) byKey[key] = new List<int[]>();
                byKey[key].Add(p);
            }
            return byKey;
        }

        public void UpdateRemovableBlock()
        {
            removableBlock = board == null ? 0 : FindPairs(false).Count;
        }

        public void UpdateRemainBlock()
        {
            remainBlock = 0;
            blankBlockCount = 0;
            if (board == null) return;
            for (int z = 0; z < numDepth; z++)
                for (int y = 0; y < numRow; y++)
                    for (int x = 0; x < numCol; x++)
                    {
                        int shape = board[z, y, x];
                        if (IsBlank(shape))
                        {
                            if (IsInner(x, y)) blankBlockCount++;
                        }
                        else if (!IsFixed(shape))
                        {
                            remainBlock++;
                        }
                    }
        }

        static int[,] ToHint(int[][] pair)
        {
            return new int[2, 3] { { pair[0][0], pair[0][1], pair[0][2] }, { pair[1][0], pair[1][1], pair[1][2] } };
        }

        /// <summary>A removable pair as two rows of x, y, z, or null when none is left.</summary>
        public int[,] GetHint()
        {
            List<int[][]> pairs = FindPairs(true);
            return pairs.Count > 0 ? ToHint(pairs[0]) : null;
        }

        /// <summary>The pair the destroying pet takes: a removable pair of coloured blocks only.</summary>
        public int[,] GetHintByDestoryPet()
        {
            List<int[][]> pairs = FindPairs(true, s => IsNormalBlock(s) || IsQuestionBlock(s) || IsBlinkBlock(s));
            return pairs.Count > 0 ? ToHint(pairs[0]) : null;
        }

        public int CountBlocksByHint()
        {
            return FindPairs(false).Count;
        }
        #endregion

        #region removing
        /// <summary>
        /// Takes a pair off the board. A jelly uncovers the block beneath it, a run-away NPC stays
        /// until it is totally destroyed, and the NPCs step to new cells when moveTutu is set.
        /// A postponed removal (more missiles on the way) leaves the removable count for the last one.
        /// </summary>
        public void RemoveBlocks(int x1, int y1, int z1, int x2, int y2, int z2, bool totallyDestroyed, bool postpone, bool moveTutu, bool existGear)
        {
            int shape = board[z1, y1, x1];
            bool npc = IsNpcBlock(shape) || IsRunAwayNpcBlock(shape);
            if (!IsRunAwayNpcBlock(shape) || totallyDestroyed)
            {
                Clear(x1, y1, z1);
                Clear(x2, y2, z2);
            }
            if (npc && (!IsRunAwayNpcBlock(shape) || totallyDestroyed))
                npcBlock.Clear();
            else if (moveTutu)
                MoveNpc();

            UpdateRemainBlock();
            if (!postpone)
                UpdateRemovableBlock();
        }

        public void RemoveBlock(int x, int y, int z)
        {
            Clear(x, y, z);
            UpdateRemainBlock();
            UpdateRemovableBlock();
        }

        void Clear(int x, int y, int z)
        {
            int key = Key(new[] { x, y, z });
            int under;
            if (IsJellyBlock(board[z, y, x]) && jellyUnder.TryGetValue(key, out under))
            {
                jellyUnder.Remove(key);
                board[z, y, x] = under;
                if (Grid != null) Grid.RepositionBlock(x, y, z);
            }
            else
            {
                board[z, y, x] = BLANK;
            }
        }

        /// <summary>The hammer's partner for a block: another block of its shape anywhere, or null.</summary>
        public int[] GetHammer(Block block, int x, int y, int z)
        {
            int key = MatchKey(board[z, y, x]);
            int[] found = null;
            foreach (int[] p in FindAll(IsSelectable))
            {
                if ((p[0] == x && p[1] == y && p[2] == z) || MatchKey(Get(p)) != key) continue;
                if (!IsDeadBlock(p[0], p[1], p[2])) return p;
                if (found == null) found = p;
            }
            return found;
        }

        /// <summary>Blocks that have a partner somewhere on the board, so the hammer can break them.</summary>
        public int CountBlocksByHammer()
        {
            if (board == null) return 0;
            int total = 0;
            foreach (List<int[]> group in GroupByMatchKey(p => true).Values)
                if (group.Count >= 2) total += group.Count;
            return total;
        }

        /// <summary>Two live blocks of one shape, chosen at random, for a missile; null when none.</summary>
        public List<Block> GetRandomBlockPairToDestroy()
        {
            var candidates = new List<int[][]>();
            foreach (List<int[]> group in GroupByMatchKey(p => !IsDeadBlock(p[0], p[1], p[2])).Values)
                for (int i = 0; i + 1 < group.Count; i += 2)
                    candidates.Add(new[] { group[i], group[i + 1] });
            if (candidates.Count == 0) return null;

            int[][] pair = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            return new List<Block> { Grid.GetBlockByPosition(pair[0][0], pair[0][1], pair[0][2]), Grid.GetBlockByPosition(pair[1][0], pair[1][1], pair[1][2]) };
        }

        public List<Block> GetBlockToRemoveByMissile()
        {
            return GetRandomBlockPairToDestroy();
        }

        /// <summary>A block the master NPC removes with its partner, or null.</summary>
        public GameObject GetBlockToRemoveByMaster()
        {
            List<Block> pair = GetRandomBlockPairToDestroy();
            return pair != null ? pair[0].gameObject : null;
        }
        #endregion

        #region shuffle
        /// <summary>Coloured blocks move in a shuffle; special blocks keep their cells.</summary>
        public bool IsAvailableBlockByShuffle(int shape)
        {
            return IsNormalBlock(shape) || IsQuestionBlock(shape) || IsBlinkBlock(shape);
        }

        public int CountBlocksByShuffle()
        {
            if (board == null) return 0;
            int count = FindAll(IsAvailableBlockByShuffle).Count;
            return count >= 2 ? count : 0;
        }

        /// <summary>
        /// Redeals the shapes of the movable blocks over their cells until a pair is removable.
        /// BLOCK_B moves only plain normal blocks; the other types move question and blink blocks too.
        /// When chance finds no pair, one shape is put on two cells that a line joins.
        /// </summary>
        public IEnumerator Shuffle(ShuffleType shuffleType)
        {
            Func<int, bool> movable = shuffleType == ShuffleType.BLOCK_B ? (Func<int, bool>)IsNormalBlock : IsAvailableBlockByShuffle;
            List<int[]> cells = FindAll(s => movable(s));
            cells.RemoveAll(p => Grid != null && IsDeadBlock(p[0], p[1], p[2]));
            var shapes = new List<int>();
            foreach (int[] p in cells) shapes.Add(Get(p));

            for (int tries = 0; tries < 20; tries++)
            {
                shapes = shapes.Shuffle();
                for (int i = 0; i < cells.Count; i++) Set(cells[i], shapes[i]);
                if (FindPairs(true).Count > 0) break;
                if (tries == 19) ForcePair(cells);
            }
            // A paid shuffle also sends the NPCs to new cells.
            if (shuffleType == ShuffleType.PAID)
                MoveNpc();

            UpdateRemainBlock();
            UpdateRemovableBlock();
            yield return null;
        }

        /// <summary>Swaps shapes so that two joinable movable cells carry the same shape.</summary>
        void ForcePair(List<int[]> cells)
        {
            for (int i = 0; i < cells.Count; i++)
                for (int j = i + 1; j < cells.Count; j++)
                {
                    if (FindLine(cells[i][0], cells[i][1], cells[j][0], cells[j][1], cells[i][2]) == null) continue;
                    int key = MatchKey(Get(cells[i]));
                    for (int k = 0; k < cells.Count; k++)
                        if (k != i && k != j && MatchKey(Get(cells[k])) == key)
                        {
                            int t = Get(cells[j]); Set(cells[j], Get(cells[k])); Set(cells[k], t);
                            return;
                        }
                }
        }
        #endregion

        #region touch
        /// <summary>
        /// The block under a screen position: the nearest block object by its screen position,
        /// when the touch lies within its cell. Outside hammer mode only blocks that can be
        /// paired answer; dead and hidden blocks never do.
        /// </summary>
        public GameObject GetTouchBlock(Vector3 screenPosition, GameObject selectedTouchBlock, bool isHammerMode, bool isHintMode)
        {
            GridItem grid = Grid;
            Block nearest = null;
            float best = float.MaxValue;
            float pitchX = 0f, pitchY = 0f;
            Block first = null;
            for (int z = 0; z < numDepth; z++)
                for (int y = 0; y < numRow; y++)
                    for (int x = 0; x < numCol; x++)
                    {
                        Block block = grid.GetBlockByPosition(x, y, z);
                        if (block == null || !block.gameObject.activeSelf) continue;
                        if (first == null) first = block;
                        else
                        {
                            if (pitchX == 0f && block.x != first.x) pitchX = Mathf.Abs((block.screenPosition.x - first.screenPosition.x) / (block.x - first.x));
                            if (pitchY == 0f && block.y != first.y) pitchY = Mathf.Abs((block.screenPosition.y - first.screenPosition.y) / (block.y - first.y));
                        }
                        float d = (block.screenPosition - new Vector3(screenPosition.x, screenPosition.y, block.screenPosition.z)).sqrMagnitude;
                        if (d < best) { best = d; nearest = block; }
                    }

            if (nearest == null || nearest.IsDead) return null;
            if (pitchX == 0f) pitchX = pitchY;
            if (pitchY == 0f) pitchY = pitchX;
            if (pitchX > 0f && (Mathf.Abs(screenPosition.x - nearest.screenPosition.x) > pitchX / 2f || Mathf.Abs(screenPosition.y - nearest.screenPosition.y) > pitchY / 2f))
                return null;
            int shape = board[nearest.z, nearest.y, nearest.x];
            if (IsBlank(shape) || IsFixed(shape)) return null;
            if (!isHammerMode && !IsSelectable(shape)) return null;
            return nearest.gameObject;
        }
        #endregion

        #region changing and creating
        public void ChangeBlock(Block block, Blocks type)
        {
            ChangeBlock(block, ShapeOf(type, SpecialToNormal(block.shape)));
        }

        /// <summary>Gives the block a new shape and redraws it.</summary>
        public void ChangeBlock(Block block, int shape)
        {
            board[block.z, block.y, block.x] = shape;
            Grid.RepositionBlock(block.x, block.y, block.z);
        }

        /// <summary>The shape for a block type; colour is the normal shape for the coloured types.</summary>
        int ShapeOf(Blocks type, int colour)
        {
            if (!IsNormalBlock(colour)) colour = RandomNormalShape();
            switch (type)
            {
                case Blocks.NORMAL: return colour;
                case Blocks.QUESTION: return QUESTION + colour;
                case Blocks.BLINK: return BLINK + colour;
                case Blocks.ICE: return ICE;
                case Blocks.DESTINY: return DESTINY + 1 + UnityEngine.Random.Range(0, 8);
                case Blocks.PLUS_BLOCK: return PLUS_BLOCK;
                case Blocks.HINT: return HINT;
                case Blocks.HINT_DESTINY: return HINT_DESTINY;
                case Blocks.TIME: return TIME;
                case Blocks.TIME_DESTINY: return TIME_DESTINY;
                case Blocks.SCORE: return SCORE;
                case Blocks.SCORE_TREASURE: return SCORE_TREASURE;
                case Blocks.TIME_TREASURE: return TIME_TREASURE;
                case Blocks.PVP_EXP: return PVP_EXP;
                case Blocks.PVP_HINT: return PVP_HINT;
                case Blocks.PVP_BOMB: return PVP_BOMB;
                case Blocks.PVP_NPC: return PVP_NPC;
            }
            return colour;
        }

        /// <summary>
        /// Turns pairs of normal blocks on the board into the given type (an attack or a gift) and
        /// plays their creation effect; paramData is the player who sent it.
        /// </summary>
        public void ChangeBlocks(Blocks type, int pairs, object paramData)
        {
            Manager.AddBlockObjectsByPair(type, pairs);
            var byShape = new Dictionary<int, List<int[]>>();
            List<int[]> normals = FindAll(IsNormalBlock);
            normals = normals.Shuffle();
            foreach (int[] p in normals)
            {
                if (IsDeadBlock(p[0], p[1], p[2])) continue;
                if (!byShape.ContainsKey(Get(p))) byShape[Get(p)] = new List<int[]>();
                byShape[Get(p)].Add(p);
            }

            var creationType = paramData != null ? BlockCreationInfo.CreationType.OtherUser : BlockCreationInfo.CreationType.Normal;
            foreach (List<int[]> group in byShape.Values)
                for (int i = 0; i + 1 < group.Count && pairs > 0; i += 2, pairs--)
                {
                    int shape = ShapeOf(type, Get(group[i]));
                    foreach (int[] p in new[] { group[i], group[i + 1] })
                    {
                        Set(p, shape);
                        Block block = Grid.GetBlockByPosition(p[0], p[1], p[2]);
                        block.HideBlock();
                        Grid.RepositionBlock(p[0], p[1], p[2]);
                        Manager.PlayCreatedBlockAnimation(block, creationType, true, paramData);
                    }
                }
            UpdateRemainBlock();
            UpdateRemovableBlock();
        }

        /// <summary>Puts pairs of a type on empty inner cells and returns their block objects.</summary>
        public GameObject[] CreateBlocks(Blocks type, int pairs)
        {
            Manager.AddBlockObjectsByPair(type, pairs);
            var created = new List<GameObject>();
            List<int[]> blanks = PickBlanks(2 * pairs);
            for (int i = 0; i < pairs && 2 * i + 1 < blanks.Count; i++)
            {
                int shape = ShapeOf(type, RandomNormalShape());
                created.Add(CreateAt(blanks[2 * i], shape));
                created.Add(CreateAt(blanks[2 * i + 1], shape));
            }
            UpdateRemainBlock();
            UpdateRemovableBlock();
            return created.ToArray();
        }

        GameObject CreateAt(int[] p, int shape)
        {
            Set(p, shape);
            return Grid.SetBlockWithoutCondition(p[0], p[1]).gameObject;
        }

        /// <summary>
        /// Places blocks made during play (infinite blocks, pet skills, other players) on empty
        /// inner cells, two by two; normal pairs take shapes from the first blockDesignGroupCount
        /// shapes of the stage. Stops when the board is full.
        /// </summary>
        public GameObject[] CreateBlockPairsAfterPlaying(List<BlockCreationInfo> blockCreationInfos, int blockDesignGroupCount)
        {
            var created = new List<GameObject>();
            List<int[]> blanks = PickBlanks(blockCreationInfos.Count);
            int designs = Mathf.Clamp(blockDesignGroupCount, 1, candidateShapes.Count);
            int next = 0;
            for (int i = 0; i + 1 < blockCreationInfos.Count && next + 1 < blanks.Count; i += 2)
            {
                BlockCreationInfo info = blockCreationInfos[i];
                Manager.AddBlockObjectsByPair(info.blockType, 1);
                int shape = ShapeOf(info.blockType, candidateShapes[UnityEngine.Random.Range(0, designs)]);
                for (int k = 0; k < 2; k++)
                {
                    GameObject go = CreateAt(blanks[next++], shape);
                    Manager.PlayCreatedBlockAnimation(go.GetComponent<Block>(), blockCreationInfos[i + k].creationType, k == 0, blockCreationInfos[i + k].userMid);
                    created.Add(go);
                }
            }
            UpdateRemainBlock();
            UpdateRemovableBlock();
            return created.ToArray();
        }

        /// <summary>The ninja debuff: a pair of normal blocks becomes a PvP NPC pair.</summary>
        public void CreateNinjaBlock()
        {
            ChangeBlocks(Blocks.PVP_NPC, 1, null);
        }

        /// <summary>A random cell whose shape satisfies the predicate, or null.</summary>
        public Position GetRandomBlockPosition(Func<int, bool> predicate)
        {
            List<int[]> cells = FindAll(predicate);
            if (cells.Count == 0) return null;
            int[] p = cells[UnityEngine.Random.Range(0, cells.Count)];
            var position = new Position();
            position.SetPosition(p[0], p[1], p[2]);
            return position;
        }

        /// <summary>Moves the shapes along the list as GridItem.SwapBlocks moves the objects.</summary>
        public void SwapBlocks(List<int[]> blocks)
        {
            int last = board[0, blocks[blocks.Count - 1][1], blocks[blocks.Count - 1][0]];
            for (int i = blocks.Count - 1; i > 0; i--)
                board[0, blocks[i][1], blocks[i][0]] = board[0, blocks[i - 1][1], blocks[i - 1][0]];
            board[0, blocks[0][1], blocks[0][0]] = last;
        }

        /// <summary>Rolls a PvP skill against its chance, the pet's skill point in percent.</summary>
        public bool CanApplySkillProbability(Pet pet, PetSkill petSkill)
        {
            double percent = PetInspector.instance.GetPetSkillPoint(pet.num, petSkill.skillType, true);
            return UnityEngine.Random.Range(0f, 100f) < percent;
        }
        #endregion

        #region npc, key, number
        /// <summary>Puts the two NPC blocks (run-away ones on a run-away stage) on empty inner cells.</summary>
        public void SetNpcBlock()
        {
            npcShape = MapData.instance.GetIsNpcRunAway() ? RUNAWAY_NPC : NPC;
            npcBlock = PickBlanks(2);
            foreach (int[] p in npcBlock) Set(p, npcShape);
            prevNpcBlock = null;
            nextNpcBlock = npcBlock;
            UpdateRemainBlock();
            UpdateRemovableBlock();
        }

        /// <summary>Up to count empty inner cells, in random order.</summary>
        List<int[]> PickBlanks(int count)
        {
            List<int[]> blanks = FindAll(IsBlank);
            blanks.RemoveAll(p => !IsInner(p[0], p[1]));
            return blanks.Shuffle().GetRange(0, Math.Min(count, blanks.Count));
        }

        void MoveNpc()
        {
            if (npcBlock.Count == 0) return;
            foreach (int[] p in npcBlock) Set(p, BLANK);
            prevNpcBlock = npcBlock;
            npcBlock = PickBlanks(npcBlock.Count);
            foreach (int[] p in npcBlock) Set(p, npcShape);
            nextNpcBlock = npcBlock;
        }

        public List<int[]> GetNpcBlock() { return npcBlock; }
        public List<int[]> GetPrevNpcBlock() { return prevNpcBlock; }
        public List<int[]> GetNextNpcBlock() { return nextNpcBlock; }

        public int GetLockBlock(int keyShape)
        {
            return keyShape - KEY + LOCK;
        }

        /// <summary>Only the lowest number left on the board may be paired.</summary>
        public bool IsEnableNumberBlock(int shape)
        {
            if (!IsNumberBlock(shape)) return false;
            int lowest = int.MaxValue;
            foreach (int[] p in FindAll(IsNumberBlock)) lowest = Math.Min(lowest, Get(p));
            return shape == lowest;
        }

        /// <summary>The cells of the number now enabled, to be redrawn; null when no number is left.</summary>
        public int[,] GetNextNumberBlock()
        {
            List<int[]> cells = FindAll(IsEnableNumberBlock);
            if (cells.Count == 0) return null;
            var result = new int[cells.Count, 3];
            for (int i = 0; i < cells.Count; i++)
                for (int k = 0; k < 3; k++) result[i, k] = cells[i][k];
            return result;
        }
        #endregion

        #region counts for the block object pools
        int Count(Func<int, bool> predicate) { return board == null ? 0 : FindAll(predicate).Count; }

        public int GetDestroyBlockCount() { return Count(s => !IsBlank(s) && !IsFixed(s)); }
        public int GetBonusBlockCount()
        {
            return Count(s => IsCoinBlock(s) || IsCoinPetBlock(s) || IsScoreBlock(s) || IsScorePetBlock(s) || IsTimeBlock(s) || IsTimePetBlock(s)
                || IsExpBlock(s) || IsPvpExpBlock(s) || IsHeartBlock(s) || IsSpadeBlock(s) || IsHeartTreasureBlock(s) || IsSpadeTreasureBlock(s)
                || IsCoinTreasureBlock(s) || IsScoreTreasureBlock(s) || IsTimeTreasureBlock(s) || IsExpTreasureBlock(s) || IsTimeDestinyBlock(s)
                || IsBossBlock(s) || IsSpinBlock(s));
        }
        public int GetItemBlockCount()
        {
            return Count(s => IsHintBlock(s) || IsHintPetBlock(s) || IsPvpHintBlock(s) || IsShuffleBlock(s) || IsHammerBlock(s)
                || IsHintDestinyBlock(s) || IsCollaboHintBlock(s) || IsSpinBlock(s));
        }
        public int GetBombBlockCount() { return Count(s => IsBombBlock(s) || IsPvpBombBlock(s)); }
        public int GetDestinyBlockCount() { return Count(IsDestinyBlock); }
        public int GetMoleBlockCount() { return Count(IsMoleBlock); }
        #endregion

        #region shape predicates
        public bool IsBlank(int s) { return s == BLANK; }
        public bool IsNormalBlock(int s) { return s > BLANK && s <= NORMAL_MAX; }
        public bool IsQuestionBlock(int s) { return s > QUESTION && s < QUESTION + 1000; }
        public bool IsBlinkBlock(int s) { return s > BLINK && s < BLINK + 1000; }
        public bool IsObstacleBlock(int s) { return s == OBSTACLE; }
        public bool IsObstacleBorder(int s) { return s == OBSTACLE_BORDER_SHAPE; }
        public bool IsIceBlock(int s) { return s == ICE; }
        public bool IsCoinBlock(int s) { return s == COIN; }
        public bool IsScoreBlock(int s) { return s == SCORE; }
        public bool IsTimeBlock(int s) { return s == TIME; }
        public bool IsHintBlock(int s) { return s == HINT; }
        public bool IsShuffleBlock(int s) { return s == SHUFFLE; }
        public bool IsHammerBlock(int s) { return s == HAMMER; }
        public bool IsExpBlock(int s) { return s == EXP; }
        public bool IsHeartBlock(int s) { return s == HEART; }
        public bool IsSpadeBlock(int s) { return s == SPADE; }
        public bool IsCoinPetBlock(int s) { return s == COIN_PET; }
        public bool IsScorePetBlock(int s) { return s == SCORE_PET; }
        public bool IsTimePetBlock(int s) { return s == TIME_PET; }
        public bool IsHintPetBlock(int s) { return s == HINT_PET; }
        public bool IsPvpExpBlock(int s) { return s == PVP_EXP; }
        public bool IsPvpBombBlock(int s) { return s == PVP_BOMB; }
        public bool IsPvpHintBlock(int s) { return s == PVP_HINT; }
        public bool IsPvpNpcBlock(int s) { return s == PVP_NPC; }
        public bool IsTreasureBlock(int s) { return s == TREASURE; }
        public bool IsCoinTreasureBlock(int s) { return s == COIN_TREASURE; }
        public bool IsScoreTreasureBlock(int s) { return s == SCORE_TREASURE; }
        public bool IsTimeTreasureBlock(int s) { return s == TIME_TREASURE; }
        public bool IsExpTreasureBlock(int s) { return s == EXP_TREASURE; }
        public bool IsHeartTreasureBlock(int s) { return s == HEART_TREASURE; }
        public bool IsSpadeTreasureBlock(int s) { return s == SPADE_TREASURE; }
        public bool IsTimeDestinyBlock(int s) { return s == TIME_DESTINY; }
        public bool IsHintDestinyBlock(int s) { return s == HINT_DESTINY; }
        public bool IsCollaboHintBlock(int s) { return s == COLLABO_HINT; }
        public bool IsMedalBlock(int s) { return s == MEDAL; }
        public bool IsFirecrackerBlock(int s) { return s == FIRECRACKER; }
        public bool IsGoldBarBlock(int s) { return s == GOLDBAR; }
        public bool IsAlphabetBlock(int s) { return s == ALPHABET; }
        public bool IsMissionBlock(int s) { return s >= MISSION && s < MISSION + MISSION_KINDS; }
        public bool IsExclamationMarkBlock(int s) { return s == EXCLAMATION_MARK; }
        public bool IsSpiritFeedBlock(int s) { return s == SPIRIT_FEED; }
        public bool IsBossBlock(int s) { return s == BOSS; }
        public bool IsMoleBlock(int s) { return s == MOLE; }
        public bool IsNpcBlock(int s) { return s == NPC; }
        public bool IsRunAwayNpcBlock(int s) { return s == RUNAWAY_NPC; }
        public bool IsGearBlock(int s) { return s == GEAR; }
        public bool IsStopBlock(int s) { return s == STOP; }
        public bool IsSpinBlock(int s) { return s == SPIN; }
        public bool IsTimeSpinBlock(int s) { return s == TIME_SPIN; }
        public bool IsHintSpinBlock(int s) { return s == HINT_SPIN; }
        public bool IsHeartSpinBlock(int s) { return s == HEART_SPIN; }
        public bool IsSpadeSpinBlock(int s) { return s == SPADE_SPIN; }
        public bool IsShuffleSpinBlock(int s) { return s == SHUFFLE_SPIN; }
        public bool IsHammerSpinBlock(int s) { return s == HAMMER_SPIN; }
        public bool IsFirecrackerSpinBlock(int s) { return s == FIRECRACKER_SPIN; }
        public bool IsExclamationMarkSpinBlock(int s) { return s == EXCLAMATION_MARK_SPIN; }
        public bool IsCoinSpinBlock(int s) { return s == COIN_SPIN; }
        public bool IsScoreSpinBlock(int s) { return s == SCORE_SPIN; }
        public bool IsExpSpinBlock(int s) { return s == EXP_SPIN; }
        public bool IsBombBlock(int s) { return s > BOMB && s < KEY; }
        public bool IsKeyBlock(int s) { return s > KEY && s < LOCK; }
        public bool IsLockBlock(int s) { return s > LOCK && s < LOCK + 100; }
        public bool IsNumberBlock(int s) { return s > NUMBER && s < DESTINY; }
        public bool IsDestinyBlock(int s) { return s > DESTINY && s < JELLY; }
        public bool IsBlockPlusBlock(int s) { return s >= PLUS_BLOCK && s < JELLY; }
        public bool IsJellyBlock(int s) { return s > JELLY && s < JELLY + 100; }

        /// <summary>Any block that is neither a coloured block nor an obstacle.</summary>
        public bool IsSpecialBlock(int s)
        {
            return !IsBlank(s) && !IsNormalBlock(s) && !IsFixed(s);
        }
        #endregion
    }
}
