using UnityEngine;
using System;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;

using System.Collections.Generic;
#if UNITY_ANDROID
using Stores;
#endif

namespace Zenletia.Game
{
	public partial class GameManager : MonoBehaviour, InfiniteBlocks.IGameManagerHelper
	{
		private void ResetBlinkBlockAnim()
		{
			for( int i = 0; i < blinkBlockList.Count; i++ ) {
				GameObject blockSprite = blinkBlockList[i].GetComponent<Block>().spImage.gameObject;
				if( blockSprite.GetComponent<TweenAlpha>() ) {
					blockSprite.GetComponent<UISprite>().alpha = 1f;
					Destroy( blockSprite.GetComponent<TweenAlpha>() );
				}
			}
		}

		public void MakeBlinkBlocksBlinded(bool first)
		{
			if (blinkBlockList != null && gridItem)
				blinkBlockList.ForEach(go =>
					{
						var block = go.GetComponent<Block>();
						if (block)
							block.MakeBlinkBlocksBlinded(first);
					});
		}

		public void ResetBlinkBlock( bool isAutoStart = true ) {
			StopBlinkBlockAnim( true );
			ResetBlinkBlockAnim();
			if( isAutoStart ) {
				SetBlinkBlock();
			}
		}

		IEnumerator PlayBlinkBlockAnim() {
			int index = 0;
			while( true ) {
				if( blinkBlockList.Count > 0 ) {
					if( index == 0 || index >= blinkBlockList.Count ) {
						index = 0;
						blinkBlockList = GetRandomList( blinkBlockList );
					}
					if( blinkBlockList[ index ].activeSelf ) {
						GameObject blockSprite = blinkBlockList[ index ].GetComponent<Block>().spImage.gameObject;
						TweenAlpha tween = blockSprite.AddComponent<TweenAlpha>();
						tween.from = 1;
						tween.to = 0;
						tween.duration = 1.1f / blinkBlockBoost;
						tween.method = UITweener.Method.EaseOut;
						tween.PlayForward();
						EventDelegate.Add( tween.onFinished, delegate {
							Destroy( tween );
							TweenAlpha tween2 = blockSprite.AddComponent<TweenAlpha>();
							tween2.from = 0;
							tween2.to = 1;
							tween2.duration = 1.1f / blinkBlockBoost;
							tween2.method = UITweener.Method.EaseIn;
							tween2.PlayForward();
							EventDelegate.Add( tween2.onFinished, delegate {
								Destroy( tween2 );
							} );
						} );
					} else {
						if( blinkBlockList[ index ] != originblockScale ) {
							blinkBlockList.Remove( blinkBlockList[ index ] );
						}
					}
					index++;
				} else {
					break;
				}
				yield return new WaitForSeconds( 2.7f / blinkBlockBoost );
			}
		}

