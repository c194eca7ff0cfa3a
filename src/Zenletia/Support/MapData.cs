/*
 * Holds the PlayMap of the current stage and a current phase index, and answers per-phase
 * questions from that data. SetMapData and LoadMapDataForBattle reset the phase to 0. LoadMapData
 * then sizes the grid from that phase's map and clears an unpaired scissor block. SetNextPhase
 * advances the index, and SetNextMap must follow it to recompute size and scale for the new phase.
 * Scale and offsets fit larger grids into the reference 11×12 area. The count setters take lists
 * indexed by phase.
 */
using Zenletia.Game;
using static Zenletia.Game.GameLogic;
using Zenletia.Model;
using System.Collections.Generic;
using UnityEngine;
namespace Zenletia.Support
{
	public class MapData : MonoBehaviour 
{
		private PlayMap mapData;
		private int[,,] matrix;

		/// <summary>
		/// Set by the first Awake through FindObjectOfType. A later MapData's Awake sees it set, so
		/// it changes nothing and is not made persistent.
		/// </summary>
		private static MapData _instance = null;
		/// <summary>
		/// The reference layout of 11 columns by 12 rows. SCALE is derived from the columns, and
		/// IsExpandMap compares the rows.
		/// </summary>
		private int ORIGIN_NUM_COL = 11;
		private int ORIGIN_NUM_ROW = 12;

		[HideInInspector]public int NUM_COL;
		[HideInInspector]public int NUM_ROW;
		/// <summary>
		/// All loops here run over this depth, but the source map is two-dimensional, so every
		/// depth layer gets the same cells.
		/// </summary>
		[HideInInspector]public int NUM_DEPTH = 1;
		[HideInInspector]public int BLOCK_WIDTH = 69;
		[HideInInspector]public int BLOCK_HEIGHT = 83;
		[HideInInspector]public float POS_X;
		[HideInInspector]public float POS_Y;
		[HideInInspector]public float SCALE;
		[HideInInspector]public int currentPhase;

		public static MapData instance
		{
			get { return _instance; }
		}

