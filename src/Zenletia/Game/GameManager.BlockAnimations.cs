/*
 * Gives the board its visual and audio feedback when blocks are selected, matched, rejected or
 * destroyed, and tracks combos and the hammer, shuffle and hurry-up states. Reusable effect
 * objects sit in pools (blockScale, blockBorder, blockDestroy, bonusEffect), and each pool is
 * walked by an index that wraps around, so a new effect may reuse the oldest slot. ScaledBlockAnim
 * and SelectedBlockAnim record what they change in the selectedXxx fields, and
 * ClearSelectedBlockStack undoes all of it and turns block touch back on. ManageCombo counts
 * removals that fall within a time window, and that count drives the combo sound, the popup,
 * mission counters and hammer mode. FlipBlock saves bomb timers before a forward flip so
 * GetBombBlockTime can report them later.
 */
#pragma warning disable 0618
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Server;
using Zenletia.Model;
using MissionElementStatus = Zenletia.Support.MissionStatus.MissionElementStatus;
using Zenletia.Support;
using static Zenletia.Game.InfiniteBlocks;

namespace Zenletia.Game
{
	public partial class GameManager : MonoBehaviour, IGameManagerHelper
	{

        public void ClearSelectedBlockStack()
        {
            // Hides every pooled enlarged copy, whichever block it was showing, so the reset works
            // no matter how many selections happened.
            if (blockScale != null)
            {
                for (int i = 0; i < blockScale.Length; ++i)
                {
                    blockScale[i].SetActive(false);
                }
            }
            if (blockBorder != null)
            {
                for (int i = 0; i < blockBorder.Length; ++i)
                {
                    // Border3 is the flashing child that BorderAnim turns on. Hiding the parent
                    // also ends that coroutine at its next check, because it stops once the border
                    // is inactive.
                    blockBorder[i].SetActive(false);
                    blockBorder[i].transform.Find("Border3").gameObject.SetActive(false);
                }
            }
            // Mole blocks were pressed instead of enlarged, so they are deselected here. The hint
            // flag is cleared on every selected block so a hint does not outlast the selection.
            selectedBlockList.ForEach(go => {
                Block block = go.GetComponent<Block>();
                if (block)
                {
                    if (block.moleBlock != null)
                    {
                        block.moleBlock.Deselect();
                    }
                    block.isHint = false;
                }
            });
            selectedBlockList.Clear();

            // Shows the touched block again unless it was destroyed in the meantime, so a block
            // removed by a match is not revived.
            if (touchBlock != null && !touchBlock.GetComponent<Block>().IsDead)
            {
                touchBlock.SetActive(true);
            }
            touchBlock = null;
            isPressed = false;

            // Question blocks had their special image and frame released when selected, so both
            // are put back before the list is emptied.
            for (int i = 0; i < selectedQuestionBlock.Count; ++i)
            {
                gridItem.SetSpecialFrame(selectedQuestionBlock[i]);
                selectedQuestionBlock[i].GetComponent<Block>().SetSpecialImage();
            }
            selectedQuestionBlock.Clear();

            // Each enlarged overlay is returned to its grid spot, which is the block's local
            // position plus the floor offset for its depth z. The same position formula is used
            // wherever a block's screen spot is needed.
            if (selectedBonusBlock != null)
            {
                int[] pos = gridItem.GetFloorPosition(selectedBonusBlock.GetComponent<Block>().z);
                selectedBonusBlock.GetComponent<Block>().bonusBlock.GetComponent<BlockBonus>().RestoreScale(selectedBonusBlock, new Vector3(selectedBonusBlock.transform.localPosition.x + pos[0], selectedBonusBlock.transform.localPosition.y + pos[1], 0));
                selectedBonusBlock = null;
            }
            if (selectedItemBlock != null)
            {
                int[] pos = gridItem.GetFloorPosition(selectedItemBlock.GetComponent<Block>().z);
                selectedItemBlock.GetComponent<Block>().itemBlock.GetComponent<BlockItem>().RestoreScale(selectedItemBlock, new Vector3(selectedItemBlock.transform.localPosition.x + pos[0], selectedItemBlock.transform.localPosition.y + pos[1], 0));
                selectedItemBlock = null;
            }
            if (selectedBombBlock != null)
            {
                int[] pos = gridItem.GetFloorPosition(selectedBombBlock.GetComponent<Block>().z);
                selectedBombBlock.GetComponent<Block>().bombBlock.GetComponent<BlockBomb>().RestoreScale(selectedBombBlock, new Vector3(selectedBombBlock.transform.localPosition.x + pos[0], selectedBombBlock.transform.localPosition.y + pos[1], 0));
                selectedBombBlock = null;
            }
            if (selectedDestinyBlock != null)
            {
                int[] pos = gridItem.GetFloorPosition(selectedDestinyBlock.GetComponent<Block>().z);
                selectedDestinyBlock.GetComponent<Block>().destinyBlock.GetComponent<BlockDestiny>().RestoreScale(selectedDestinyBlock, new Vector3(selectedDestinyBlock.transform.localPosition.x + pos[0], selectedDestinyBlock.transform.localPosition.y + pos[1], 0));
                selectedDestinyBlock = null;
            }
            if (selectedTreasureBlock != null)
            {
                int[] pos = gridItem.GetFloorPosition(selectedTreasureBlock.GetComponent<Block>().z);
                selectedTreasureBlock.GetComponent<Block>().treasureBlock.GetComponent<BlockTreasure>().RestoreScale(selectedTreasureBlock, new Vector3(selectedTreasureBlock.transform.localPosition.x + pos[0], selectedTreasureBlock.transform.localPosition.y + pos[1], 0));
                selectedTreasureBlock = null;
            }
            // Ends with touch enabled, so after any call the board accepts input again with
            // nothing selected.
            originblockScale = null;
            EnableBlockTouch();
        }