		public void OnPressBlock(GameObject go)
		{
			DisableBlockTouch();
			isRemovable = false;
			isDestroyHintBlock = false;
			isDestroyHammerBlock = false;

			selectedNotMatchedBlock = null;
			pressedBlock = go;
			go.SetActive(false);//터치한 것들만 비활성화 시킨다.

			IsAvailablePressedItemsOrPause();
			StartCoroutine("ReleasePressedItemsOrPause");

			SingletonGameobject<AutoHint>.instance.ResetFreeHint();

			GameObject hintBlock = null;
			if (SingletonGameobject<ManualHint>.instance.isHintMode)
			{
				var blockA = SingletonGameobject<ManualHint>.instance.hintBlocks [0];
				var blockB = SingletonGameobject<ManualHint>.instance.hintBlocks [1];
				if (go == blockA)
					hintBlock = blockB;
				if (go == blockB)
					hintBlock = blockA;
			}
			if (SingletonGameobject<AutoHint>.instance.isPayHintMode)
			{
				var blockA = SingletonGameobject<AutoHint>.instance.autoHintBlock [0];
				var blockB = SingletonGameobject<AutoHint>.instance.autoHintBlock [1];

				if (go == blockA)
					hintBlock = blockB;
				if (go == blockB)
					hintBlock = blockA;
			}

			if( combo >= MAX_COMBO || isHammerMode || hintBlock != null ) {
				SoundManager.instance.PlaySound("item_hammer_use");
				ClearSelectedBlockStack();
				if ( isMaxComboByHammer ) {
					ResetCombo();
					RemoveBlocksUnconditionally( go, hintBlock );
					isMaxComboByHammer = false;
				} else if( isHammerMode || hintBlock != null ) {
					ManageCombo( go, delegate {
						RemoveBlocksUnconditionally( go, hintBlock );
					});
				}
				if( !isDestroyHintBlock ) {
					ReleaseHint();
				}
				if( !isDestroyHammerBlock && !isMaxComboByHammer && !IsFeverMode ) {
					ReleaseHammerMode();
				}
			} else {
				Block preBlock = null;
				Block curBlock = null;
				if( selectedBlockList.Count > 0 ) {
					preBlock = selectedBlockList[ selectedBlockList.Count -1 ].GetComponent<Block>();
				}

				if( preBlock != null && preBlock.gameObject != go ) {
					curBlock = go.GetComponent<Block>();
					isRemovable = logicManager.IsMatch( preBlock.x, preBlock.y, preBlock.z, curBlock.x, curBlock.y, curBlock.z );

					if( isRemovable ) {		// 매칭되는 블럭
						List<int[]> foldingPoint = logicManager.foldingPoint;
						int num = 0;
						if ( foldingPoint != null ) {
							num = foldingPoint.Count;
						}
						int[,] endPoints = new int[num + 2, 3];
						endPoints [0, 0] = preBlock.x;
						endPoints [0, 1] = preBlock.y;
						endPoints [0, 2] = preBlock.z;

						if ( foldingPoint != null ) {
							for ( int i = 0 ; i < foldingPoint.Count ; i++ ) {
								endPoints [i + 1, 0] = foldingPoint [i] [0];
								endPoints [i + 1, 1] = foldingPoint [i] [1];
								endPoints [i + 1, 2] = foldingPoint [i] [2];
							}
						}

						endPoints [endPoints.GetLength (0) - 1, 0] = curBlock.x;
						endPoints [endPoints.GetLength (0) - 1, 1] = curBlock.y;
						endPoints [endPoints.GetLength (0) - 1, 2] = curBlock.z;

						if (MapData.instance.GetIsBeginner()) {
							DisableTouch ();
							go.SetActive (true);
							ClearSelectedBlockStack ();
						}
						if (logicManager.IsDestinyBlock (preBlock.shape) || logicManager.IsMoleBlock (preBlock.shape)) {
							endPoints = new int[0, 0];
						}
						ClearSelectedBlockStack();
						ReadyToRemoveBlocks( preBlock, curBlock );
						StartCoroutine (screenCamera.GetComponent<LineDraw> ().DrawLines (endPoints, delegate () {
							ManageCombo (curBlock.gameObject, delegate () {
								RemoveBlocks (preBlock.gameObject, curBlock.gameObject);
								if (MapData.instance.GetIsBeginner()) {
									EnableTouch ();
								}
							});
						}));
						MatchedBlockAnim( go );


					} else {
						selectedNotMatchedBlock = preBlock;
						ScaledBlockAnim(go);
					}

				} else {
					ScaledBlockAnim(go);
				}
			}
		}

		public void OnReleaseBlock(GameObject go)
		{
			Block block = go.GetComponent<Block>();

			if (isRemovable || logicManager.IsBlank( logicManager.GetBlockShape( block.x, block.y, block.z) ) ) {		// 매칭이 되었으면 블럭을 다시 활성화 시키지 않는다.
				EnableBlockTouch();
			} else {// 비매칭 블럭의 경우 터치 시작
				go.SetActive(true);//풀어진 것들만 다시 활성화 시킨다.
				ClearSelectedBlockStack();
				selectedBlockList.Add(go);
				SelectedBlockAnim( go, delegate() {
					StartCoroutine(NotMatchedBlockAnim(selectedNotMatchedBlock, go.GetComponent<Block>()));
				});
			}
		}