		void Awake()
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(MapData)) as MapData;
				DontDestroyOnLoad(this.gameObject);
			}
		}

		public void SetMapData(PlayMap playMap)
		{
			currentPhase = 0;
			LoadMapData (playMap);
		}

		private void LoadMapData(PlayMap playmap)
		{
			SetMapSize (playmap.phases[currentPhase].map);
			mapData = CorrectionMapData (playmap);
		}
		
		private void SetMapSize(int[][] map)
		{
			// Assumes a non-empty, rectangular map, because the column count is taken from the
			// first row.
			NUM_COL = map [0].Length;
			NUM_ROW = map.Length;
			// This reduces to 11 / NUM_COL. With 13 columns it is about 0.846, which gives POS_X ≈
			// 759·(2/13)/2 ≈ 58.4 and POS_Y ≈ 996·(2/13)/2 ≈ 76.6. With 11 columns, SCALE is 1 and
			// both offsets are 0.
			SCALE = (ORIGIN_NUM_COL * BLOCK_WIDTH) / (float)NUM_COL / BLOCK_WIDTH;
			POS_X = ORIGIN_NUM_COL * BLOCK_WIDTH * (1 - SCALE) / 2;
			POS_Y = ORIGIN_NUM_ROW * BLOCK_HEIGHT * (1 - SCALE) / 2;
		}

		/// <summary>
		/// Counts SCISSOR_PAIR cells in the current phase. When the count is odd, the cell recorded
		/// last in the row-by-row scan (the last row, then the rightmost column) is set to 0. Three
		/// scissors thus leave two. The passed PlayMap is changed in place and returned.
		/// </summary>
		private PlayMap CorrectionMapData(PlayMap playmap)
		{
			int count = 0;
			Position currentPosition = new Position();

			for (int depth = 0; depth < instance.NUM_DEPTH; depth++)
			{
				for (int row = 0; row < instance.NUM_ROW; row++)
				{
					for (int column = 0; column < instance.NUM_COL; column++)
					{
						if (playmap.phases[currentPhase].map[row][column] == (int)StageBlockType.SCISSOR_PAIR)
						{
							currentPosition.SetPosition(column, row, depth);
							count++;
						}
					}
				}
			}

			if (count > 0 && count % 2 != 0)
			{
				count--;
				playmap.phases[currentPhase].map[currentPosition.y][currentPosition.x] = 0;
			}

			return playmap;
		}

		/// <summary>
		/// Stage-level fields come from the first entry only, and each entry becomes one phase. An
		/// empty list throws at battleMap[0].
		/// </summary>
		public void LoadMapDataForBattle(List<PlayMapBattle> battleMap)
		{
			currentPhase = 0;

			PlayMap input = new PlayMap();
			input.time = battleMap[0].time;
			input.grandPrixTime = battleMap[0].grandPrixTime;
			input.difficulty = battleMap[0].difficulty;
			input.blocks = battleMap[0].blocks;
			input.beginner = battleMap[0].beginner;
			input.blackBombTime = battleMap[0].blackBombTime;
			input.redBombTime = battleMap[0].redBombTime;
			input.purpleBombTime = battleMap[0].purpleBombTime;
			input.lastStageInWorld = battleMap[0].lastStageInWorld;
            input.bossStage = battleMap[0].bossStage;
            input.bossStageInfo = battleMap[0].bossStageInfo;

            List<StagePhase> phases = new List<StagePhase>();
			for(int i=0; i<battleMap.Count; i++)
			{
				StagePhase phase = new StagePhase();
				phase.pairs = battleMap[i].pairs;
				phase.matchRemovableBlocks = battleMap[i].matchRemovableBlocks;
				phase.molePopup = battleMap[i].molePopup;
				phase.npc = battleMap[i].npc;
				phase.npcTutu = battleMap[i].npcTutu;
				phase.jellyBlocks = battleMap[i].jellyBlocks;
				phase.jellyBlockType = battleMap[i].jellyBlockType;
				phase.shuffleBlockAProb = battleMap[i].shuffleBlockAProb;
				phase.shuffleBlockBProb = battleMap[i].shuffleBlockBProb;
				phase.goldbarBlocks = battleMap[i].goldbarBlocks;
				phase.map = battleMap[i].map;

				phases.Add(phase);
			}

			input.phases = phases;

			LoadMapData (input);
		}

		public int[,,] GetMap()
		{		
			// A new array is built on every call and kept in matrix, so callers get a fresh copy
			// of the current phase.
			matrix = new int[instance.NUM_DEPTH, instance.NUM_ROW, instance.NUM_COL];
			
			for (int depth = 0; depth < instance.NUM_DEPTH; ++depth)
			{
				for (int row = 0; row < instance.NUM_ROW; ++row)
				{
					for (int column = 0; column < instance.NUM_COL; ++column)
					{
						matrix[depth, row, column] = mapData.phases[currentPhase].map[row][column];
					}
				}
			}

			return matrix;
		}

		public int GetMaxBlockCount()
		{
			int[][] map = mapData.phases [currentPhase].map;

			// Excludes a one-cell border: a map of 12 rows and 11 columns gives 10·9 = 90.
			return (map.Length - 2) * (map [0].Length - 2);
		}

		public bool IsExpandMap()
		{
			// Only the row count is compared with 12, so a map with a different column count but
			// 12 rows reports false.
			if (this.ORIGIN_NUM_ROW == this.NUM_ROW)
			{
                return false;
			}
			else
			{
				return true;
			}
		}

		public int GetPairs()
		{
			return mapData.phases[currentPhase].pairs;
		}

		public int GetTime()
		{
			// The grand prix time applies only while a grand prix is in game;
			// GetGrandPrixLimitTime below always returns the regular time.
			if (ZenleTiaUtils.IsGrandPrixIngame())
			{
				return mapData.grandPrixTime;
			}
			else
			{
				return mapData.time;
			}
		}

		public int GetGrandPrixLimitTime()
		{
			return mapData.time;
		}

		public string GetCondition()
		{
			return ScriptLocalization.Get("Text.StageCondition");
		}

		public int[] GetTimeGrade()
		{
			return mapData.timeGrade;
		}

		public int[] GetUseBlockGroup()
		{
			return mapData.blocks;
		}

        public int GetDifficulty()
        {
            return mapData.difficulty;
        }

		public bool GetObstacle()
		{
            // The top-left cell is read as a flag: the result is true only when it holds
            // SHEAR_BROKEN.
            int type = mapData.phases[currentPhase].map[0][0];

            if (type == (int)StageBlockType.SHEAR_BROKEN)
                return true;
            else
                return false;
		}

		public bool GetIsBeginner()
		{
			return mapData.beginner;
		}

		public bool GetIsNpc()
		{
			return mapData.phases[currentPhase].npc;
		}

		public void SetNpc(bool v)
		{
			mapData.phases [currentPhase].npc = v;
		}

        public bool GetIsNpcRunAway()
        {
            // Beginner stages never report a runaway NPC, whatever npcTutu holds.
            if (GetIsBeginner())
                return false;

            return mapData.phases[currentPhase].npcTutu;
        }

		public void SetNpcRunAway(bool v)
		{
			mapData.phases [currentPhase].npcTutu = v;
		}

		public int[] GetBomb()
		{
			// Index 0 holds black, 1 red and 2 purple; a time of zero or less leaves its slot at
			// 0.
			int[] bomb = new int[3];

			if (mapData.blackBombTime > 0)
			{
				bomb[0] = mapData.blackBombTime;
			}

			if (mapData.redBombTime > 0)
			{
				bomb[1] = mapData.redBombTime;
			}

			if (mapData.purpleBombTime > 0)
			{
				bomb[2] = mapData.purpleBombTime;
			}

			return bomb;
		}

		public int GetBattleRemovableBlocks()
		{
			return mapData.phases[currentPhase].matchRemovableBlocks;
		}

		public int GetBattleTotalRemovableBlocks()
		{
			int totalRemovableBlocks = 0;

			for(int i=0; i<GetPhaseCount();i++)
			{
				totalRemovableBlocks += mapData.phases [i].matchRemovableBlocks;
			}

			return totalRemovableBlocks;
		}

		public bool GetIsLastStageInWorld()
		{
			return mapData.lastStageInWorld;
		}

		///Phase 단계에 따라
		/// <summary>
		/// Gets the mole popup count.
		/// </summary>
		/// <value>The mole popup count.</value>
		public int MolePopupCount
		{
			get
			{
				// Never below 2: a null mapData gives 2, and a stored 1 is raised to 2.
				return mapData == null ? 2 : Mathf.Max(mapData.phases[currentPhase].molePopup, 2);
			}
		}

		///Stage에 따라
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="MapData"/> is boss stage.
		/// </summary>
		/// <value><c>true</c> if is boss stage; otherwise, <c>false</c>.</value>
		public bool isBossStage
		{
			get
			{
				// Null-safe: without a loaded map, the getter returns false and the setter is
				// ignored.
				if (mapData != null)
				{
					return mapData.bossStage;
				}
				return false;
			}
			set
			{
				if (mapData != null)
				{
					mapData.bossStage = value;	
				}
			}
		}

		public BossStageInfo bossStageInfo
		{
			get { return mapData.bossStageInfo; }
		}

		public void SetFirecrackerCount(List<int> firecracker)
		{
			// The list must have at least one entry per phase; entries beyond the phase count are
			// ignored. The same holds for the other per-phase setters below.
			for(int i=0; i<GetPhaseCount();i++)
			{
				mapData.phases[i].firecrackerCount = firecracker[i];
			}
		}

		public bool HasFirecracker()
		{
			return mapData.phases[currentPhase].firecrackerCount > 0;
		}

		public int GetFirecrackerCount()
		{
			return mapData.phases[currentPhase].firecrackerCount;
		}

		public void SetSpinFirecrackerCount(List<int> spinFirecracker)
		{
			for(int i=0; i<GetPhaseCount();i++)
			{
				mapData.phases[i].spinFirecrackerCount = spinFirecracker[i];
			}
		}

		public int GetSpinFirecrackerCount()
		{
			return mapData.phases[currentPhase].spinFirecrackerCount;
		}

		public void SetBlinkingBlockCount(List<int> blinking)
		{
			for(int i=0; i<GetPhaseCount();i++)
			{
				// Stores twice the given value, so 3 becomes 6.
				mapData.phases[i].blinkingBlockCount = blinking[i]*2;
			}
		}

		public int GetBlinkingBlockCount()
		{
			return mapData.phases[currentPhase].blinkingBlockCount;
		}

		public void SetExclamationMarkCount(List<int> exclamationMark)
		{
			for(int i=0; i<GetPhaseCount();i++)
			{
				mapData.phases[i].exclamationMarkCount = exclamationMark[i];
			}
		}

		public bool HasExclamationMark()
		{
			return mapData.phases[currentPhase].exclamationMarkCount > 0;
		}

		public int GetExclamationMarkCount()
		{
			return mapData.phases[currentPhase].exclamationMarkCount;
		}

		public void SetSpinExclamationMarkCount(List<int> spinExclamationMark)
		{
			for(int i=0; i<GetPhaseCount();i++)
			{
				mapData.phases[i].spinExclamationMarkCount = spinExclamationMark[i];
			}
		}

		public int GetSpinExclamationMarkCount()
		{
			return mapData.phases[currentPhase].spinExclamationMarkCount;
		}

		public void SetQuestionBlockCount(List<int> question)
		{
			for(int i=0; i<GetPhaseCount();i++)
			{
				// Also doubled, as with blinking blocks: 4 becomes 8.
				mapData.phases[i].questionBlockCount = question[i]*2;
			}
		}

		public int GetQuestionBlockCount()
		{
			return mapData.phases[currentPhase].questionBlockCount;
		}

		public int GetJellyBlocks()
		{
			return mapData.phases [currentPhase].jellyBlocks;
		}

		public string GetJellyBlockType()
		{
			return mapData.phases [currentPhase].jellyBlockType;
		}
		public int GetShuffleAProb()
		{
			// Turns a fraction into a whole percent by truncation, so 0.257 becomes 25.
			return (int)(mapData.phases[currentPhase].shuffleBlockAProb * 100);
		}

		public int GetShuffleBProb()
		{
			return (int)(mapData.phases [currentPhase].shuffleBlockBProb * 100);
		}	

		public void SetNextPhase()
		{
			// Clamps at the last phase, so calling it there leaves the index unchanged. It does
			// not resize the grid; SetNextMap does.
			int max = GetPhaseCount()-1;
			if(++currentPhase > max)
				currentPhase = max;
		}

		public void SetNextMap()
		{
			// Reloads the current phase of the loaded map: it recomputes the grid size, scale and
			// offsets and clears an unpaired scissor block.
			LoadMapData (this.mapData);
		}

		public bool IsLastPhase()
		{
			// Using >= also makes an index past the end count as the last phase.
			if(currentPhase >= GetPhaseCount()-1)
				return true;

            return false;
		}

		public bool IsFirstPhase()
		{
			if(currentPhase == 0)
				return true;

            return false;
		}
			
		public int GetPhaseCount()
		{
			return mapData.phases.Count;
		}

		public StageDetailType GetStageDetailType()
		{
			return mapData.stageDetailType;
		}

		public PlayMap GetPlayMap()
		{
			return mapData;
		}

		public void SetSpinBlock(List<int> block)
		{
			for(int i=0; i<GetPhaseCount();i++)
			{
				mapData.phases[i].spinBlock = block[i];
			}
		}

		public int GetSpinBlock()
		{
			return mapData.phases[currentPhase].spinBlock;
		}
	}
	
}
