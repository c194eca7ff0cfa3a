/*
 * Builds and keeps the on-screen block board. SetMap sizes a depth, row and column array of block
 * GameObjects from MapData. For every cell it asks GameLogic for an integer shape, then hands the
 * cell to the gear controller, skips it, or creates a Block child under the first floor. Each
 * created block gets its grid coordinates, a cached screen position and an NGUI draw depth, and
 * SetImage turns its shape into sprite names and registers it with GameManager or a feature
 * controller. GameLogic holds the shapes and this class holds only the visuals, so later calls
 * reread shapes from GameLogic. Initialize must run before SetMap.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
	/// <summary>
	/// Grid item.
	/// </summary>
	public class GridItem : MonoBehaviour 
    {
        /// <summary>
        /// Base values that SetImage subtracts from a shape to get a variant index, for example KEY
        /// 5000 turns shape 5002 into variant 2.
        /// </summary>
        private enum SpecialBlockNum
        {
            QUESTION = 1000,
            BLINK = 2000,
            BOMB = 4900,
            KEY = 5000,
            LOCK = 5100,
			NUMBER = 5300,
            DESTINY = 5400,
            JELLY = 5500
        }
        /// <summary>
        /// Receives bonus, item, bomb, destiny, treasure, medal, firecracker and mole blocks as
        /// SetImage classifies them; set in Initialize.
        /// </summary>
        private GameManager gameManager;
        /// <summary>
        /// Source of every cell's shape and of all the Is...Block predicates used to classify it;
        /// set in Initialize, so every method that reads shapes needs Initialize to have run first.
        /// </summary>
        private GameLogic gameLogic;
		/// <summary>
		/// Found in Initialize; SetProperty uses its Camera component to turn each block's world
		/// position into a cached screen position.
		/// </summary>
		private GameObject screenCamera;
		/// <summary>
		/// Holds one entry, filled with the BlockGrid/Floor1 object in SetMap; CreateBlock always
		/// parents new blocks under floors[0].
		/// </summary>
		private GameObject[] floors;
		/// <summary>
		/// Indexed [z, y, x] to match MapData depth, row and column; a cell stays null for blank,
		/// NPC-free or gear shapes until something places an object there.
		/// </summary>
		private GameObject[,,] map;
        /// <summary>
        /// Root transform of the board; SetMap moves and scales it from MapData, which is why
        /// GetPositionByRatio multiplies block offsets by SCALE.
        /// </summary>
        private GameObject blockGrid;
        private GameObject floor;
        /// <summary>
        /// Per depth, the floor's local x in column 0 and local y in column 1, stored as whole
        /// numbers and read by the GetFloor... and GetPosition... methods.
        /// </summary>
        private int[,] floorPosition;
        /// <summary>
        /// Keys map to a full sprite name or to a prefix that SetImage completes with a number or
        /// letter, so a renamed sprite has to change here and keep the suffix rule.
        /// </summary>
        public Dictionary<string, string> blockName;

        /// <summary>
        /// Public so other code can read it, but hidden from the Unity Inspector; assigned only in
        /// Initialize.
        /// </summary>
        [HideInInspector]
        public UIAtlas block1Atlas;

        // Contructor
        public GridItem ()
        {
            // One slot because the board uses a single floor; SetMap fills it.
            floors = new GameObject[1];
            // 이미지 이름 규칙에 맞춰서 만들수 있도록
            blockName = new Dictionary<string, string>
            {
                { "NORMAL", "oj_blockImage_" },
                { "NORMAL_FRAME", "ef_rt01_01" },

                { "OBSTACLE", "sblock_01" },
                { "OBSTACLE_FRAME", "sblock_01_back" },

                { "ICE", "sblock_01" },

                { "PLUS_BLOCK", "blockplus_block" },

                { "QUESTION", "sblock_02" },
                { "QUESTION_FRAME", "sblock_02_back" },

                { "BLINK", "sblock_05" },

                { "COIN", "sblock_08_" },
                { "SCORE", "sblock_07_" },
                { "TIME", "sblock_06_" },

                { "HINT", "sblock_11_back" },
                { "SHUFFLE", "sblock_12_back" },
                { "HAMMER", "sblock_13_back" },

                { "PVP_EXP", "sblock_14_" },
                { "PVP_BOMB", "sblock_16_" },

                { "NPC", "sblock_10_boss_normal_0" },

                { "BOMB", "sblock_09_0" },

                { "KEY", "sblock_03_k_" },
                { "KEY_LOCK_FRAME", "sblock_04_back" },

                { "LOCK", "sblock_03_l_" },

				{ "NUMBER", "sblock_04_" },
				{ "NUMBER_FRAME", "sblock_04_back" },

                { "BOSS", "sblock_boss_1" },
                { "BOSS_FRAME", "sblock_boss" },

                { "ITEM_BG", "sblock20_back01" },
                { "ITEM_FRAME", "sblock20_back00" },

				{ "TREASURE_FRAME", "sblock_treasure_block"},

                { "DESTINY_BACK", "destiny_back" },
				{ "PET_BACK", "petskill_back" },
				{ "TREASURE_BACK", "sblock_treasure_back" },

                { "MEDAL", "sblock_medal" },
                { "MEDAL_COLLABO", "sblock_medal_collabo"},

                { "FIRECRACKER", "sblock_firework" },

                { "JELLY", "sblock_jelly_" },

                { "GOLDBAR", "block_goldbar" },

                { "ALPHABET", "abc_block_alphabet_" },
                { "ALPHABET_FRAME", "abc_block_bg" },

                { "SPIN_FRAME", "block_rotate_1" },
                { "FIRECRACKER_SPIN_FRAME", "block_rocket" }
                , 
                { "SPIRIT_FEED", "feed_block_" }
            };
        }

        // Initialize.
        public void Initialize ()
        {
            // The camera, grid and atlas lookups here are by name, so SetMap and SetProperty
            // depend on objects named Camera and BlockGrid existing in the scene.
            screenCamera = SceneManager.instance.FindGameObject( "Camera" );
            gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            gameLogic = SingletonGameobject<BoardController>.instance.LogicManager;
            blockGrid = SceneManager.instance.FindGameObject( "BlockGrid" );
            // The atlas comes from the ingameblock asset bundle; the final true is passed to
            // LoadFrom as the bundle manager defines it.
            block1Atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("ingameblock", "Block1Atlas", true);
        }

        // Set Map
        public void SetMap ()
        {
            // Recreated on every SetMap, so any block objects held in the previous array are no
            // longer reachable through this class after a reload.
            map = new GameObject[MapData.instance.NUM_DEPTH, MapData.instance.NUM_ROW, MapData.instance.NUM_COL];

            // POS_X is negated while POS_Y is used as is, so a MapData POS_X of 200 moves the grid
            // 200 units left.
            blockGrid.transform.localPosition = new Vector3( -MapData.instance.POS_X, MapData.instance.POS_Y
                , 0 );
            blockGrid.transform.localScale = new Vector3( MapData.instance.SCALE, MapData.instance.SCALE
                , 1 );
            
            // Must be found before the loop below reads floors[0].transform.
            floors[0] = SceneManager.instance.FindGameObject( "BlockGrid/Floor1" );

            // 각 층의 상대적 위치 저장
            floorPosition = new int[MapData.instance.NUM_DEPTH, 2];

            // Runs once per MapData depth and reads floors[depth], so each depth needs a filled
            // floors entry.
            for ( int depth = 0; depth < MapData.instance.NUM_DEPTH; depth++ )
            {
                // The position goes through ToString and int.Parse, so it has to print as a whole
                // number; a value such as 12.5 makes int.Parse throw a FormatException.
                floorPosition[depth, 0] = int.Parse( floors[depth].transform.localPosition.x.ToString() );
                floorPosition[depth, 1] = int.Parse( floors[depth].transform.localPosition.y.ToString() );
            }

            // Visits cells depth first, then row by row, left to right; SetBlock may hand gear
            // cells to the gear controller instead of creating a block.
            for ( int z = 0; z < MapData.instance.NUM_DEPTH; z++ )
            {
                for ( int y = 0; y < MapData.instance.NUM_ROW; y++ )
                {
                    for ( int x = 0; x < MapData.instance.NUM_COL; x++ )
                    {
                        SetBlock( x, y, z );
                    }
                }
            }

            // Called after the loop so the gear controller gets every gear cell through AddBlock
            // before it builds them in one pass.
            SingletonGameobject<BlockGearController>.instance.SetBlocks();
        }

        // Set Block
        public GameObject SetBlock ( int x, int y, int z )
        {
            // The shape decides the path: gear shapes go to the gear controller, blank and both
            // NPC kinds leave the cell untouched, and every other shape gets a new block.
            int shape = gameLogic.GetBlockShape( x, y, z );

          	// Gear cells never get an object in map, so GetBlockByPosition returns null for them.
          	if(gameLogic.IsGearBlock(shape))
			{
                SingletonGameobject<BlockGearController>.instance.AddBlock(x, y, shape);

                return null;
            }
			// NPC cells stay empty here because SetNpcBlock places their objects later with
			// NPC-specific depths.
			if(!gameLogic.IsBlank( shape ) && !gameLogic.IsNpcBlock( shape ) && !gameLogic.IsRunAwayNpcBlock( shape ))
			{
                // CreateBlock fills map at depth 0 from the shape at depth 0, and the line below
                // returns the object stored at the requested z.
                CreateBlock( x, y );

				return map[z, y, x];
			}
			else
			{
				return null;
			}
		}

        /// <summary>
        /// Creates a block at depth 0 without the gear, blank and NPC checks SetBlock applies, then
        /// returns its Block component rather than the GameObject.
        /// </summary>
        public Block SetBlockWithoutCondition(int x,int y)
        {
            CreateBlock(x, y);

            return GetBlockByPosition(x, y, 0);
        }

        /// <summary>
        /// Instantiates the Block prefab under the first floor, places it by grid size, names it,
        /// gives it a draw depth, then copies the logic shape onto it and picks its sprites.
        /// </summary>
        private void CreateBlock ( int x, int y )
        {
            const int z = 0;
            int shape = gameLogic.GetBlockShape( x, y, z );

            // Each call adds a new child; an object already stored in this cell is replaced in map
            // and not destroyed here.
            map[z, y, x] = NGUITools.AddChild( floors[0],
                AssetBundleManager.instance.LoadFrom<GameObject>( "Ingame", "Block", true ) );
            // Rows grow downward, so y is negated: with a block size of 80 by 80, cell (3, 2) sits
            // at (240, -160) relative to the floor.
            map[z, y, x].transform.localPosition = new Vector3( MapData.instance.BLOCK_WIDTH * x
                , -MapData.instance.BLOCK_HEIGHT * y, 0 );
            // Two-digit x then two-digit y, so cell (3, 12) is named Block0312.
            map[z, y, x].name = "Block" + string.Format( "{0:D2}", x ) + string.Format( "{0:D2}", y );
            Block block = map[z, y, x].GetComponent<Block>();
            // Depth steps 1000 per layer, 100 per row and 10 per column, so cell (3, 2, 0) gets
            // 1230; the 10-step leaves room for overlays, and depths stay unique only while x is
            // below 10.
            int depth = 1000 + 1000 * z + 100 * y + 10 * x;
            block.SetDepth( depth );
            // SetProperty must run before SetImage, because SetImage reads shape and coordinates
            // back from the Block component.
            SetProperty( x, y, z, shape );
            SetImage( map[z, y, x] );
        }


		/// <summary>
		/// Removes the block.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="z">The z coordinate.</param>
		public void RemoveBlock( int x, int y, int z )
		{
		}


        /// <summary>
        /// Renames and re-depths the object now stored at (x, y) after a move; z is fixed at 0, so
        /// the result matches CreateBlock's formula for the first layer.
        /// </summary>
        private void SetDepth( int x, int y )
        {
            const int z = 0;

            map[z, y, x].name = "Block" + string.Format( "{0:D2}", x ) + string.Format( "{0:D2}", y );
            Block block = map[z, y, x].GetComponent<Block>();
            // Same as CreateBlock's depth with z at 0, for example cell (4, 1) gets 1140.
            int depth = 1000 + 100 * y + 10 * x;
            block.SetDepth( depth );
        }


		/// <summary>
		/// Reposition the block.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="z">The z coordinate.</param>
		public void RepositionBlock( int x, int y, int z )
		{
            // Empty cells are skipped; otherwise the object's shape is reread from GameLogic and
            // its sprites are rebuilt, which is how a cell reflects a changed logic shape.
            if ( map[z, y, x] != null )
            {
                int shape = gameLogic.GetBlockShape( x, y, z );
                SetProperty( x, y, z, shape );
                SetImage( map[z, y, x] );
            }
		}


		/// <summary>
		/// Rotates the objects along the listed cells by one step, each entry being {x, y}. With
		/// cells A, B, C, C takes B's object, B takes A's and A takes C's. The list needs at least
		/// one entry.
		/// </summary>
		public void SwapBlocks( List<int[]> blocks )
		{
            int count = blocks.Count;

            // The last cell's object is saved first because the loop overwrites that cell before
            // the first cell is filled.
            GameObject lastObject = map[0, blocks[count - 1][1], blocks[count - 1][0]];

            for ( int idx = count - 1; idx > 0; idx-- )
            {
                // Only map slots change here; transforms are not moved, and SetProperty copies the
                // logic shape already at the destination onto the moved object.
                map[0, blocks[idx][1], blocks[idx][0]] = map[0, blocks[idx - 1][1], blocks[idx - 1][0]];
                SetProperty( blocks[idx][0], blocks[idx][1], 0, gameLogic.GetBlockShape( blocks[idx][0], blocks[idx][1], 0 ) );
                // The name and draw depth follow the new cell, so layering matches the object's
                // new row and column.
                SetDepth( blocks[idx][0], blocks[idx][1] );
            }

            // Closes the rotation by putting the saved last object into the first cell.
            map[0, blocks[0][1], blocks[0][0]] = lastObject;
            SetProperty( blocks[0][0], blocks[0][1], 0, gameLogic.GetBlockShape( blocks[0][0], blocks[0][1], 0 ) );
            SetDepth( blocks[0][0], blocks[0][1] );
        }

        // Set Npc Block
        public void SetNpcBlock( GameObject go, int x, int y, int z )
        {
            // The NPC object is created elsewhere; this stores it in the grid and places it like a
            // normal block.
            map[z, y, x] = go;
            
            map[z, y, x].transform.localPosition = new Vector3( MapData.instance.BLOCK_WIDTH * x
                , -MapData.instance.BLOCK_HEIGHT * y, 0 );

            // MapData's run-away flag decides which NPC component is initialised, so the prefab
            // passed in needs that component.
            if ( MapData.instance.GetIsNpcRunAway() )
            {
                // Gets the cell's base depth and that depth plus 4, for example 1230 and 1234 at
                // (3, 2, 0), staying below the next column's base 1240.
                map[z, y, x].GetComponent<BlockNpcRunAway>().Initialize(
    				( 1000 + 1000 * z + 100 * y + 10 * x ),
    				( 1000 + 1000 * z + 100 * y + 10 * x + 4 ) );
            }
            else
            {
                map[z, y, x].GetComponent<BlockNpc>().Initialize(
                    ( 1000 + 1000 * z + 100 * y + 10 * x ),
                    ( 1000 + 1000 * z + 100 * y + 10 * x + 4 ), null );
            }

            // Only coordinates, shape and screen position are set; SetImage is not called for NPC
            // blocks.
            SetProperty( x, y, z, gameLogic.GetBlockShape( x, y, z ) );

            // Activated last, after position, depth and properties are in place.
            map[z, y, x].SetActive( true );
        }

		/// <summary>
		/// Writes the shape and grid coordinates onto the Block component and caches its screen
		/// position, which GetScreenPosByPos later returns without recomputing.
		/// </summary>
		private void SetProperty( int x, int y, int z, int shape )
        {
			Block block = map[z, y, x].GetComponent<Block>();

			block.shape = shape;
			block.x = x;
			block.y = y;
			block.z = z;

            // A snapshot: it stays the same until SetProperty runs again, such as from
            // RepositionBlock, SwapBlocks or SetNpcBlock.
            block.screenPosition = screenCamera.GetComponent<Camera>().WorldToScreenPoint( map[z, y, x].transform.position );

            block = null;
		}

        /// <summary>
        /// Turns the block's stored shape into sprite names and registrations. A chain of shape
        /// predicates chooses an image, optional overlay and frame, and may register the object
        /// with GameManager or a feature controller. Then it applies whatever names were chosen.
        /// Only the first matching branch runs.
        /// </summary>
        public void SetImage(GameObject go)
        {
			Block block = go.GetComponent<Block>();

			int x = block.x;
			int y = block.y;
			int z = block.z;
			int shape = block.shape;

            // Blank and obstacle-border cells are hidden and keep their previous sprites, since
            // the method returns before any sprite is set.
            if ( gameLogic.IsBlank( shape ) || gameLogic.IsObstacleBorder( shape ) )
            {
                go.SetActive( false );

                return;
            }

            string imageName = null;
            string specialName = null;
            string frameName = null;

            // Resets visibility and alpha first, because the same object may be reused after
            // showing a bomb or destiny block that set alpha to 0.
            block.image.enabled = true;
            block.frame.enabled = true;
            block.image.GetComponent<UISprite>().alpha = 1f;

            // specialName 규칙을 알아야 한다
            // NORMAL, NORMAL_FRAME는 공통값
            if ( gameLogic.IsNormalBlock( shape ) )
            {
                // The shape number is zero-padded to three digits, so shape 7 uses
                // oj_blockImage_007.
                imageName = blockName["NORMAL"] + string.Format( "{0:D3}", shape );
                frameName = blockName["NORMAL_FRAME"];
            }
            else if ( gameLogic.IsObstacleBlock( shape ) )
            {
                imageName = blockName["OBSTACLE"];
                frameName = blockName["OBSTACLE_FRAME"];
            }
            else if ( gameLogic.IsIceBlock( shape ) )
            {
                imageName = blockName["ICE"];
            }
            else if ( gameLogic.IsQuestionBlock( shape ) )
            {
				// Question blocks draw the normal block underneath, so shape 1007 shows image 007
				// with the question overlay and frame.
				imageName = blockName["NORMAL"] + string.Format( "{0:D3}", ( shape - 1000 ) );
				specialName = blockName["QUESTION"];
                frameName = blockName["QUESTION_FRAME"];
            }
            else if ( gameLogic.IsBlinkBlock( shape ) )
            {
				// Blink blocks use the same scheme with a 2000 offset, so shape 2003 shows image
				// 003 with the blink overlay and keeps the prefab's frame.
				imageName = blockName["NORMAL"] + string.Format( "{0:D3}", ( shape - 2000 ) );
                specialName = blockName["BLINK"];
            }
            else if ( gameLogic.IsCoinPetBlock( shape ) || gameLogic.IsCoinBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
                // Bonus, item and bomb shapes show a shared back image and leave the real graphic
                // to what GameManager attaches through these Set...Block calls.
                gameManager.SetBonusBlock(BlockBonus.BonusType.COIN, go);
            }
            else if ( gameLogic.IsScorePetBlock( shape ) || gameLogic.IsScoreBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
                gameManager.SetBonusBlock( BlockBonus.BonusType.SCORE, go );
            }
            else if ( gameLogic.IsTimePetBlock( shape ) || gameLogic.IsTimeBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
                gameManager.SetBonusBlock( BlockBonus.BonusType.TIME, go );
            }
			else if ( gameLogic.IsHintPetBlock( shape ) || gameLogic.IsPvpHintBlock( shape ) || gameLogic.IsHintBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
				gameManager.SetItemBlock(BlockItem.ItemType.HINT, go);
            }
			else if ( gameLogic.IsShuffleBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
				gameManager.SetItemBlock(BlockItem.ItemType.SHUFFLE, go);
            }
			else if ( gameLogic.IsHammerBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
				gameManager.SetItemBlock(BlockItem.ItemType.HAMMER, go);
            }
            else if ( gameLogic.IsPvpExpBlock( shape ) || gameLogic.IsExpBlock( shape ) )
            {
                imageName = blockName["PET_BACK"];
                gameManager.SetBonusBlock( BlockBonus.BonusType.EXP, go );
            }
			else if ( gameLogic.IsPvpBombBlock( shape ) )
			{
				imageName = blockName["PET_BACK"];
                // The PVP bomb always uses TIME4, unlike the regular bomb below, whose type comes
                // from the shape.
                gameManager.SetBombBlock(BlockBomb.BombType.TIME4, go);
			}
            else if ( gameLogic.IsBombBlock( shape ) )
            {
				// Shapes 4901, 4902 and 4903 map to TIME1, TIME2 and TIME3; a shape outside that
				// range would index past the array.
				BlockBomb.BombType[] types = new BlockBomb.BombType[]
				{
					BlockBomb.BombType.TIME1,
					BlockBomb.BombType.TIME2,
					BlockBomb.BombType.TIME3
				};

                imageName = blockName["BOMB"] + "1";
				gameManager.SetBombBlock(types[shape - (int)SpecialBlockNum.BOMB - 1], go);

                // The base image is hidden and only the bomb registered above is visible.
                block.image.GetComponent<UISprite>().alpha = 0f;
            }
            else if ( gameLogic.IsKeyBlock( shape ) )
            {
                // Key and lock sprites append the variant number, for example shape 5002 gives the
                // key prefix plus 2, with a shared key and lock frame.
                imageName = blockName["KEY"] + ( shape - (int)SpecialBlockNum.KEY );
                frameName = blockName["KEY_LOCK_FRAME"];
            }
            else if ( gameLogic.IsLockBlock( shape ) )
            {
                imageName = blockName["LOCK"] + ( shape - (int)SpecialBlockNum.LOCK );
                frameName = blockName["KEY_LOCK_FRAME"];
            }
			else if ( gameLogic.IsNumberBlock( shape ) )
			{
                // The same number variant has two sprite sets: the p_ set with the normal frame
                // when GameLogic reports it enabled, and the n_ set with the number frame
                // otherwise.
                if (gameLogic.IsEnableNumberBlock(shape))
                {
                    imageName = blockName["NUMBER"] + "p_" + ( shape - (int)SpecialBlockNum.NUMBER );
                    frameName = blockName["NORMAL_FRAME"];
                }
                else
                {
					imageName = blockName["NUMBER"] + "n_" + ( shape - (int)SpecialBlockNum.NUMBER );
					frameName = blockName["NUMBER_FRAME"];
                }
			}
            else if ( gameLogic.IsDestinyBlock( shape ) )
            {
                // The hammer sprite is only a default: a plus block replaces it, and any other
                // destiny block hides it with alpha 0.
                imageName = blockName["HAMMER"];

                // Shape minus 5400 gives the destiny type, for example shape 5401 gives 1, unless
                // the plus-block check forces type 3.
                int destinyType = shape - ( int )SpecialBlockNum.DESTINY;
                if(gameLogic.IsBlockPlusBlock(shape))
                {
                    destinyType = 3;
                    imageName = blockName["PLUS_BLOCK"];
                    frameName = blockName["NORMAL_FRAME"];
                }
                else
                {
                    block.image.GetComponent<UISprite>().alpha = 0f;
                }
                // Registered after the branch so the plus-block override of the type is the one
                // GameManager receives.
                gameManager.SetDestinyBlock(destinyType, go);
            }
			else if ( gameLogic.IsTreasureBlock( shape ) )
            {
                // Every treasure kind shares the treasure back and frame; only the bonus type
                // handed to GameManager differs.
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
                gameManager.SetTreasureBlock( go );
            }
			else if ( gameLogic.IsHeartTreasureBlock( shape ) || gameLogic.IsHeartBlock( shape ) )
            {
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.HEART_TREASURE, go );
            }
			else if ( gameLogic.IsSpadeTreasureBlock( shape ) || gameLogic.IsSpadeBlock( shape ) )
            {
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.SPADE_TREASURE, go );
            }
			else if ( gameLogic.IsCoinTreasureBlock( shape ) )
            {
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.COIN_TREASURE, go );
            }
			else if ( gameLogic.IsScoreTreasureBlock( shape ) )
            {
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.SCORE_TREASURE, go );
            }
			else if ( gameLogic.IsTimeTreasureBlock( shape ) )
            {
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.TIME_TREASURE, go );
            }
			else if ( gameLogic.IsExpTreasureBlock( shape ) )
            {
                imageName = blockName["TREASURE_BACK"];
                frameName = blockName["TREASURE_FRAME"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.EXP_TREASURE, go );
            }
			else if ( gameLogic.IsTimeDestinyBlock( shape ) )
            {
                imageName = blockName["DESTINY_BACK"];
				gameManager.SetBonusBlock( BlockBonus.BonusType.TIME_DESTINY, go );
            }
			else if ( gameLogic.IsHintDestinyBlock( shape ) )
            {
                imageName = blockName["DESTINY_BACK"];
				gameManager.SetItemBlock(BlockItem.ItemType.HINT_DESTINY, go);
            }
			else if ( gameLogic.IsCollaboHintBlock( shape ) )
			{
                imageName = blockName["HINT"];
				gameManager.SetItemBlock(BlockItem.ItemType.COLLABO_HINT, go);
			}
			else if ( gameLogic.IsMoleBlock( shape ) )
			{
                // Mole blocks hide their image and frame objects with SetActive, which outlasts
                // the enabled flags that later SetImage calls reset.
                block.image.gameObject.SetActive( false );
                block.frame.gameObject.SetActive( false );

				gameManager.SetMoleBlock( go );
			}
			else if ( gameLogic.IsBossBlock( shape ) )
			{
                imageName = blockName["BOSS"];
                frameName = blockName["BOSS_FRAME"];
                gameManager.SetBonusBlock( BlockBonus.BonusType.BOSS_ATTACK, go );
            }
			else if ( gameLogic.IsMedalBlock( shape ) )
			{
                // The shared collabo flag, read when the image is built, selects the medal sprite.
                if(!SharedData.instance.collaboEventAvailable)
                {
                    imageName = blockName["MEDAL"];
                }
                else
                {
                    imageName = blockName["MEDAL_COLLABO"];
                }
                
				gameManager.SetMedalBlock(go);
            }
			else if ( gameLogic.IsFirecrackerBlock( shape ) )
			{
                imageName = blockName["FIRECRACKER"];

				gameManager.SetFirecrackerBlock(go);
            }
			else if ( gameLogic.IsJellyBlock( shape ) )
            {
                // Jelly variant number comes from the 5500 base, so shape 5502 uses the jelly
                // prefix plus 2.
                imageName = blockName["JELLY"] + ( shape - (int)SpecialBlockNum.JELLY );
			}
			else if ( gameLogic.IsGoldBarBlock( shape ) )
            {
                imageName = blockName["GOLDBAR"];
			}
			else if ( gameLogic.IsAlphabetBlock( shape ) )
			{
                // The letter and colour come from the collection controller's current gainBlock,
                // not from the shape, so that value must be set before an alphabet block is drawn.
                imageName = blockName["ALPHABET"]
                    + SingletonGameobject<BlockCollectionController>.instance.gainBlock.character.ToLower();
                frameName = blockName["ALPHABET_FRAME"]
                    + (int)SingletonGameobject<BlockCollectionController>.instance.gainBlock.color;
                SingletonGameobject<BlockCollectionController>.instance.SetCreateBlockEffect( go );
            }
            else if ( gameLogic.IsMissionBlock( shape ) )
            {
                // Mission, exclamation, spin and stop blocks choose no image name; the block below
                // the chain disables their sprites after the controller takes over.
                SingletonGameobject<BlockMissoinController>.instance.SetBlock( go );
			}
			else if ( gameLogic.IsExclamationMarkBlock( shape ) )
			{
                SingletonGameobject<BlockExclamationMarkController>.instance.SetBlock( go,
                    BlockItem.ItemType.EXCLAMATION_MARK );

			}
			else if ( gameLogic.IsSpiritFeedBlock( shape ) )
			{
				// Always uses the sf_0 variant of the spirit feed sprite, whatever the exact
				// shape.
				imageName = blockName["SPIRIT_FEED"] + "sf_0";
                SingletonGameobject<BlockSpiritFeedController>.instance.SetCreateBlockEffect(go);
			}
			else if ( gameLogic.IsSpinBlock( shape ) )
			{
				//블럭은 보류이미지로 사용중이지만 센터블럭하고 겹치기때문에 안보이게만 설정 필요
				SingletonGameobject<BlockSpinStopController>.instance.SetSpinBlock( go );
            }
			else if ( gameLogic.IsStopBlock( shape ) )
			{
				// Stop blocks get no image name, so their base image is disabled after the chain.
				SingletonGameobject<BlockSpinStopController>.instance.SetStopBlock( go );
			}
			else if ( gameLogic.IsTimeSpinBlock( shape ) )
			{
                // Each spin bonus and item shows the same rotating frame sprite and differs only
                // in what is registered.
                imageName = blockName["SPIN_FRAME"];
				gameManager.SetBonusBlock(BlockBonus.BonusType.TIME_SPIN, go);
            }
			else if ( gameLogic.IsHintSpinBlock( shape ) )
            {
                imageName = blockName["SPIN_FRAME"];
				gameManager.SetItemBlock(BlockItem.ItemType.HINT_SPIN, go);
            }
			else if ( gameLogic.IsHeartSpinBlock( shape ) )
			{
                imageName = blockName["SPIN_FRAME"];
				gameManager.SetBonusBlock(BlockBonus.BonusType.HEART_SPIN, go);
            }
			else if ( gameLogic.IsSpadeSpinBlock( shape ) )
			{
                imageName = blockName["SPIN_FRAME"];
				gameManager.SetBonusBlock(BlockBonus.BonusType.SPADE_SPIN, go);
            }
			else if ( gameLogic.IsShuffleSpinBlock( shape ) )
			{
                imageName = blockName["SPIN_FRAME"];
				gameManager.SetItemBlock( BlockItem.ItemType.SHUFFLE_SPIN, go);
            }
			else if ( gameLogic.IsHammerSpinBlock( shape ) )
			{
                imageName = blockName["SPIN_FRAME"];
                gameManager.SetItemBlock( BlockItem.ItemType.HAMMER_SPIN, go );
			}
			else if ( gameLogic.IsFirecrackerSpinBlock( shape ) )
			{
                imageName = blockName["FIRECRACKER_SPIN_FRAME"];

                gameManager.SetFirecrackerBlock( go );
			}
			else if ( gameLogic.IsExclamationMarkSpinBlock( shape ) )
			{
                imageName = blockName["SPIN_FRAME"];

                SingletonGameobject<BlockExclamationMarkController>.instance.SetBlock( go,
                    BlockItem.ItemType.EXCLAMATION_MARK_SPIN );
			}

            // Reached for every shape that passed the blank check, including those that chose no
            // sprite.
            go.SetActive( true );

            // MakePixelPerfect resizes the sprite to the new atlas image's pixel size, so it must
            // follow the name change.
            if ( imageName != null )
            {
                block.image.spriteName = imageName;
                block.image.MakePixelPerfect();
            }
            else
            {
                // Without a chosen name the previous sprite would stay visible, so these shapes
                // switch the image off; other shapes with no name keep whatever sprite they had.
                if ( gameLogic.IsMissionBlock( shape ) )
                {
                    block.image.enabled = false;
                    block.frame.enabled = false;
                }
                else if ( gameLogic.IsExclamationMarkBlock( shape )
                    || gameLogic.IsExclamationMarkSpinBlock( shape ) )
                {
                    block.image.enabled = false;
                }
                else if ( gameLogic.IsSpinBlock( shape ) || gameLogic.IsStopBlock( shape ) )
                {
                    block.image.enabled = false;
                }
            }

            // When the Block itself reports it drew a special image, the overlay logic below is
            // skipped.
            if(block.SetBlockSpecialImage())
            {
                //do nothing
            }
			else if ( block.spImage != null)
			{
				// Only question and blink blocks set specialName in the chain, so only they turn
				// the overlay on.
				if ( specialName != null )
                {
					block.spImage.enabled = true;
					block.spImage.spriteName = specialName;
					block.spImage.MakePixelPerfect();
					// Called after the sprite is set, so the Block can work with the new overlay
					// sprite.
					block.SetSpecialImage();
				}
				else
                {
					// Turning off the overlay does not turn off sprites on its children, so the
					// loop below does that.
					block.spImage.enabled = false;

					// 혹시 스페셜블럭에 다른 자식으로 그림이 붙어있으면 창피해서
					Transform child = block.spImage.transform;
					// Only direct children are visited; sprites nested deeper are left as they
					// are.
					if ( null != child && 0 < child.childCount )
					{
						for( int i = 0; i < child.childCount; ++i )
						{
							Transform trChild = child.GetChild( i );
							if( null != trChild )
							{
								UISprite sprite = trChild.GetComponent<UISprite>();
								if( null != sprite )
								{
									sprite.enabled = false;
								}
							}
						}
					}
				}
			}

            // With no frame chosen, the frame keeps its previous sprite name but is still enabled
            // by the reset at the top.
            if ( frameName != null )
            {
                block.frame.spriteName = frameName;
                block.frame.MakePixelPerfect();
            }

            block = null;
        }

        // Set Scaled Image
        public void SetScaledImage (GameObject goScaled, GameObject go )
        {
			Block scaledBlock = goScaled.GetComponent<Block>();
			Block block = go.GetComponent<Block>();

			scaledBlock.image.atlas = block.image.atlas;
			scaledBlock.image.spriteName = block.image.spriteName;
			scaledBlock.image.alpha = 1f;
			scaledBlock.image.enabled = true;
			scaledBlock.spImage.enabled = false;

			scaledBlock.frame.atlas = block.frame.atlas;
			// Defaults to the normal frame; only key, boss and alphabet blocks copy their own
			// frame below.
			scaledBlock.frame.spriteName = blockName["NORMAL_FRAME"];
			scaledBlock.frame.enabled = true;

            // Cleared before the shape checks so a previous scaled copy never stays attached when
            // the new block is a different kind.
            SingletonGameobject<BlockMissoinController>.instance.RemoveScaledBlock();
            SingletonGameobject<BlockExclamationMarkController>.instance.RemoveScaledBlock();
            SingletonGameobject<BlockSpinStopController>.instance.RemoveScaledBlock();
            if ( gameLogic.IsBlinkBlock( block.shape ) )
            {
                scaledBlock.spImage.enabled = true;
				scaledBlock.spImage.spriteName = blockName["BLINK"];
			}
			else if ( gameLogic.IsKeyBlock( block.shape ) )
			{
				scaledBlock.frame.spriteName = block.frame.spriteName;
			}
			else if ( gameLogic.IsBombBlock( block.shape ) )
			{
                // Matches SetImage, where bomb blocks hide the base image and show only the
                // registered bomb.
                scaledBlock.image.alpha = 0f;
            }
            else if ( gameLogic.IsBossBlock( block.shape ) )
            {
				scaledBlock.frame.atlas = block.frame.atlas;
				scaledBlock.frame.spriteName = block.frame.spriteName;
            }
            else if ( gameLogic.IsAlphabetBlock( block.shape ) )
            {
                scaledBlock.frame.atlas = block.frame.atlas;
                scaledBlock.frame.spriteName = block.frame.spriteName;
            }
            else if ( gameLogic.IsMissionBlock( block.shape ) )
            {
                scaledBlock.image.enabled = false;
                scaledBlock.frame.enabled = false;

                // Mission blocks are drawn by their controller, which gets both objects to build
                // the enlarged view.
                SingletonGameobject<BlockMissoinController>.instance.Scale( go, goScaled );
            }
            else if( gameLogic.IsExclamationMarkBlock( block.shape ) )
			{
                scaledBlock.image.enabled = false;
                SingletonGameobject<BlockExclamationMarkController>.instance.Scale( goScaled,
                    BlockItem.ItemType.EXCLAMATION_MARK );
            }
			else if(gameLogic.IsExclamationMarkSpinBlock( block.shape ) )
			{
                scaledBlock.image.enabled = false;
                SingletonGameobject<BlockExclamationMarkController>.instance.Scale( goScaled,
                    BlockItem.ItemType.EXCLAMATION_MARK_SPIN );
            }
			else if(gameLogic.IsStopBlock( block.shape ) )
			{
                scaledBlock.image.enabled = false;
                SingletonGameobject<BlockSpinStopController>.instance.Scale( goScaled );
            }

            scaledBlock = null;
            block = null;
        }

        // Set Special Frame
        public void SetSpecialFrame (GameObject go)
        {
            // Only question blocks change; every other shape leaves the frame as it is.
            Block block = go.GetComponent<Block>();
            int shape = block.shape;

            if (gameLogic.IsQuestionBlock(shape))
            {
                block.frame.spriteName = blockName["QUESTION_FRAME"];
                block.frame.MakePixelPerfect();
            }

            block = null;
        }

        // Release Frame
        public void ReleaseSpecialFrame ( GameObject go )
        {
            // Sets the normal frame for any shape, including shapes whose SetImage frame was
            // something else.
            Block block = go.GetComponent<Block>();

            string frameName = blockName["NORMAL_FRAME"];
            block.frame.spriteName = frameName;
            block.frame.MakePixelPerfect();

            block = null;
        }

        // Get Game Object By Position
        public GameObject GetGameObjectByPos (int x, int y, int z)
        {
            // No bounds check: coordinates outside MapData's size throw IndexOutOfRangeException.
            return map[z, y, x];
        }

        // Get Block By Position
        public Block GetBlockByPosition (int x, int y, int z)
        {
            GameObject go = GetGameObjectByPos(x, y, z );
            
            // Unity's bool conversion treats both a null reference and a destroyed object as
            // false, so either case returns null.
            if( go == false ) { return null; }

            return go.GetComponent<Block>();
        }

        // Get Screen Position By Position
        public Vector3 GetScreenPosByPos (int x, int y, int z)
        {
            GameObject go = GetGameObjectByPos(x, y, z);
            
            // An empty or destroyed cell gives Vector3.zero, which cannot be told apart from a
            // block really at the screen origin.
            if( go == false ) { return Vector3.zero; }

            return go.GetComponent<Block>().screenPosition;
        }

        // Get Floor Position
        public int[] GetFloorPosition (int floor)
        {
            // Returns a new two-element {x, y} array each call, so callers can change it without
            // touching floorPosition.
            return new[] { floorPosition[floor, 0], floorPosition[floor, 1] };
        }

        // Get Floor Vector Position
        public Vector3 GetFloorVectorPosition (int floor)
        {
            return new Vector3( floorPosition[floor, 0], floorPosition[floor, 1], 0 );
        }

        // Get Position
        public Vector3 GetPosition (int x, int y, int z)
        {
            // Floor offset plus unscaled grid offset: with a floor at (10, -20) and 80 by 80
            // blocks, cell (2, 1) gives (170, -100).
            float xValue = GetFloorPosition(z)[0] + MapData.instance.BLOCK_WIDTH * x;
            float yValue = GetFloorPosition(z)[1] + -MapData.instance.BLOCK_HEIGHT * y;

            return new Vector3(xValue, yValue, 0);
        }

        // Get Position By Ratio
        public Vector3 GetPositionByRatio( int x, int y, int z )
        {
            // The grid offset is multiplied by SCALE but the floor offset is not, so in the same
            // example with SCALE 0.5 cell (2, 1) gives (90, -60).
            float xValue = GetFloorPosition(z)[0] + MapData.instance.BLOCK_WIDTH * x * MapData.instance.SCALE;
            float yValue = GetFloorPosition(z)[1] + -MapData.instance.BLOCK_HEIGHT * y * MapData.instance.SCALE;

            return new Vector3(xValue, yValue, 0);
        }

        /// <summary>
        /// Greys out or restores every block on the board, then the optional extra arrays and the
        /// gear and exclamation controllers. A null array is skipped; each element of a non-null
        /// array needs the named component.
        /// </summary>
        public void SetGrayBlocks( bool isGray, GameObject[] blockScale, GameObject[] blockBonus
            , GameObject[] blockItem, GameObject[] blockBomb )
        {
			int shape;
			for(int z = 0; z < MapData.instance.NUM_DEPTH; z ++ )
			{
				for(int y = 0; y < MapData.instance.NUM_ROW; y ++ )
				{
					for(int x = 0; x < MapData.instance.NUM_COL; x ++)
					{
						shape = gameLogic.GetBlockShape(x, y, z);
						
                        // Needs both checks: blank shapes and cells with no object, such as gear
                        // cells, are skipped.
                        if ( !gameLogic.IsBlank( shape ) && map[z, y, x] != null )
                        {
                            map[z, y, x].GetComponent<Block>().SetGray( isGray );
                        }
					}
				}
			}

            if(blockScale != null)
            {
                for ( int i = 0; i < blockScale.Length; i++ )
                {
                    blockScale[i].GetComponent<Block>().SetGray( isGray );
                }
            }

            if(blockBonus != null)
            {
                for ( int i = 0; i < blockBonus.Length; i++ )
                {
                    blockBonus[i].GetComponent<BlockBonus>().SetGray( isGray );
                }
            }

            if(blockItem != null)
            {
                for ( int i = 0; i < blockItem.Length; i++ )
                {
                    blockItem[i].GetComponent<BlockItem>().SetGray( isGray );
                }
            }

            if(blockBomb != null)
            {
                for ( int i = 0; i < blockBomb.Length; i++ )
                {
                    blockBomb[i].GetComponent<BlockBomb>().SetGray( isGray );
                }
            }

            // Gear blocks have no map entry, so the gear controller greys them itself.
            SingletonGameobject<BlockGearController>.instance.SetGray( isGray );
            SingletonGameobject<BlockExclamationMarkController>.instance.SetGray( isGray );
        }
    }
}