		private void RemoveBlock(GameObject go, bool first = true)
		{
			Block block = go.GetComponent<Block>();
			StartCoroutine(DestroyBlockAnim(go, first));
			logicManager.RemoveBlock(block.x, block.y, block.z);
		}


		public void RemoveBlocks(Block block1, Block block2, bool postpone = false, bool moveTutu = true, bool noneOrLastMissile = true, bool removeByMissile = false, bool hintUsed = false)
		{
			bool isFreeCondition = true;

			if (block1 == null || block2 == null) {
				return;
			}
			block1.Kill( false, block2 );
			block2.Kill( true, block1 );

			CheckRankingMissionBlockColor( block1 );

			if( !logicManager.IsNpcBlock( block1.shape ) && !logicManager.IsPvpNpcBlock( block1.shape ) && !logicManager.IsRunAwayNpcBlock( block1.shape ) && !logicManager.IsJellyBlock(block1.shape) ) {
				ManageRemovedBlocks();
			}

			if( logicManager.IsMissionBlock( block1.shape ) ) {
				RemoveBlock( block1.gameObject );
				RemoveBlock( block2.gameObject );
				SingletonGameobject<BlockMissoinController>.instance.RemoveBlock( block1.gameObject );
				SingletonGameobject<BlockMissoinController>.instance.RemoveBlock( block2.gameObject );
				if( SingletonGameobject<BlockMissoinController>.instance.IsClearMissionBlock() ) {
					ResetBlockStatus();
					Clear();
					return; // clear 상태시 다음 코드 수행 x
				}
			}

			bool[] jellyBlock = new bool[] { logicManager.IsJellyBlock( block1.shape ), logicManager.IsJellyBlock( block2.shape ) };
			StartCoroutine( DestroyBlockAnim( block1.gameObject ) );
			StartCoroutine( DestroyBlockAnim( block2.gameObject, false ) );

			RemoveSpecialBlockBeforeGameLogic( block1, block2 );

			bool totallyDestroyed = false;
			if( logicManager.IsRunAwayNpcBlock( block1.shape ) ) {
				totallyDestroyed = block1.GetComponent<BlockNpcRunAway>().IsTotallyDestroyedBlock();
			}
			logicManager.RemoveBlocks( block1.x, block1.y, block1.z, block2.x, block2.y, block2.z, totallyDestroyed, postpone, moveTutu, SingletonGameobject<BlockGearController>.instance.IsExistGearBlock() );
			if( noneOrLastMissile ) {
				SingletonGameobject<BlockGearController>.instance.Rotate();
			}
			RemoveSpecialBlock( block1.gameObject, block2.gameObject, jellyBlock, moveTutu );

			CheckStageStatus();
			RefreshBlockSpaceWarning();

			if (onRemoveBlocks != null)
			{
				var itemType = BlockItem.ItemType.NONE;

				var isHammerMode = this.isHammerMode && isFreeHammer != isFreeCondition;
				var comboCount = combo;
				if (isHammerMode && combo == 0 && isMaxComboByHammer)
					isHammerMode = false;
				
				if (isHammerMode)
					itemType = BlockItem.ItemType.HAMMER;
				else if (hintUsed)
					itemType = BlockItem.ItemType.HINT;
				else if (removeByMissile)
					itemType = BlockItem.ItemType.BOMB;



				onRemoveBlocks(block1, comboCount, itemType);
			}


		}

		private void RemoveBlocks( GameObject go1, GameObject go2 )
		{
			if( ZenleTiaUtils.IsBonusIngame() )	ShowBonusEffect( go1, go2 );

			Block block1 = go1.GetComponent<Block>();
			Block block2 = go2.GetComponent<Block>();

			bool isHintUsed = SingletonGameobject<ManualHint>.instance.isHintMode;
			ReleaseHint();
			RemoveBlocks( block1, block2, false, true, true, false, isHintUsed );			
			
		}

		private void ReadyToRemoveBlocks( Block block1, Block block2 )
		{
			if (block1 != null)
			{
				block1.IsReadyToDead = true;
			}

			if (block2 != null)
			{
				block2.IsReadyToDead = true;
			}
		}