        /// <summary>
        /// Mole blocks only play their pressed state. Every other block gets an enlarged copy from
        /// the blockScale pool, drawn 120 units above the block.
        /// </summary>
        private void ScaledBlockAnim(GameObject go)
        {
            Block block = go.GetComponent<Block>();
            if (block)
            {
                if (block.moleBlock != null)
                {
                    block.moleBlock.PressBlock(true);
                }
                else
                {
                    // Remembers the enlarged block and, further down, which overlay kind it
                    // carries, so ClearSelectedBlockStack can undo exactly these changes.
                    originblockScale = go;
                    gridItem.SetScaledImage(blockScale[blockScaleIndex], go);

                    int[] pos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
                    blockScale[blockScaleIndex].transform.localPosition = go.transform.localPosition + new Vector3(pos[0], pos[1] + 120.0f, 0);
                    blockScale[blockScaleIndex].SetActive(true);
                    // A block can carry several overlays, and each one found is scaled onto the
                    // same pooled copy and recorded in its own field.
                    if (block.bonusBlock != null)
                    {
                        block.bonusBlock.GetComponent<BlockBonus>().Scale(blockScale[blockScaleIndex]);
                        selectedBonusBlock = go;
                    }
                    if (block.itemBlock != null)
                    {
                        block.itemBlock.GetComponent<BlockItem>().Scale(blockScale[blockScaleIndex]);
                        selectedItemBlock = go;
                    }
                    if (block.bombBlock != null)
                    {
                        block.bombBlock.GetComponent<BlockBomb>().Scale(blockScale[blockScaleIndex]);
                        selectedBombBlock = go;
                    }
                    if (block.destinyBlock)
                    {
                        block.destinyBlock.GetComponent<BlockDestiny>().Scale(blockScale[blockScaleIndex]);
                        selectedDestinyBlock = go;
                    }
                    if (block.treasureBlock)
                    {
                        block.treasureBlock.GetComponent<BlockTreasure>().Scale(blockScale[blockScaleIndex]);
                        selectedTreasureBlock = go;
                    }
                    // Advances the pool slot with wraparound. With 2 copies, selections use slots
                    // 0, 1, 0 and so on, so a third selection reuses the first copy.
                    blockScaleIndex = (blockScaleIndex + 1) % blockScale.Length;
                }
            }
        }

        /// <summary>
        /// Puts a pooled border over the chosen block, restarts its scale tween and starts the
        /// flashing loop. It then runs the caller's action and re-enables touch before doing the
        /// per-kind work on the block.
        /// </summary>
        private void SelectedBlockAnim(GameObject go, Action action)
        {
            int[] pos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
            blockBorder[blockBorderIndex].transform.localPosition = new Vector3(go.transform.localPosition.x + pos[0], go.transform.localPosition.y + pos[1], 0);
            blockBorder[blockBorderIndex].SetActive(true);
            blockBorder[blockBorderIndex].GetComponent<TweenScale>().ResetToBeginning();
            blockBorder[blockBorderIndex].GetComponent<TweenScale>().PlayForward();
            StartCoroutine(BorderAnim(blockBorder[blockBorderIndex]));
            // Advances the border pool slot with wraparound, the same way as blockScaleIndex.
            blockBorderIndex = (blockBorderIndex + 1) % blockBorder.Length;

            if (action != null)
            {
                action();
            }
                
            // Touch comes back right after the action runs, so that action can finish its work
            // while input is still blocked.
            EnableBlockTouch();

            Block block = go.GetComponent<Block>();
            if (block)
            {
                int shape = block.shape;
                // A selected question block shows its plain form and is added to
                // selectedQuestionBlock, so ClearSelectedBlockStack can restore its special image
                // and frame.
                if ( logicManager.IsQuestionBlock(shape) )
                {
                    go.GetComponent<Block>().ReleaseSpecialImage();
                    gridItem.ReleaseSpecialFrame(go);
                }
                if (logicManager.IsQuestionBlock(shape) )
                {
                    selectedQuestionBlock.Add(go);
                }
                if (block.moleBlock != null)
                {
                    block.moleBlock.PressBlock(false);
                }
            }
        }