		public void RemoveBlocksUnconditionally( GameObject go1, GameObject hintBlock, bool shakeScreen = true ) {
			Block block1 = go1.GetComponent<Block>();
			if( logicManager.IsBlank( block1.shape ) ) return;   // 망치질로 화면모드 삭제 할 때 블랭크 서치대상에 잘못 잡혔을 경우

			GameObject go2;
			if( hintBlock != null ) {
				go2 = hintBlock;
			} else {
				int[] another = new int[ 3 ];
				another = logicManager.GetHammer( block1, block1.x, block1.y, block1.z );
				if( another == null ) return;	// 망치질 가능한 블럭이 없을 경우
				go2 =  gridItem.GetGameObjectByPos( another[ 0 ], another[ 1 ], another[ 2 ] );

				Block block2 = go2.GetComponent<Block>();
				if (!logicManager.IsJellyBlock( block1.shape ) && logicManager.IsJellyBlock( block2.shape ) ) {
					GameObject go3;
					int[] another2 = new int[ 3 ];
					another2 = logicManager.GetHammer( block2, block2.x, block2.y, block2.z );
					go3 =  gridItem.GetGameObjectByPos( another2[ 0 ], another2[ 1 ], another2[ 2 ] );
					RemoveBlocks( go2, go3 );
				}
			}

			RemoveBlocks( go1, go2 );
			if( shakeScreen ) {
				StartCoroutine(ShakeScreen());
			}
		}

		private void RemoveSpecialBlockBeforeGameLogic( Block block1, Block block2 )
		{
			if (block1 == null) {
				return;
			}
			if( logicManager.IsKeyBlock( block1.shape ) ) {
				RemoveKey( block1.gameObject );
				SetMissionRankingMissions( RankingMissionType.KEY_BLOCK_CLEAR );
			} else if( logicManager.IsRunAwayNpcBlock( block1.shape ) ) {
				block1.GetComponent<BlockNpcRunAway>().ChangeStatus();
				block2.GetComponent<BlockNpcRunAway>().ChangeStatus();
			}
		}

		private void RemoveSpecialBlock( GameObject go1, GameObject go2, bool[] jellyBlock, bool moveTutu = true )
		{
			Block block1 = go1.GetComponent<Block>();
			Block block2 = go2.GetComponent<Block>();
			if( logicManager.IsNpcBlock( block1.shape ) ) {
				DestroyNpcBlock( BlockNpc.NpcType.NORMAL, true );
			} else if( logicManager.IsRunAwayNpcBlock( block1.shape ) ) {
				DestroyNpcBlock( BlockNpc.NpcType.RUNAWAY, moveTutu );
			} else if( moveTutu ) {
				MoveNpcBlock();
			}

			if( logicManager.IsBlinkBlock( block1.shape ) || logicManager.IsBlinkBlock( block2.shape ) ) {
				int num = blinkBlockList.Count;
				if( jellyBlock[ 0 ] && logicManager.IsBlinkBlock( block1.shape ) ) {
					if( !blinkBlockList.Contains( go1 ) ) {
						blinkBlockList.Add( go1 );
					}
				} else {
					if( blinkBlockList.Contains( go1 ) ) {
						blinkBlockList.Remove( go1 );
					}
				}
				if( jellyBlock[ 1 ] && logicManager.IsBlinkBlock( block2.shape ) ) {
					if( !blinkBlockList.Contains( go2 ) ) {
						blinkBlockList.Add( go2 );
					}
				} else {
					if( blinkBlockList.Contains( go2 ) ) {
						blinkBlockList.Remove( go2 );
					}
				}
				int addnum = blinkBlockList.Count;
				if( num == 0 && addnum > 0 ) {
					ResetBlinkBlock();
				}
			} else if( logicManager.IsCoinBlock( block1.shape ) ||
				logicManager.IsCoinPetBlock( block1.shape ) ||
				logicManager.IsCoinTreasureBlock( block1.shape ) ||
				logicManager.IsCoinSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Coin" );
			} else if( logicManager.IsScoreBlock( block1.shape ) ||
				logicManager.IsScorePetBlock( block1.shape ) ||
				logicManager.IsScoreTreasureBlock( block1.shape ) ||
				logicManager.IsScoreSpinBlock( block1.shape ) ){
				ShowSpBlockText( go1, "Score" );
			} else if( logicManager.IsTimeBlock( block1.shape ) ||
				logicManager.IsTimeSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Time" );
				if( ZenleTiaUtils.IsBossIngame() ) {
					bossGameManager.AttackToTutu( "FREEZE", 2f );
				} else {
					timeManager.ExtendTime( 2f );
				}
			} else if( logicManager.IsTimePetBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Time" );
				if( ZenleTiaUtils.IsBossIngame() ) {
					bossGameManager.AttackToTutu( "FREEZE", extendTimeByTimeBlock );
				} else {
					timeManager.ExtendTime( extendTimeByTimeBlock );
				}
			} else if( logicManager.IsTimeDestinyBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Time" );
				if( ZenleTiaUtils.IsBossIngame() ) {
					bossGameManager.AttackToTutu( "FREEZE", 1f );
				} else {
					timeManager.ExtendTime( 1f );
				}
			} else if( logicManager.IsTimeTreasureBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Time" );
				if( ZenleTiaUtils.IsBossIngame() ) {
					bossGameManager.AttackToTutu( "FREEZE", extendTimeByTreasure );
				} else {
					timeManager.ExtendTime( extendTimeByTreasure );
				}
			} else if( logicManager.IsHintBlock( block1.shape ) ||
						logicManager.IsHintSpinBlock( block1.shape ) ||
						logicManager.IsHintPetBlock( block1.shape ) ||
						logicManager.IsPvpHintBlock( block1.shape ) ||
						logicManager.IsCollaboHintBlock( block1.shape ) ||
						logicManager.IsHintDestinyBlock( block1.shape )) {
				ShowSpBlockText( go1, "Hint" );
				UseFreeHint();
				isDestroyHintBlock = true;
			} else if( logicManager.IsShuffleBlock( block1.shape ) ||
				logicManager.IsShuffleSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Shuffle" );
				UseFreeShuffle( true );
			} else if( logicManager.IsHammerBlock( block1.shape ) ||
						logicManager.IsHammerSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Hammer" );
				UseFreeHammer();
				isDestroyHammerBlock = true;
			} else if( logicManager.IsExpBlock( block1.shape ) ||
				logicManager.IsExpSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Exp" );
				removedExpBlockCount++;
			} else if( logicManager.IsPvpExpBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Exp" );
				removedExpBlockCount++;
				GetComponent<BattleGameManager>().SetClientState( removedExpBlockCount, removedTreasureExpBlockCount );
			} else if( logicManager.IsExpTreasureBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Exp" );
				removedTreasureExpBlockCount++;
				GetComponent<BattleGameManager>().SetClientState( removedExpBlockCount, removedTreasureExpBlockCount );
			} else if( logicManager.IsNumberBlock( block1.shape ) ) {
				RemoveNumber();
				SetMissionRankingMissions( RankingMissionType.NUMBER_BLOCK_CLEAR );
			} else if( logicManager.IsDestinyBlock( block1.shape ) && block1.destinyBlock ) {
				BlockDestiny destinyFromObject = block1.destinyBlock.GetComponent<BlockDestiny>();
				Dictionary<GameLogic.Blocks, int> createBlockSet = destinyFromObject.GetCreateBlockSet();
				List<GameObject> removedWithDrawBlocks = new List<GameObject>();
				foreach (KeyValuePair<GameLogic.Blocks, int> pair in createBlockSet) {
					GameObject[] arrayedBlocks = logicManager.CreateBlocks(pair.Key, pair.Value);
					if( arrayedBlocks != null && arrayedBlocks.Length > 0 ) {
						removedWithDrawBlocks.AddRange( arrayedBlocks );
						generatedBlockPairCount += arrayedBlocks.Length / 2;
					}

					if (pair.Key.Equals(GameLogic.Blocks.TIME)) {
						extendTimeByTimeBlock = Mathf.Max(extendTimeByTimeBlock, 1f);
					}
				}
				if( removedWithDrawBlocks.Count > 0) {
					IsMapLocked = true;
					GameObject destinyCreateEffect_prefab = AssetBundleManager.instance.LoadFrom<GameObject>( "ingame", "BlockDestinyCreateEffect" );
					BlockDestiny.DestinyBlockSetInfo effectInfo =  destinyFromObject.GetDestinyBlockSetInfo();
					string createSoundFileName = effectInfo.createSoundfileName;
					foreach( GameObject block_ in removedWithDrawBlocks ) {
						GameObject destinyCreateEffect = NGUITools.AddChild( block_.transform.parent.gameObject, destinyCreateEffect_prefab );
						destinyCreateEffect.transform.localPosition = block_.transform.localPosition;
						BlockDestinyCreateEffect destinyCreateEffect_script = destinyCreateEffect.GetComponent<BlockDestinyCreateEffect>();
						destinyCreateEffect_script.Initialize( block_, createSoundFileName, effectInfo.category == BlockDestiny.BlockCategory.GOOD_BLOCK );
						Block blockScript = block_.GetComponent<Block>();
						if( blockScript ) {
							blockScript.SetTemporaryDisabledTime(0.4f);
						}
						destinyCreateEffect.SetActive( true );
						createSoundFileName = null;
					}
					SingletonGameobject<BlockGearController>.instance.SetBlockGroup();
					SingletonGameobject<BlockGearController>.instance.SetBlockPosition();
					Invoke("UnlockMap", 1.0f);
				}
				ResetBlinkBlock();
				if( ZenleTiaUtils.IsBossIngame() ) {
					bossGameManager.ResetZenletiaPosition( removedWithDrawBlocks.Count );
				}
			} else if( logicManager.IsHeartBlock( block1.shape ) ||
				logicManager.IsHeartTreasureBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Heart" );
				clearHeartBlockCount++;
			} else if( logicManager.IsHeartSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Heart" );
				clearSpinHeartBlockCount++;
			} else if( logicManager.IsSpadeBlock( block1.shape ) ||
				logicManager.IsSpadeTreasureBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Spade" );
				clearSpadeBlockCount++;
			} else if( logicManager.IsSpadeSpinBlock( block1.shape ) ) {
				ShowSpBlockText( go1, "Spade" );
				clearSpinSpadeBlockCount++;
			} else if( logicManager.IsGoldBarBlock( block1.shape ) ) {
				clearGoldbarBlockCount++;
			} else if( logicManager.IsBossBlock( block1.shape ) ) {
				bossGameManager.AttackToTutu( "STUN", 2f );
			} else if( logicManager.IsMedalBlock( block1.shape ) ) {
				if( ZenleTiaUtils.IsFirstPlayStage() ) {
					ShowSpBlockText( go1, "Medal3" );
					SoundManager.instance.PlaySound( "medal_block_remove_02" );
				} else {
					ShowSpBlockText( go1, "Medal1" );
					SoundManager.instance.PlaySound( "medal_block_remove_01" );
				}

			} else if( logicManager.IsFirecrackerBlock( block1.shape ) ) {
				SingletonGameobject<FirecrackerController>.instance.RemoveBlock( block1.gameObject, blinkBlockList, FirecrackerController.BlockType.NORMAL );
			} else if( logicManager.IsFirecrackerSpinBlock( block1.shape ) ) {
				SingletonGameobject<FirecrackerController>.instance.RemoveBlock( block1.gameObject, blinkBlockList, FirecrackerController.BlockType.SPIN );
			} else if( logicManager.IsQuestionBlock( block1.shape ) || logicManager.IsQuestionBlock( block2.shape ) ) {
				SetMissionRankingMissions( RankingMissionType.QUESTION_BLOCK_CLEAR );
			} else if( logicManager.IsAlphabetBlock(block1.shape) ) {
				SingletonGameobject<BlockCollectionController>.instance.RemoveBlock( block1.gameObject,block2.gameObject,footer );
			} else if( logicManager.IsExclamationMarkBlock( block1.shape ) ) {
				SingletonGameobject<BlockExclamationMarkController>.instance.RemoveBlock( BlockExclamationMarkController.BlockType.NORMAL );
			} else if( logicManager.IsSpiritFeedBlock( block1.shape ) ) {
				SingletonGameobject<BlockSpiritFeedController>.instance.RemoveBlock( block1.gameObject, block2.gameObject, footer );
			}  else if( logicManager.IsExclamationMarkSpinBlock( block1.shape ) ) {
				SingletonGameobject<BlockExclamationMarkController>.instance.RemoveBlock( BlockExclamationMarkController.BlockType.SPIN );
			} else if( logicManager.IsStopBlock( block1.shape ) ) {
				SingletonGameobject<BlockSpinStopController>.instance.RemoveStopBlock();
			}
		}