        /// <summary>
        /// On beginner maps nothing is hidden. Otherwise the coin-style bonus overlay is hidden as
        /// soon as the block is matched.
        /// </summary>
        private void MatchedBlockAnim(GameObject go)
        {
            if(MapData.instance.GetIsBeginner())
            {
                return;
            }
            if (go.GetComponent<Block>().bonusBlock != null)
            {
                go.GetComponent<Block>().bonusBlock.SetActive(false);
            }
        }

        /// <summary>
        /// Shakes two blocks for 0.2 seconds, but only while a mismatched pair is being tracked and
        /// the two blocks count as the same shape. Any earlier shake is stopped first so its tweens
        /// and positions are cleaned up before the arrays are replaced.
        /// </summary>
        private IEnumerator NotMatchedBlockAnim(Block block1, Block block2)
        {
            if(selectedNotMatchedBlock != null && logicManager.IsSameShapeBlock(block1, block2))
            {
                StopNotMatchedBlockAnim();
                StartNotMatchedBlockAnim(block1, block2);
                yield return new WaitForSeconds(0.2f);
                StopNotMatchedBlockAnim();
            }
        }

        /// <summary>
        /// Collects each block with all its overlay objects so they shake together. A null block
        /// adds nothing to the list.
        /// </summary>
        private void StartNotMatchedBlockAnim(Block block1, Block block2)
        {
            List<GameObject> list = new List<GameObject>();
            if (block1)
            {
                list.Add(block1.gameObject);
                if (block1.bombBlock)
                {
                    list.Add(block1.bombBlock);
                }
                if (block1.bonusBlock)
                {
                    list.Add(block1.bonusBlock);
                }
                if (block1.itemBlock)
                {
                    list.Add(block1.itemBlock);
                }
                if (block1.destinyBlock)
                {
                    list.Add(block1.destinyBlock);
                }
                if (block1.treasureBlock)
                {
                    list.Add(block1.treasureBlock);
                }
            }
            if (block2)
            {
                list.Add(block2.gameObject);
                if (block2.bombBlock)
                {
                    list.Add(block2.bombBlock);
                }
                if (block2.bonusBlock)
                {
                    list.Add(block2.bonusBlock);
                }
                if (block2.itemBlock)
                {
                    list.Add(block2.itemBlock);
                }
                if (block2.destinyBlock)
                {
                    list.Add(block2.destinyBlock);
                }
                if (block2.treasureBlock)
                {
                    list.Add(block2.treasureBlock);
                }
            }
            // Saves the resting positions before any tween is added, because
            // StopNotMatchedBlockAnim puts the objects back to exactly these values.
            notMatchedBlock = list.ToArray();
            notMatchedBlockPos = new Vector3[notMatchedBlock.Length];
            for(int i = 0; i < notMatchedBlock.Length; ++i)
            {
                notMatchedBlockPos[i] = notMatchedBlock[i].transform.localPosition;
            }
            notMatchedBlockTp = new TweenPosition[notMatchedBlock.Length];
            for(int i = 0; i < notMatchedBlock.Length; ++i)
            {
                // Each object gets its own ping-pong tween around its rest point. For a block at x
                // = 100 it swings between 87 and 113, and each sweep takes 0.05 seconds.
                notMatchedBlockTp[i] = notMatchedBlock[i].AddComponent<TweenPosition>();
                notMatchedBlockTp[i].from = notMatchedBlockPos[i] + new Vector3(-13, 0, 0);
                notMatchedBlockTp[i].to = notMatchedBlockPos[i] + new Vector3(13, 0, 0);
                notMatchedBlockTp[i].duration = 0.05f;
                notMatchedBlockTp[i].style = UITweener.Style.PingPong;
                notMatchedBlockTp[i].PlayForward();
            }
        }

        /// <summary>
        /// Turns off and destroys the added tweens and snaps objects back to their saved positions.
        /// When nothing is shaking, notMatchedBlock is null and the call does nothing.
        /// </summary>
        private void StopNotMatchedBlockAnim()
        {
            if(notMatchedBlock != null)
            {
                for(int i = 0; i < notMatchedBlock.Length; ++i)
                {
                    notMatchedBlockTp[i].enabled = false;
                    Destroy(notMatchedBlockTp[i]);
                    notMatchedBlock[i].transform.localPosition = notMatchedBlockPos[i];
                }
                notMatchedBlock = null;
            }
        }

        /// <summary>
        /// Flashes the border's Border3 child every 0.2 seconds. index goes 1 to 2, then 2 to 1 and
        /// so on, so the sprite suffix alternates 2, 1, 2. The loop ends once the border is
        /// destroyed or hidden.
        /// </summary>
        private IEnumerator BorderAnim(GameObject go)
        {
            int index = 1;
            GameObject border3 = go.transform.Find("Border3").gameObject;
            border3.SetActive(true);

            while (true)
            {
                if (!go || !go.activeSelf)
                {
                    break;
                }
                index = (index % 2) + 1;
                border3.GetComponent<UISprite>().spriteName = "ef_chs_light0" + (index).ToString();
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Plays the destroy effect for one block and deactivates the block. first is passed on to
        /// Block.Destroy unchanged.
        /// </summary>
        private IEnumerator DestroyBlockAnim(GameObject go, bool first = true)
        {
            Block block = go.GetComponent<Block>();
            // Blocks with their own destroy effect skip the shared effect pool completely.
            if (block.HasSelfDestroyEffect)
            {
                go.SetActive(false);
                go.GetComponent<Block>().Destroy(first);
                yield break;
            }

            // Mission blocks wait 0.3 seconds before the effect starts.
            if(logicManager.IsMissionBlock(block.shape))
            {
                yield return new WaitForSeconds(0.3f);
            }

            // Takes the next slot of the effect pool and wraps to slot 0 once the counter reaches
            // blockDestroyMax.
            int index = blockDestroyIndex;
            if (++blockDestroyIndex >= blockDestroyMax)
            {
                blockDestroyIndex = 0;
                index = 0;
            }

            // An empty pool slot still destroys the block, just without a visual effect.
            if (blockDestroy[index] == null)
            {
                go.SetActive(false);
                go.GetComponent<Block>().Destroy(first);
                yield break;
            }

            // A slot may have been left on another atlas by an earlier effect, so Effect1Atlas is
            // put back before choosing.
            if (blockDestroy[index].GetComponent<UISprite>().atlas.name != "Effect1Atlas")
            {
                blockDestroy[index].GetComponent<UISprite>().atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("ingameblock", "Effect1Atlas");
            }

            string normalBlock = "ef_bo_0";
            string hammerBlock = "ef_ha_0";
            string comboBlock = "ef_bo_combo_0";
            string specialBlock = "ef_specialbo_0";
            string bombBlock = "sblock_09_effect_0";
            string pvpBombBlock = "effect_sblock_16_0";
            string fireworkdBlock = "ef_fireworkblokc_0";

            // Each effect is played as frames 1 through 9 of the chosen sprite prefix.
            int effectImageCount = 9;

            string blockName = normalBlock;
            string atlasName = "Effect1Atlas";
            // Effect choice is checked in this order: hammer mode, bomb overlay, pet destroy mode,
            // firecracker, special block, then normal. A bomb whose image is hidden gets the
            // Effect2Atlas variant at double scale. A normal block uses the combo effect once
            // combo is 2 or more.
            if (isHammerMode)
            {
                blockName = hammerBlock;
                blockDestroy[index].transform.localScale = new Vector3(2.0f, 2.0f, 0);
            }
            else if (go.GetComponent<Block>().bombBlock != null)
            {
                if(go.GetComponent<Block>().bombBlock.GetComponent<BlockBomb>().image.activeSelf)
                {
                    blockName = bombBlock;
                    blockDestroy[index].transform.localScale = new Vector3(1.2f, 1.2f, 0);
                }
                else
                {
                    atlasName = "Effect2Atlas";
                    blockName = pvpBombBlock;
                    blockDestroy[index].transform.localScale = new Vector3(2.0f, 2.0f, 0);
                }
            }
            else if (isDestroyByPetMode)
            {
                blockName = comboBlock;
                blockDestroy[index].transform.localScale = new Vector3(1.2f, 1.2f, 0);
            }
            else if (logicManager.IsFirecrackerBlock(block.shape) || logicManager.IsFirecrackerSpinBlock(block.shape))
            {
                atlasName = "Effect3Atlas";
                blockName = fireworkdBlock;
                blockDestroy[index].transform.localScale = new Vector3(1, 1, 0);
            }
            else if (logicManager.IsSpecialBlock(block.shape)) {
                atlasName = "Effect2Atlas";
                blockName = specialBlock;
                blockDestroy[index].transform.localScale = new Vector3(1.2f, 1.2f, 0);
            }
            else
            {
                if (combo >= 2)
                {
                    blockName = comboBlock;
                }
                blockDestroy[index].transform.localScale = new Vector3(1.2f, 1.2f, 0);
            }
            blockDestroy[index].SetActive(true);

            int[] pos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
            blockDestroy[index].transform.localPosition = new Vector3(go.transform.localPosition.x + pos[0], go.transform.localPosition.y + pos[1], 0);

            // Jelly blocks hand their destroy animation to the jelly controller. They are not
            // deactivated here, and the pooled effect only gets placed and then hidden again.
            if(logicManager.IsJellyBlock(block.shape))
            {
                SingletonGameobject<BlockJellyController>.instance.DestroyBlockAnim(go);
            }
            else
            {
                // Run-away NPC blocks keep their object active while the effect still plays on
                // their spot.
                if (!logicManager.IsRunAwayNpcBlock(block.shape))
                {
                    go.SetActive(false);
                    go.GetComponent<Block>().Destroy(first);
                }
                // Nine frames at 0.04 seconds each play for about 0.36 seconds. The atlas is set
                // again on every frame, and then the slot is hidden.
                for (int i = 1; i <= effectImageCount; ++i)
                {
                    blockDestroy[index].GetComponent<UISprite>().atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("ingameblock", atlasName);
                    blockDestroy[index].GetComponent<UISprite>().spriteName = blockName + i;
                    yield return new WaitForSeconds(0.04f);
                }
            }
            blockDestroy[index].SetActive(false);
        }

		private void ManageRemovedBlocks()
		{
			removedBlockCount++;
		}

        /// <summary>
        /// In fever mode the combo is left unchanged and no combo feedback plays, but the caller's
        /// action always runs.
        /// </summary>
        private void ManageCombo(GameObject go, Action action)
		{
			if (!IsFeverMode)
			{
                // Removals within comboTime of the previous one raise the combo. With comboTime
                // 1.0, removals at 10.0 and 10.8 give combo 2, and a third at 12.0 resets it to 1.
                if(Time.time - removeBlockTime <= comboTime)
				{
					combo++;
				}
				else
				{
					combo = 1;
				}
				removeBlockTime = Time.time;

				// The sound is played with the new combo value, so the voice lookup sees the
				// updated count.
				PlayComboSound(go, combo);

				if(combo >= 2)
				{
					ShowCombo(go);
				}

				// The mission counters go up only when the combo exactly equals their target, so a
				// single chain counts once on its way past.
				if(combo == missionCombo)
				{
					missionComboCount++;
				}
				if(combo == rankingMissionCombo)
				{
					SetMissionRankingMissions(rankingMissionComboType);
				}
				// Reaching MAX_COMBO starts hammer mode and marks that the combo triggered it.
				if (combo >= MAX_COMBO)
				{
					StartCoroutine(SetHammerMode());
					isMaxComboByHammer = true;
				}
			}
            action();
		}

		/// <summary>
		/// Restarts the combo window from now, so the next removal within comboTime still extends
		/// the combo.
		/// </summary>
		public void AdjustComboTime()
		{
            removeBlockTime = Time.time;
		}

		/// <summary>
		/// Picks one sound by block kind, checked from the top. Medal blocks play nothing, and only
		/// plain blocks fall through to the numbered combo sound and the delayed voice.
		/// </summary>
		private void PlayComboSound(GameObject go, int combo)
		{
			Block block = go.GetComponent<Block>();
			if (go.GetComponent<BlockNpc>() != null)
			{
				SoundManager.instance.PlaySound( "ingame_npc_block_destroy", false);
			}
			else if(block.bombBlock != null)
			{
				SoundManager.instance.PlaySound( "ingame_bomb_block_destroy", false);
			}
			else if(block.destinyBlock != null)
			{
				BlockDestiny comp = block.destinyBlock.GetComponent<BlockDestiny>();
				BlockDestiny.DestinyBlockSetInfo info = comp.GetDestinyBlockSetInfo();
				// Destiny blocks take their sound name from their own set info rather than a fixed
				// name.
				SoundManager.instance.PlaySound( info.destroySoundfileName, false);
			}
			else if(block.treasureBlock != null)
			{
				SoundManager.instance.PlaySound( "treasure_clear", false);
			}
			else if(logicManager.IsCoinPetBlock(block.shape) || logicManager.IsCoinTreasureBlock(block.shape))
			{
				SoundManager.instance.PlaySound( "se_block_coin", false);
			}
			else if (logicManager.IsScorePetBlock(block.shape) || logicManager.IsScoreTreasureBlock(block.shape))
			{
				SoundManager.instance.PlaySound("se_unlock", false);
			}
			else if (logicManager.IsExpTreasureBlock(block.shape) || logicManager.IsPvpExpBlock(block.shape))
			{
				SoundManager.instance.PlaySound( "se_unlock", false);
			}
			else if (logicManager.IsTimePetBlock(block.shape) || logicManager.IsTimeTreasureBlock(block.shape) || logicManager.IsTimeDestinyBlock(block.shape))
			{
				SoundManager.instance.PlaySound( "se_block_time", false);
			}
			else if (logicManager.IsKeyBlock(block.shape))
			{
				SoundManager.instance.PlaySound( "se_trick_key", false);
			}
			else if (logicManager.IsMedalBlock(block.shape))
			{
				// n/a
			}
			else if (logicManager.IsFirecrackerBlock(block.shape) || logicManager.IsFirecrackerSpinBlock(block.shape))
			{
				SoundManager.instance.PlaySound( "firework_block_remove", false);
			}
			else
			{
				SoundManager.instance.PlaySound( "combo" + combo, false);
				StartCoroutine(PlayComboVoiceSound(combo));

			}
		}

		private IEnumerator PlayComboVoiceSound(int combo)
		{
			yield return new WaitForSeconds(0.2f);
			Dictionary<int, string> comboVoice = new Dictionary<int, string>();

			comboVoice.Add(3, "voice_combo1");
			comboVoice.Add(6, "voice_combo2");
			comboVoice.Add(9, "voice_combo3");

			string voice = string.Empty;
			if (comboVoice.TryGetValue(combo, out voice))
			{
				SoundManager.instance.PlaySound(voice, false);
			}
		}

		/// <summary>
		/// Reads the combo field, not an argument, so the number shown is the current combo at the
		/// time of the call.
		/// </summary>
		public void ShowCombo(GameObject go)
		{
			GameObject newCombo = NGUITools.AddChild(gameTextRoot, comboPrefab);

			newCombo.transform.Find("Num").GetComponent<UISprite>().spriteName="combo_" + combo.ToString();
			newCombo.SetActive(true);

            int[] pos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
            float x = go.transform.localPosition.x + pos[0];
            // The popup starts 120 units above the block and rises 50 units. It destroys itself
            // when its alpha tween finishes.
            float y = go.transform.localPosition.y + pos[1] + 120.0f;

            TweenPosition tp = newCombo.GetComponent<TweenPosition>();
			tp.from = new Vector3(x, y, 0);
			tp.to = new Vector3(x, y + 50, 0);
			tp.PlayForward();

			TweenAlpha ta = newCombo.GetComponent<TweenAlpha>();
			EventDelegate.Add(ta.onFinished, () =>
				{
					Destroy(newCombo);
				});
			ta.PlayForward();
		}

        /// <summary>
        /// Clones a template child of gameTextRoot named by type. When no template has that name,
        /// nothing is shown.
        /// </summary>
        private void ShowSpBlockText(GameObject go, string type)
        {
            int[] pos = new int[2];
            float x = 0.0f;
            float y = 0.0f;

            // With a null go the text starts at the root origin (0, 0). Otherwise it starts 20
            // units below the block.
            if (go != null)
            {
                pos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
                x = go.transform.localPosition.x + pos[0];
                y = go.transform.localPosition.y + pos[1] - 20.0f;
            }

            Transform sampleUi = gameTextRoot.transform.Find(type);
            if (sampleUi)
            {
                GameObject cloned = NGUITools.AddChild(sampleUi.parent.gameObject, sampleUi.gameObject);
                cloned.SetActive(true);

                // The clone rises 100 units over 2 seconds and is destroyed when that tween ends.
                // Its fade starts after 1 second and lasts 1 second, so it is fully clear just as
                // the rise finishes.
                TweenPosition tp = cloned.AddComponent<TweenPosition>();
                tp.from = new Vector3(x, y, 0);
                tp.to = new Vector3(x, y + 100, 0);
                tp.duration = 2.0f;
                tp.PlayForward();

                EventDelegate.Add(tp.onFinished, () =>
                {
                    Destroy(cloned);
                });

                TweenAlpha ta = cloned.AddComponent<TweenAlpha>();
                ta.from = 1.0f;
                ta.to = 0.0f;
                ta.duration = 1.0f;
                ta.delay = 1.0f;
                ta.PlayForward();
            }
        }

		/// <summary>
		/// Only go2 gets the effect. go1 is not read.
		/// </summary>
		private void ShowBonusEffect(GameObject go1, GameObject go2)
		{
			GameObject[] spTarget = new GameObject[] { go2 };
            string[] imageType = new string[] { "1_coin", "5_coin" };

            for (int j = 0; j < spTarget.Length; ++j)
            {
                // Wraps the bonus effect pool back to its first slot before using it.
                if (bonusEffectIndex >= bonusEffect.Length)
                {
                    bonusEffectIndex = 0;
                }

				int[] pos = gridItem.GetFloorPosition(spTarget[j].GetComponent<Block>().z);
				Vector3 tmpPos = new Vector3(pos[0], pos[1], 0);
				GameObject target = bonusEffect[bonusEffectIndex];
				target.transform.localPosition = spTarget[j].transform.localPosition + tmpPos;
				target.SetActive(true);

                string currentImageType;
                // Gold bar blocks show the second coin image and every other block shows the
                // first.
                if (logicManager.IsGoldBarBlock(spTarget[j].GetComponent<Block>().shape))
                {
                    currentImageType = imageType[1];
                }
                else
                {
                    currentImageType = imageType[0];
                }
                GameObject text = target.transform.Find("Text").gameObject;
                text.GetComponent<UISprite>().spriteName = currentImageType;
                text.GetComponent<UISprite>().MakePixelPerfect();
                text.GetComponent<TweenPosition>().ResetToBeginning();
                text.GetComponent<TweenPosition>().PlayForward();
                text.GetComponent<TweenAlpha>().ResetToBeginning();
                text.GetComponent<TweenAlpha>().PlayForward();

                ParticleSystem ps = target.transform.Find("Effect").GetComponent<ParticleSystem>();
                // A particle system that is still playing is stopped first, so a reused slot
                // restarts its burst from the beginning.
                if (ps.IsAlive())
                {
                    ps.Stop();
                }
                ps.Play();

                bonusEffectIndex++;
            }
		}

		/// <summary>
		/// Flashes the side effects in two alternating groups every 0.2 seconds until
		/// ReleaseHammerMode clears isHammerMode. It needs at least 8 entries in sideEffect. Once
		/// the stage is cleared, the loop is skipped and the effects are only hidden.
		/// </summary>
		private IEnumerator SetHammerMode()
		{
			if(!isCleared)
			{
				// This sound is started with the flag set to true and is stopped in
				// ReleaseHammerMode.
				SoundManager.instance.PlaySound( "special_status", true);

				isHammerMode = true;

				bool isOnOff = false;
				while (isHammerMode == true)
				{
					isOnOff = !isOnOff;

					for (int i = 0; i < 4; ++i)
					{
						sideEffect[i].SetActive(isOnOff);
					}
					for (int i = 4; i < 8; ++i)
					{
						sideEffect[i].SetActive(!isOnOff);
					}

					yield return new WaitForSeconds(0.2f);
				}
			}
			// Runs after the loop ends, so every side effect is hidden whichever way the coroutine
			// finishes.
			for (int i = 0; i < sideEffect.Length; ++i)
			{
				sideEffect[i].SetActive(false);
			}
		}

		/// <summary>
		/// Clearing the flag ends the SetHammerMode loop at its next 0.2-second check, which then
		/// hides the side effects.
		/// </summary>
		public void ReleaseHammerMode()
		{
			SoundManager.instance.StopSound( "special_status");
			isHammerMode = false;
		}

		/// <summary>
		/// Clears both the automatic hint and the manual hint.
		/// </summary>
		public void ReleaseHint()
		{
			SingletonGameobject<AutoHint>.instance.ReleaseHint();
			SingletonGameobject<ManualHint>.instance.ReleaseHint();
		}

		/// <summary>
		/// The sound plays when the mode is set. Releasing the mode only clears the flag.
		/// </summary>
		private void SetShuffleMode()
		{
			SoundManager.instance.PlaySound( "item_shuffle_use", false);
			isShuffleMode = true;
		}

		private void ReleaseShuffleMode()
		{
			isShuffleMode = false;
		}

		public bool IsShuffleMode()
		{
			return isShuffleMode;
		}

		public void ResetCombo()
		{
			combo = 0;
		}

		/// <summary>
		/// Both hurry-up setters go through RefreshHurryUpUi, which does nothing if the shown state
		/// already matches.
		/// </summary>
		public void SetHurryUp()
		{
			isHurryUpMode = true;
			RefreshHurryUpUi();
		}

		public void ReleaseHurryUp()
		{
			isHurryUpMode = false;
			RefreshHurryUpUi();
		}

        /// <summary>
        /// These warnings apply only when a battle manager exists. Otherwise both calls do nothing.
        /// </summary>
        private void RefreshBlockSpaceWarning()
        {
            if (battleManager)
            {
                battleManager.RefreshBlockSpaceWarning();
            }
        }

        private void SetBlockSpaceWarningOff()
        {
            if (battleManager)
            {
                battleManager.SetBlockSpaceWarningOff();
            }
        }

        /// <summary>
        /// The first hurry-up object's visibility stands for the current state, so calling this
        /// twice with the same flag does not restart the sound or the tweens.
        /// </summary>
        private void RefreshHurryUpUi()
        {
            bool newState = isHurryUpMode;
            if (hurryUp.Length == 0)
            {
                return;
            }
            // An empty array returns before this check, so hurryUp[0] is only read when it exists.
            if(hurryUp[0].activeInHierarchy == newState)
            {
                return;
            }
			if(newState)
			{
				SoundManager.instance.PlaySound( "close_soon", true);

				for (int i = 0; i < hurryUp.Length; ++i)
				{
					hurryUp[i].SetActive(true);
					hurryUp[i].GetComponent<TweenAlpha>().PlayForward();
				}
			}
			else
			{
				// When the state turns off, each tween is rewound and disabled before its object
				// is hidden, so the next show starts from the beginning.
				SoundManager.instance.StopSound( "close_soon");

				for (int i = 0; i < hurryUp.Length; ++i)
				{
					hurryUp[i].GetComponent<TweenAlpha>().ResetToBeginning();
					hurryUp[i].GetComponent<TweenAlpha>().enabled = false;
					hurryUp[i].SetActive(false);
				}
			}
		}

        /// <summary>
        /// Saves the position of every bomb or PvP bomb that has a bomb overlay, along with its
        /// timer cut to a whole number, as [x, y, z, time]. The whole list is rebuilt on each call.
        /// </summary>
        private void SaveBombBlock()
        {
            bombBlockList.Clear();

            for (int z = 0; z < MapData.instance.NUM_DEPTH; ++z)
            {
                for (int y = 0; y < MapData.instance.NUM_ROW; ++y)
                {
                    for (int x = 0; x < MapData.instance.NUM_COL; ++x)
                    {
                        int current = logicManager.GetBlockShape(x, y, z);
                        if (logicManager.IsBombBlock(current) == true ||
                            logicManager.IsPvpBombBlock(current))
                        {
                            if (gridItem.GetGameObjectByPos(x, y, z).GetComponent<Block>().bombBlock != null)
                            {
                                BlockBomb bomb = gridItem.GetGameObjectByPos(x, y, z).GetComponent<Block>().bombBlock.GetComponent<BlockBomb>();
                                bombBlockList.Add(new int[] { x, y, z, (int)bomb.bombTime });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the saved timer by the block's x, y and z. It returns -1 when no bomb was saved
        /// there, and only the first match counts.
        /// </summary>
        public int GetBombBlockTime(GameObject go)
        {
            Block block = go.GetComponent<Block>();
            int[] toReturn = bombBlockList.Find( r =>
                {
                    return r[0] == block.x && r[1] == block.y && r[2] == block.z;
                });
            if( toReturn != null )
            {
                return toReturn[3];
            }
            return -1;
        }

        /// <summary>
        /// Touch stays off after a forward flip, and only a reverse flip turns it back on. Bomb
        /// timers are saved only on a forward flip, so the reverse can use them.
        /// </summary>
        public IEnumerator FlipBlock(bool isReverse, Action action)
        {
            DisableTouch();
            timeManager.SetTransition();

            if(!isReverse)
            {
                SaveBombBlock();
            }

            // Markers set by the mission, exclamation and spin-stop controllers are removed before
            // any block flips.
            SingletonGameobject<BlockMissoinController>.instance.RemoveSetBlock();
            SingletonGameobject<BlockExclamationMarkController>.instance.RemoveSetBlock();
            SingletonGameobject<BlockSpinStopController>.instance.RemoveSetBlock();

            for (int i = 0; i < MapData.instance.NUM_DEPTH; i++)
            {
                for (int y = 0; y < MapData.instance.NUM_ROW; y++)
                {
                    for (int x = 0; x < MapData.instance.NUM_COL; x++)
                    {
                        int shape = logicManager.GetBlockShape(x, y, i);
                        // Gear blocks, blank cells and mole blocks are left unflipped. Every other
                        // block gets its depth plus one, so depth 0 passes 1.
                        if (logicManager.IsGearBlock(shape))
                        {
                            continue;
                        }
                        if (logicManager.IsBlank(shape) == false &&
                            logicManager.IsMoleBlock(shape) == false)
                        {
                            GameObject go = gridItem.GetGameObjectByPos(x, y, i);
                            go.GetComponent<Block>().Flip(i + 1, isReverse);
                        }
                    }
                }
            }
            // Waits 0.2 seconds for the flip before running the caller's action.
            yield return new WaitForSeconds(0.2f);

            if (isReverse)
            {
                EnableTouch();
            }

            if(action != null)
            {
                action();
            }
        }

		/// <summary>
		/// Does nothing while the bomb effect is showing. Otherwise it pauses play, flips the board
		/// and opens the shop layer with the goods type, with the timer paused.
		/// </summary>
		private void InGamePurchase(GoodsType type)
		{
			if(!bombEffect.activeSelf)
			{
				PausePlay();
				StartCoroutine(FlipBlock(false, () =>
					{
                        timeManager.SetPause();
                        SceneManager.instance.ShowLayer("InGameShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { type });
					}));
			}
		}

        /// <summary>
        /// ポーズカウント＋演出調整
        /// </summary>
        private void PauseTimer()
        {
            // Each call uses up one pause. When the count goes below zero, the current time is
            // recorded and the count is held at 0, so every later call records the time again.
            --pauseLimitCount;
            if (pauseLimitCount < 0)
            {
                timeBeforePause = DateTime.Now;
                pauseLimitCount = 0;
            }

        }

        /// <summary>
        /// 再開演出調整
        /// </summary>
        private void ResumeTimer()
        {
            // DateTime.MinValue means no pause time was recorded. In that case no time is changed,
            // and after every call the marker goes back to that value.
            if (timeBeforePause != DateTime.MinValue)
            {
                // The difference is taken as the pause time minus now. For a pause recorded 3
                // seconds ago it is -3, and that value is passed to ExtendTime.
                adjustPauseTime = (float)(timeBeforePause - DateTime.Now).TotalSeconds;
                timeManager.ExtendTime(adjustPauseTime);
            }

            timeBeforePause = DateTime.MinValue;
        }
    }
}