		private void RemoveBlocksByAutoTimer( GameObject[] blocks ) {
			foreach( GameObject block in blocks ) {
				RemoveBlock( block, false );
			}
			if( blocks.Length % 2 != 0) {
				TLog.LogWarning( "auto remove block count is not even.... count: ", blocks.Length.ToString() );
			}
			for( int i = 0; i < blocks.Length / 2; i++ ) {
				ManageRemovedBlocks();
			}
			ResetBlockStatus();
			RefreshBlockSpaceWarning();
		}

		private void UnlockMap() {
			IsMapLocked = false;
			CheckStageStatus();
		}

		private void RemoveKey( GameObject go )
		{
			int key = logicManager.GetLockBlock( go.GetComponent<Block>().shape );
			int shape;
			for( int z = 0; z < MapData.instance.NUM_DEPTH; z++ ) {
				for( int row = 0; row < MapData.instance.NUM_ROW; row++ ) {
					for( int col = 0; col < MapData.instance.NUM_COL; col++ ) {
						shape = logicManager.GetBlockShape(col, row, z);
						if( !logicManager.IsBlank( shape ) ) {
							if( key == shape ) {
								RemoveBlock( gridItem.GetGameObjectByPos( col, row, z ) );
							}
						}
					}
				}
			}
		}

		private void RemoveNumber()
		{
			int[,] numbers = logicManager.GetNextNumberBlock();
			if( numbers != null ) {
				for( int i = 0; i < numbers.GetLength( 0 ); i++ ) {
					GameObject go = gridItem.GetGameObjectByPos( numbers[ i, 0 ], numbers[ i, 1 ], numbers[ i, 2 ] );
					
					gridItem.SetImage( go );
				}
			}
		}

		public void DoShakeScreen()
		{
			StartCoroutine(ShakeScreen());
		}

		public void DoPowerShakeScreen()
		{
			StartCoroutine(PowerShakeScreen());
		}

		IEnumerator PowerShakeScreen()
		{
			if (_isShaking)
				yield break;

			_isShaking = true;

			GameObject camera = GameObject.Find("UI Root/Camera");
			TweenPosition tp = camera.AddComponent<TweenPosition>();
			tp.from = new Vector3(-15, 0, 0);
			tp.to = new Vector3(15 ,0, 0 );
			tp.style = UITweener.Style.PingPong;
			tp.duration = 0.05f;
			tp.PlayForward();

			float shakeTime = 15;
			while (shakeTime >= 0) {
				tp.from = new Vector3(-shakeTime, 0, 0);
				tp.to = new Vector3(shakeTime ,0, 0 );
				shakeTime -= 3;
				yield return new WaitForSeconds(0.1f);
			}
			Destroy(tp);
			camera.transform.localPosition = Vector3.zero;
			_isShaking = false;
		}

		IEnumerator ShakeScreen()
		{
			if (_isShaking)
				yield break;
			_isShaking = true;

			GameObject camera = GameObject.Find("UI Root/Camera");
			TweenPosition tp = camera.AddComponent<TweenPosition>();
			tp.from = new Vector3(-10, 0, 0);
			tp.to = new Vector3(10 ,0, 0 );
			tp.style = UITweener.Style.PingPong;
			tp.duration = 0.05f;
			tp.PlayForward();
			yield return new WaitForSeconds(0.2f);
			Destroy(tp);
			camera.transform.localPosition = Vector3.zero;
			_isShaking = false;
		}
	}
}
