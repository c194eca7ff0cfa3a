/*
 * Handles item use and board state for the game controller. A missile, hint, shuffle or hammer
 * request passes guard checks, waits for missile and gear animations to finish, and then spends a
 * paid or free item through UseItem and AddItem. CheckItemStatus then redraws the item buttons
 * from the shared stock and per-game use counters. The isUsedFreeItem flag, read by HasFreeItem,
 * records that the free item named in SharedData has been spent. After a board change,
 * CheckStageStatus recounts blocks and, when no match is left, starts a free shuffle, a free
 * hammer or a block flip, so a shuffle can lead back into it. Battle and adventure play take
 * separate branches for button state and for the no-match response.
 */
using System.Collections;
using UnityEngine;
using static Zenletia.Game.InfiniteBlocks;
using System;
using Zenletia.Model;
using Zenletia.Support;
using System.Collections.Generic;
using static Zenletia.Model.GrowthyCode;

namespace Zenletia.Game
{
    /// <summary> 게임 플레이 컨트롤러
    /// 방처리 패배승리
    /// 매치로직 - 삭제 검색, 획득
    /// </summary>	
    public partial class GameManager : MonoBehaviour, IGameManagerHelper
	{
        /// <summary>
        /// Cycles the light frames 0 to 3 four times, 16 frames at 0.15 s each, so the object stays
        /// visible for about 2.4 s before it is hidden again.
        /// </summary>
        IEnumerator StartHighlightObject(GameObject go)
        {
            go.SetActive(true);
            int count = 16;
            for (int i = 0; i < count; i++)
            {
                // i % 4 picks the frame suffix, so i = 5 gives "ingame_item_light_1".
                go.GetComponent<UISprite>().spriteName = "ingame_item_light_" + (i % 4);
                yield return new WaitForSeconds(0.15f);
            }
            go.SetActive(false);
        }

        /// <summary>
        /// Fires the magic missile if the player owns one or holds the free missile; otherwise,
        /// outside battle play, it opens the in-game purchase.
        /// </summary>
        void UseMissile()
        {
            // The missile is refused during fever mode, when the press or pause check fails, and
            // while hammer mode is on.
            if (IsFeverMode) { return; } // fever mode
            if (!IsAvailablePressedItemsOrPause()) { return; }
            if (isHammerMode) { return; }

            if (HasItem(GoodsType.MISSILE_ITEM) || HasFreeItem(GoodsType.MISSILE_ITEM))
            {
                // Touch is disabled before firing, but the item is only spent and counted when
                // Fire reports that a missile was launched.
                DisableTouch(); // disable touch
                if (MagicMissileController.instance.Fire())
                {
                    usedMissile++;
                    // While HasFreeItem holds, UseItem spends the free missile instead of a paid
                    // one; CheckItemStatus then redraws the missile button.
                    UseItem(GoodsType.MISSILE_ITEM);
                    CheckItemStatus();
                }
            }
            else if (!ZenleTiaUtils.IsBattleIngame())
            {
                InGamePurchase(GoodsType.MISSILE_ITEM);
            }
            // Every path past the guards reaches this line, so ReleasePressedItemsOrPause runs
            // whether an item was spent, the purchase opened or the fire failed.
            StartCoroutine("ReleasePressedItemsOrPause");
        }

        /// <summary>
        /// Polls every 0.1 s until no missile is in flight and no gear is rotating, then shows a
        /// manual hint.
        /// </summary>
        IEnumerator StartHint()
        {
            while (MagicMissileController.instance.IsOnFireMissile() || BlockGearController.instance.IsOnRotate()) { yield return new WaitForSeconds(0.1f); }
            if (IsFeverMode) yield break; // fever mode
            // A free hint goes ahead even when the press or pause check fails; a paid hint needs
            // that check to pass.
            if (!IsAvailablePressedItemsOrPause() && !ManualHint.instance.isFreeHint) yield break;
            ManualHint.instance.UseHint();
            StartCoroutine("ReleasePressedItemsOrPause");
        }

        void UseHint()
        {
            StartCoroutine(StartHint());
        }

        /// <summary>
        /// Marks the next hint as free on ManualHint before starting it; this method does not clear
        /// that flag.
        /// </summary>
        public void UseFreeHint()
        {
            ManualHint.instance.isFreeHint = true;
            UseHint();
        }

        /// <summary>
        /// Picks the block set for a weighted shuffle from the map's percentage for type A. A value
        /// of 100 or more always gives BLOCK_A, 0 or less always gives BLOCK_B, and anything
        /// between is a random roll.
        /// </summary>
        GameLogic.ShuffleType GetShuffleBlockType()
        {
            int shuffleAProb = MapData.instance.GetShuffleAProb();
            int shuffleBPorb = MapData.instance.GetShuffleBProb();

            if (shuffleAProb >= 100)
            {
                return GameLogic.ShuffleType.BLOCK_A;
            }
            else if (shuffleAProb <= 0)
            {
                return GameLogic.ShuffleType.BLOCK_B;
            }
            else
            {
                // Next(0, 100) returns 0 to 99. With shuffleAProb = 30, the values 0 to 29 (30 of
                // 100) choose BLOCK_A and the other 70 choose BLOCK_B.
                int r = new System.Random().Next(0, 100);
                if (r < shuffleAProb)
                {
                    return GameLogic.ShuffleType.BLOCK_A;
                }
                else
                {
                    return GameLogic.ShuffleType.BLOCK_B;
                }
            }
        }

        /// <summary>
        /// Starts the shuffle coroutine without touching isFreeShuffle; UseFreeShuffle sets that
        /// flag before starting the same coroutine.
        /// </summary>
        void UseShuffle()
        {
            StartCoroutine(StartShuffle());
        }

        /// <summary>
        /// Runs one shuffle from start to end: wait for animations, check guards, spend the item,
        /// reshuffle through the logic manager, play the rolling animation, then re-evaluate the
        /// board. usedItem matters only for free shuffles, where it switches the FREE type to a
        /// weighted BLOCK_A or BLOCK_B pick.
        /// </summary>
        IEnumerator StartShuffle(bool usedItem = false)
        {
            // Same 0.1 s polling as the hint, so the board is not reshuffled while a missile flies
            // or a gear turns.
            while (MagicMissileController.instance.IsOnFireMissile() || BlockGearController.instance.IsOnRotate()) { yield return new WaitForSeconds(0.1f); }
            if (IsFeverMode) yield break; // fever mode
            if (isShuffleMode) yield break;
            // A free shuffle skips the press or pause check, but not the fever, shuffle-mode or
            // empty-board checks.
            if (!IsAvailablePressedItemsOrPause() && !isFreeShuffle) yield break;
            // There is nothing to shuffle once no blocks remain.
            if (logicManager.remainBlock <= 0) { yield break; }

            // Stops any pending ReleasePressedItemsOrPause so it does not run partway through the
            // shuffle; the coroutine is started again at the end.
            StopCoroutine("ReleasePressedItemsOrPause");

            // The paid branch also covers the free shuffle item from SharedData. In that case
            // UseItem marks the free item as spent instead of lowering shuffleItemCount.
            if (shuffleItemCount > 0 || isFreeShuffle || HasFreeItem(GoodsType.SHUFFLE_ITEM))
            {
                SetShuffleMode();
                GameLogic.ShuffleType shuffleType;
                if (isFreeShuffle)
                {
                    if (usedItem)
                    {
                        shuffleType = GetShuffleBlockType();
                    }
                    else
                    {
                        shuffleType = GameLogic.ShuffleType.FREE;
                    }
                }
                else
                {
                    // The type is PAID even when the free shuffle item pays for it; only shuffles
                    // started through UseFreeShuffle get FREE or a weighted type.
                    shuffleType = GameLogic.ShuffleType.PAID;
                    UseItem(GoodsType.SHUFFLE_ITEM);
                }
                // Touch, the selected-block stack and the hint are cleared before the board
                // changes, so no earlier selection or hint remains on moved blocks.
                DisableTouch(); // disable touch
                ClearSelectedBlockStack();
                ReleaseHint(); // release hint

                // Waits until the logic manager has finished rearranging the board before any
                // animation starts.
                yield return StartCoroutine(logicManager.Shuffle(shuffleType));

                // NPC blocks move only on shuffles that are not marked free.
                if (!isFreeShuffle)
                {
                    MoveNpcBlock();
                }
                BlockExclamationMarkController.instance.RemoveSetBlock();

                // Rolls every shuffle-eligible block that is not dead, one column at a time. Each
                // column with at least one rolled block adds a 0.02 s pause, so 12 such columns
                // take 0.24 s before the fixed 0.4 s wait.
                for (int x = 0; x < MapData.instance.NUM_COL; x++)
                {
                    bool isExistCol = false;

                    for (int y = 0; y < MapData.instance.NUM_ROW; y++)
                    {
                        for (int z = 0; z < MapData.instance.NUM_DEPTH; z++)
                        {
                            if (logicManager.IsAvailableBlockByShuffle(logicManager.GetBlockShape(x, y, z)) && !logicManager.IsDeadBlock(x, y, z))
                            {
                                isExistCol = true;
                                GameObject go = gridItem.GetGameObjectByPos(x, y, z);
                                // Rolling receives the depth layer plus one, so the front layer z
                                // = 0 passes 1.
                                go.GetComponent<Block>().Rolling(z+1);
                            }
                        }
                    }

                    if (isExistCol)
                    {
                        yield return new WaitForSeconds(0.02f);
                    }
                }


                yield return new WaitForSeconds(0.4f);

                // Gears and stage status are refreshed after the animation. CheckStageStatus runs
                // before ReleaseShuffleMode, so its no-match branch reads isShuffleMode before the
                // release. That value decides between another free shuffle and the hammer or flip
                // path.
                BlockGearController.instance.SetBlocks();
                CheckStageStatus();

                ResetBlinkBlock(true);

                ReleaseShuffleMode();
                EnableTouch(); // enable

                // A free shuffle started while isDestroyHintBlock is set is followed by a free
                // hint. Both flags are then cleared for the next shuffle.
                if (isDestroyHintBlock && isFreeShuffle)
                {
                    UseFreeHint();
                }
                isFreeShuffle = false;
                isDestroyHintBlock = false;
            }
            else if (!ZenleTiaUtils.IsBattleIngame())
            {
                InGamePurchase(GoodsType.SHUFFLE_ITEM);
            }
            StartCoroutine("ReleasePressedItemsOrPause");
        }

        /// <summary>
        /// Starts a shuffle that costs no item; CheckStageStatus uses it when no match is left.
        /// Nothing happens while the map is locked, and isFreeShuffle is set only after that check.
        /// </summary>
        public void UseFreeShuffle(bool usedItem = false)
        {
            if (IsMapLocked) {
                return;
            }
            isFreeShuffle = true;
            StartCoroutine(StartShuffle(usedItem));
        }

        void UseHammer()
        {
            StartCoroutine(StartHammer());
        }

        /// <summary>
        /// Turns on hammer mode using a paid hammer, a free hammer or the granted free item;
        /// outside battle play it opens the purchase when none is available. Unlike the missile,
        /// hint and shuffle, there is no fever-mode check here, because fever mode sets
        /// isHammerMode itself.
        /// </summary>
        IEnumerator StartHammer()
        {
            // Same wait for missile and gear animations as the other items.
            while (MagicMissileController.instance.IsOnFireMissile() || BlockGearController.instance.IsOnRotate()) { yield return new WaitForSeconds(0.1f); }
            if (!IsAvailablePressedItemsOrPause() && !isFreeHammer) yield break;

            // If hammer mode is already on, nothing is spent and the free flags keep their values.
            if (!isHammerMode)
            {
                if (hammerItemCount > 0 || isFreeHammer || HasFreeItem(GoodsType.HAMMER_ITEM))
                {
                    // A free hammer costs nothing. The granted free hammer item still goes through
                    // UseItem, which marks it as spent.
                    if (!isFreeHammer)
                    {
                        UseItem(GoodsType.HAMMER_ITEM);
                    }
                    StartCoroutine(SetHammerMode());
                }
                else if (!ZenleTiaUtils.IsBattleIngame())
                {
                    InGamePurchase(GoodsType.HAMMER_ITEM);
                }
                // Both flags are cleared whether hammer mode started or the purchase path ran.
                isFreeHammer = false;
                isDestroyHintBlock = false;
            }
            StartCoroutine("ReleasePressedItemsOrPause");
        }

        /// <summary>
        /// Sets isFreeHammer first, which lets StartHammer pass its press or pause check and skip
        /// UseItem.
        /// </summary>
        public void UseFreeHammer()
        {
            isFreeHammer = true;
            UseHammer();
        }

        /// <summary>
        /// Only the missile is handled; every other goods type throws a UnityException.
        /// </summary>
        public bool HasItem(GoodsType item)
        {
            switch (item)
            {
                case GoodsType.MISSILE_ITEM:
                    return missileItemCount > 0;
            }
            throw new UnityException("not implement");
        }

        /// <summary>
        /// Spends one item. While the granted free item of that type is unused, only isUsedFreeItem
        /// is set, which makes HasFreeItem false for every type from then on. Otherwise the stock
        /// drops by one, and the use is recorded in SharedData and usedItems, saved to PlayerPrefs
        /// and logged.
        /// </summary>
        public void UseItem(GoodsType item)
        {
            TLog.Log("use item: ", item.ToString());
            AutoHint.instance.ResetFreeHint();
            if (HasFreeItem(item))
            {
                isUsedFreeItem = true;
                CheckItemStatus();
            }
            else
            {
                // AddItem with -1 lowers the stock and also raises that type's per-game used
                // counter.
                AddItem(item, -1);

                // Each item type maps to a code. Blind and plus-block get a code but no SharedData
                // flag, and types not listed add nothing to usedItems.
                string useItemCode = string.Empty;
                if (item == GoodsType.HINT_ITEM)
                {
                    useItemCode = "HINT";
                    SharedData.instance.isUseHintItem = true;
                }
                else if (item == GoodsType.SHUFFLE_ITEM)
                {
                    useItemCode = "SHUFFLE";
                    SharedData.instance.isUseShuffleItem = true;
                }
                else if (item == GoodsType.HAMMER_ITEM)
                {
                    useItemCode = "HAMMER";
                    SharedData.instance.isUseHammerItem = true;
                }
                else if (item == GoodsType.BLIND_ITEM) { useItemCode = "BLIND"; }
                else if (item == GoodsType.PLUS_BLOCK_ITEM) { useItemCode = "PLUS_BLOCK"; }
                else if (item == GoodsType.MISSILE_ITEM)
                {
                    useItemCode = "MISSILE";
                    SharedData.instance.isUseMissileItem = true;
                }
                if (!string.IsNullOrEmpty(useItemCode)) usedItems.Add(useItemCode);

                // Save used items
                string usedItemToken = string.Empty;
                // The whole list is rewritten on each use, each code followed by a comma, so
                // ["HINT", "MISSILE"] saves "HINT,MISSILE,". Repeated uses keep their duplicates.
                foreach (var usedItem in usedItems)
                {
                    usedItemToken = usedItemToken + usedItem + ",";
                }
                PlayerPrefs.SetString("usedItems", usedItemToken);
                // Save writes PlayerPrefs out right away on every paid use.
                PlayerPrefs.Save();

                // The consumed item is logged with a quantity of -1.
                ClientEvents.ItemLog(ITEM_CODE.USE_ITEM, ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(item), -1, string.Empty);
            }
        }

        /// <summary>
        /// Adds count, which may be negative, to one item type's stock and redraws the buttons. The
        /// matching used counter rises by one on every call whatever the sign of count. A type not
        /// listed changes nothing but still triggers the redraw.
        /// </summary>
        public void AddItem(GoodsType type, int count)
        {
            switch (type)
            {
                case GoodsType.HINT_ITEM: hintItemCount += count; usedHintItemCount++; break;
                case GoodsType.SHUFFLE_ITEM: shuffleItemCount += count; usedShuffleItemCount++; break;
                case GoodsType.HAMMER_ITEM: hammerItemCount += count; usedHammerItemCount++; break;
                case GoodsType.BLIND_ITEM: blindItemCount += count; usedBlindItemCount++; break;
                case GoodsType.PLUS_BLOCK_ITEM: blockPlusItemCount += count; usedPlusBlockItemCount++; break;
                case GoodsType.MISSILE_ITEM: missileItemCount += count; usedMissileItemCount++; break;
            }
            // Every change, including the -1 from UseItem, ends with a button redraw.
            CheckItemStatus();
        }

        /// <summary>
        /// Builds a shuffled copy by repeatedly moving a random element out of the input, so the
        /// input list ends up empty. For [a, b, c], drawing index 1 moves b first and leaves [a, c]
        /// for a draw from 0 to 1.
        /// </summary>
        List<GameObject> GetRandomList(List<GameObject> list)
        {
            List<GameObject> randomList = new List<GameObject>();
            System.Random random = new System.Random();

            while (list.Count > 0)
            {
                int randomIndex = random.Next(0, list.Count);
                randomList.Add(list[randomIndex]);
                list.RemoveAt(randomIndex);
            }
            return randomList;
        }

        /// <summary>
        /// The missile is offered from stage 9 on, or earlier if the player owns one. In Grand Prix
        /// play it stops after 3 uses, and there must be a block the missile can remove.
        /// </summary>
        bool IsAvailableMissileItem()
        {
            // 9
            if (LocalInfo.instance.User.activeStage < 9 && missileItemCount <= 0) { return false; }
            if (ZenleTiaUtils.IsGrandPrixIngame() && usedMissileItemCount >= 3) { return false; }
            // A null target from the logic manager means the missile has nothing to hit.
            if (logicManager.GetBlockToRemoveByMissile() == null) { return false; }
            return true;
        }

        /// <summary>
        /// Needs a hint in stock or the granted free hint, fewer than 3 hints used this game, and
        /// at least one block a hint can point to.
        /// </summary>
        bool IsAvailableHintItem()
        {
            if (hintItemCount <= 0 && !HasFreeItem(GoodsType.HINT_ITEM)) { return false; }
            // The 3-hint cap is the same limit CheckItemStatus applies to the hint slot.
            if (usedHintItemCount >= 3) { return false; }
            if (logicManager.CountBlocksByHint() <= 0) { return false; }
            return true;
        }

        /// <summary>
        /// Shuffle follows the same pattern with stage 7 and a cap of 999 uses, and it is also
        /// blocked while AutoHint is in pay-hint mode.
        /// </summary>
        bool IsAvailableShuffleItem()
        {
            if (LocalInfo.instance.User.activeStage < 7 && shuffleItemCount <= 0) { return false; }
            if (usedShuffleItemCount >= 999) { return false; }
            if (logicManager.CountBlocksByShuffle() <= 0) { return false; }
            if (AutoHint.instance.isPayHintMode) { return false; }
            return true;
        }

        /// <summary>
        /// Hammer needs stage 8 unless one is owned, stays under a cap of 999 uses, and needs at
        /// least one block a hammer can hit.
        /// </summary>
        bool IsAvailableHammerItem()
        {
            if (LocalInfo.instance.User.activeStage < 8 && hammerItemCount <= 0) { return false; }
            if (usedHammerItemCount >= 999) { return false; }
            if (logicManager.CountBlocksByHammer() <= 0) { return false; }
            return true;
        }

        /// <summary>
        /// Loops on the first item slot: six effect frames at 0.03 s each, about 0.18 s, then the
        /// effect is hidden for 4 s. The flag makes any later start of this coroutine end at once,
        /// so at most one loop runs until CheckItemStatus stops it by name.
        /// </summary>
        IEnumerator ShowHintItemEffect()
        {
            if (!isShowHintItemEffect)
            {
                isShowHintItemEffect = true;

                int index = 1;

                while (true)
                {
                    if (index > 6)
                    {
                        index = 1;

                        userItems[0].transform.Find("Effect").gameObject.SetActive(false);
                        yield return new WaitForSeconds(4f);
                    }
                    userItems[0].transform.Find("Effect").gameObject.SetActive(true);
                    // index runs from 1 to 6, so the sprite names go from
                    // "ingame_item_botton_effect_01" to "_06".
                    userItems[0].transform.Find("Effect").GetComponent<UISprite>().spriteName = "ingame_item_botton_effect_0" + index;
                    index++;
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }

        /// <summary>
        /// Same loop as ShowHintItemEffect, for the second slot and guarded by its own flag.
        /// </summary>
        IEnumerator ShowShuffleItemEffect()
        {
            if (!isShowShuffleItemEffect)
            {
                isShowShuffleItemEffect = true;

                int index = 1;

                while (true)
                {
                    if (index > 6)
                    {
                        index = 1;

                        userItems[1].transform.Find("Effect").gameObject.SetActive(false);
                        yield return new WaitForSeconds(4f);
                    }
                    userItems[1].transform.Find("Effect").gameObject.SetActive(true);
                    userItems[1].transform.Find("Effect").GetComponent<UISprite>().spriteName = "ingame_item_botton_effect_0" + index;
                    index++;
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }

        /// <summary>
        /// Same loop again, for the third slot and guarded by its own flag.
        /// </summary>
        IEnumerator ShowHammerItemEffect()
        {
            if (!isShowHammerItemEffect)
            {
                isShowHammerItemEffect = true;

                int index = 1;

                while (true)
                {
                    if (index > 6)
                    {
                        index = 1;

                        userItems[2].transform.Find("Effect").gameObject.SetActive(false);
                        yield return new WaitForSeconds(4f);
                    }
                    userItems[2].transform.Find("Effect").gameObject.SetActive(true);
                    userItems[2].transform.Find("Effect").GetComponent<UISprite>().spriteName = "ingame_item_botton_effect_0" + index;
                    index++;
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }

        public void ResetUseItemCount()
        {
            // 찰랑 아이템 사용 횟수(한 판당)
            usedHintItemCount = 0;
            // 흔들 아이템 사용 횟수 (한 판당)
            usedShuffleItemCount = 0;
            // 망치 아이템 사용 횟수 (한 판당)
            usedHammerItemCount = 0;
            // Blind, plus-block and missile counters are cleared the same way; the missile counter
            // feeds the Grand Prix cap of 3.
            usedBlindItemCount = 0;
            usedPlusBlockItemCount = 0;
            usedMissileItemCount = 0;
        }

        /// <summary>
        /// True only while no free item has been spent and the free type stored in SharedData
        /// matches the requested type. Once isUsedFreeItem is set, it is false for every type.
        /// </summary>
        bool HasFreeItem(GoodsType goodsType)
        {
            return !isUsedFreeItem &&
                    SharedData.instance.freeItemGoodsType == goodsType;
        }
        /// <summary>
        /// Alternates the free badge between two frames every 0.5 s until stopped. index goes 0, 3,
        /// 2, 3, 2, giving "world_free_img_03" and "world_free_img_02" in turn.
        /// </summary>
        IEnumerator ShowFreeItemEffect(UISprite sprite)
        {
            int index = 0;
            while (true)
            {
                index = (index + 1) % 2 + 2;
                sprite.spriteName = "world_free_img_0" + index;
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Redraws the missile button and the three item slots. In battle play, a slot is enabled
        /// when its stock is above zero and its use cap is not reached. In adventure play, the slot
        /// also needs blocks the item can act on. From stage 8 for shuffle and stage 9 for hammer,
        /// a slot is enabled with no stock, and pressing it reaches the in-game purchase in
        /// StartShuffle or StartHammer.
        /// </summary>
        public void CheckItemStatus()
        {
            buttonMissile.UpdateStatus(missileItemCount);

            if (ZenleTiaUtils.IsBattleIngame())
            {
                // 999 is the battle cap on shuffle and hammer uses; the hint cap is a fixed 3.
                int betUsedShuffleItemCount = 999;
                int betUsedHammerItemCount = 999;

                // 찰랑 아이템
                if (hintItemCount > 0 && usedHintItemCount < 3)
                {
                    // In battle play the label keeps its item color whether the slot is enabled or
                    // not; only the collider and icon change.
                    userItemLabel[0].color = new Color(214 / 255f, 1, 0);
                    userItemCollider[0].GetComponent<Collider>().enabled = true;
                    userItemIcon[0].spriteName = "ui_ig_b_item01_normal";
                    // 하이라이트 효과
                    StartCoroutine("ShowHintItemEffect");
                }
                else
                {
                    userItemLabel[0].color = new Color(214 / 255f, 1, 0);
                    userItemCollider[0].GetComponent<Collider>().enabled = false;
                    userItemIcon[0].spriteName = "ui_ig_b_item01_disable";
                    // 하이라이트 효과 중지
                    StopCoroutine("ShowHintItemEffect");
                }

                // 흔들 아이템
                if (shuffleItemCount > 0 && usedShuffleItemCount < betUsedShuffleItemCount && !AutoHint.instance.isPayHintMode)
                {
                    userItemLabel[1].color = new Color(1, 216 / 255f, 0);
                    userItemCollider[1].GetComponent<Collider>().enabled = true;
                    userItemIcon[1].spriteName = "ui_ig_b_item02_normal";
                    // 하이라이트 효과
                    StartCoroutine("ShowShuffleItemEffect");
                }
                else
                {
                    userItemLabel[1].color = new Color(1, 216 / 255f, 0);
                    userItemCollider[1].GetComponent<Collider>().enabled = false;
                    userItemIcon[1].spriteName = "ui_ig_b_item02_disable";
                    // 하이라이트 효과 중지
                    StopCoroutine("ShowShuffleItemEffect");
                }

                // 망치 아이템
                if (hammerItemCount > 0 && usedHammerItemCount < betUsedHammerItemCount)
                {
                    userItemLabel[2].color = new Color(224 / 255f, 70 / 255f, 7 / 255f);
                    userItemCollider[2].GetComponent<Collider>().enabled = true;
                    userItemIcon[2].spriteName = "ui_ig_b_item03_normal";
                    // 하이라이트 효과
                    StartCoroutine("ShowHammerItemEffect");
                }
                else
                {
                    userItemLabel[2].color = new Color(224 / 255f, 70 / 255f, 7 / 255f);
                    userItemCollider[2].GetComponent<Collider>().enabled = false;
                    userItemIcon[2].spriteName = "ui_ig_b_item03_disable";
                    // 하이라이트 효과 중지
                    StopCoroutine("ShowHammerItemEffect");
                }

                // 개수 적용
                userItemLabel[0].text = hintItemCount.ToString();
                userItemLabel[1].text = shuffleItemCount.ToString();
                userItemLabel[2].text = hammerItemCount.ToString();
            }
            else
            {
                // Slot order used below is 0 hint, 1 shuffle, 2 hammer, 3 missile; the missile
                // index is used only for the free badge.
                int hintItemIndex = 0;
                int shuffleItemIndex = 1;
                int hammerItemIndex = 2;
                int missileItemIndex = 3;

                // 찰랑 아이템
                if ((hintItemCount > 0 || HasFreeItem(GoodsType.HINT_ITEM)) &&
                    usedHintItemCount < 3 &&
                    logicManager.CountBlocksByHint() > 0 &&
                    logicManager.removableBlock > 0)
                {
                    // Unlike the other adventure slots, the hint slot also needs removableBlock
                    // above zero.
                    userItemCollider[hintItemIndex].GetComponent<Collider>().enabled = true;
                    userItemIcon[hintItemIndex].spriteName = "ui_ig_b_item01_normal";
                    userItemLabel[hintItemIndex].color = new Color(214 / 255f, 1, 0);
                    // 하이라이트 효과
                    StartCoroutine("ShowHintItemEffect");
                }
                else
                {
                    userItemCollider[hintItemIndex].GetComponent<Collider>().enabled = false;
                    userItemIcon[hintItemIndex].spriteName = "ui_ig_b_item01_disable";
                    userItemLabel[hintItemIndex].color = Color.gray;
                }

                userItemLabel[hintItemIndex].text = hintItemCount.ToString();
                // The free badge is hidden when this item is not the granted free type; this
                // method never shows it.
                if (!HasFreeItem(GoodsType.HINT_ITEM))
                {
                    ShowFreeItem(hintItemIndex, false);
                }

                // 흔들 아이템
                // 7
                if (LocalInfo.instance.User.activeStage <= 7)
                {
                    // Up to stage 7 the shuffle slot needs its own stock. The enabled branch
                    // leaves icon and label as they were, while the disabled branch swaps the plus
                    // sprite for a lock.
                    if (shuffleItemCount > 0 && logicManager.CountBlocksByShuffle() > 0)
                    {
                        userItemCollider[shuffleItemIndex].GetComponent<Collider>().enabled = true;
                        // 하이라이트 효과
                        StartCoroutine("ShowShuffleItemEffect");
                    }
                    else
                    {
                        userItemCollider[shuffleItemIndex].GetComponent<Collider>().enabled = false;
                        userItemIcon[shuffleItemIndex].spriteName = "ui_ig_b_item02_disable";
                        userItemLabel[shuffleItemIndex].color = Color.gray;
                        userItems[shuffleItemIndex].transform.Find("Plus").GetComponent<UISprite>().spriteName = "ingame_item_lock";
                        userItems[shuffleItemIndex].transform.Find("Plus").GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
                else
                {
                    // 셔플 가능할 경우
                    if (logicManager.CountBlocksByShuffle() > 0)
                    {
                        // From stage 8, any shuffle target enables the slot with its normal icon
                        // and the shuffle plus sprite, even at zero stock.
                        userItemCollider[shuffleItemIndex].GetComponent<Collider>().enabled = true;
                        // 하이라이트 효과
                        StartCoroutine("ShowShuffleItemEffect");
                        userItemIcon[shuffleItemIndex].spriteName = "ui_ig_b_item02_normal";
                        userItemLabel[shuffleItemIndex].color = new Color(1, 216 / 255f, 0);
                        userItems[shuffleItemIndex].transform.Find("Plus").GetComponent<UISprite>().spriteName = "ingame_item_plus_shuffle";
                        userItems[shuffleItemIndex].transform.Find("Plus").GetComponent<UISprite>().MakePixelPerfect();
                    }// 셔플 불가능
                    else
                    {
                        userItemCollider[shuffleItemIndex].GetComponent<Collider>().enabled = false;
                        userItemIcon[shuffleItemIndex].spriteName = "ui_ig_b_item02_disable";
                        userItemLabel[shuffleItemIndex].color = Color.gray;
                        userItems[shuffleItemIndex].transform.Find("Plus").GetComponent<UISprite>().spriteName = "ingame_item_lock";
                        userItems[shuffleItemIndex].transform.Find("Plus").GetComponent<UISprite>().MakePixelPerfect();
                    }
                }

                // The count text is shown while stock is above zero. At zero it is replaced by the
                // Plus sprite set above, which is either the lock or the plus.
                if (shuffleItemCount > 0)
                {
                    userItems[shuffleItemIndex].transform.Find("Text").gameObject.SetActive(true);
                    userItems[shuffleItemIndex].transform.Find("Plus").gameObject.SetActive(false);
                    userItemLabel[shuffleItemIndex].text = shuffleItemCount.ToString();
                }
                else
                {
                    userItems[shuffleItemIndex].transform.Find("Text").gameObject.SetActive(false);
                    userItems[shuffleItemIndex].transform.Find("Plus").gameObject.SetActive(true);
                }

                if (!HasFreeItem(GoodsType.SHUFFLE_ITEM))
                {
                    ShowFreeItem(shuffleItemIndex, false);
                }

                // 망치 아이템

                // 8
                if (LocalInfo.instance.User.activeStage <= 8)
                {
                    // Hammer uses the same layout as shuffle, with stage 8 as the limit.
                    if (hammerItemCount > 0 && logicManager.CountBlocksByHammer() > 0)
                    {
                        userItemCollider[hammerItemIndex].GetComponent<Collider>().enabled = true;
                        // 하이라이트 효과
                        StartCoroutine("ShowHammerItemEffect");
                    }
                    else
                    {
                        userItemCollider[hammerItemIndex].GetComponent<Collider>().enabled = false;
                        userItemIcon[hammerItemIndex].spriteName = "ui_ig_b_item03_disable";
                        userItemLabel[hammerItemIndex].color = Color.gray;
                        userItems[hammerItemIndex].transform.Find("Plus").GetComponent<UISprite>().spriteName = "ingame_item_lock";
                        userItems[hammerItemIndex].transform.Find("Plus").GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
                else
                {
                    // 망치 블록이 없는 경우
                    if (logicManager.CountBlocksByHammer() <= 0)
                    {
                        userItemCollider[hammerItemIndex].GetComponent<Collider>().enabled = false;
                        userItemIcon[hammerItemIndex].spriteName = "ui_ig_b_item03_disable";
                        userItemLabel[hammerItemIndex].color = Color.gray;
                        userItems[hammerItemIndex].transform.Find("Plus").GetComponent<UISprite>().spriteName = "ingame_item_lock";
                        userItems[hammerItemIndex].transform.Find("Plus").GetComponent<UISprite>().MakePixelPerfect();
                    }// 망치 블록이 있는 경우
                    else
                    {
                        userItemCollider[hammerItemIndex].GetComponent<Collider>().enabled = true;
                        userItemIcon[hammerItemIndex].spriteName = "ui_ig_b_item03_normal";
                        userItemLabel[hammerItemIndex].color = new Color(224 / 255f, 70 / 255f, 7 / 255f);
                        userItems[hammerItemIndex].transform.Find("Plus").GetComponent<UISprite>().spriteName = "ingame_item_plus_hammer";
                        userItems[hammerItemIndex].transform.Find("Plus").GetComponent<UISprite>().MakePixelPerfect();
                        // 하이라이트 효과
                        StartCoroutine("ShowHammerItemEffect");
                    }
                }

                // Same stock-based swap between count text and Plus sprite as the shuffle slot.
                if (hammerItemCount > 0)
                {
                    userItems[hammerItemIndex].transform.Find("Text").gameObject.SetActive(true);
                    userItems[hammerItemIndex].transform.Find("Plus").gameObject.SetActive(false);
                    userItemLabel[hammerItemIndex].text = hammerItemCount.ToString();
                }
                else
                {
                    userItems[hammerItemIndex].transform.Find("Text").gameObject.SetActive(false);
                    userItems[hammerItemIndex].transform.Find("Plus").gameObject.SetActive(true);
                }

                if (!HasFreeItem(GoodsType.HAMMER_ITEM))
                {
                    ShowFreeItem(hammerItemIndex, false);
                }

                // The missile slot gets only free-badge handling here; its button state comes from
                // buttonMissile at the top.
                if (!HasFreeItem(GoodsType.MISSILE_ITEM))
                {
                    ShowFreeItem(missileItemIndex, false);
                }
            }
        }

        /// <summary>
        /// Shows the fever UI only when ZenleTiaUtils.ApplyFeverMode allows it, and links fever
        /// mode to hammer mode. The FeverMode component and its two handlers are created only while
        /// feverMode is null, so a repeat call adds no duplicate handlers. The UI is initialized on
        /// every call, with a predicate that is true only when IsAnyMode is false.
        /// </summary>
        void InitializeFeverMode()
        {
            if (feverModeUi == null) { return; }
            bool isAvailableFeverMode = ZenleTiaUtils.ApplyFeverMode();
            feverModeUi.SetActive(isAvailableFeverMode);
            if (!isAvailableFeverMode) { return; }
            if (feverMode == null)
            {
                feverMode = gameObject.GetOrAddCompopent<FeverMode>();
                feverMode.Initialize(this);
                feverMode.onFeverModeStart += () =>
                {
                    ResetCombo();
                    // Fever start resets the combo and forces hammer mode on, logging a warning if
                    // it was already on; fever end turns hammer mode off.
                    if (!isHammerMode) isHammerMode = true; // force change
                    else TLog.LogWarning("start fever mode... but already hammer mode...");
                };
                feverMode.onFeverModeEnd += () =>
                {
                    isHammerMode = false; // force change
                };
            }
            feverModeUi.Initialize(feverMode, this, () =>
            {
                return !IsAnyMode;
            });
        }

        /// <summary>
        /// Shows or hides one slot's free badge. Each call with isShow true starts a new
        /// ShowFreeItemEffect loop on that badge.
        /// </summary>
        public void ShowFreeItem(int itemIndex, bool isShow)
        {
            userItemFree[itemIndex].gameObject.SetActive(isShow);
            if (isShow)
            {
                StartCoroutine(ShowFreeItemEffect(userItemFree[itemIndex]));
            }
        }
        /// <summary>
        /// Updates the battle blind-item button: the icon reflects stock and the 999 cap, and the
        /// label shows the stock. With isEnable true, the collider and effect are turned on only
        /// when stock is above zero; with no stock the collider keeps its previous state. With
        /// isEnable false, both are turned off whatever the stock.
        /// </summary>
        public void EnableTouchBlindItem(bool isEnable)
        {
            int betUsedBlindItemCount = 999;

            if (blindItemCount > 0 && usedBlindItemCount < betUsedBlindItemCount)
            {
                blindItem.transform.Find("Icon").GetComponent<UISprite>().spriteName = "vs_item_special_tutu_normal";
            }
            else
            {
                blindItem.transform.Find("Icon").GetComponent<UISprite>().spriteName = "vs_item_special_tutu_empty";
            }
            blindItem.transform.Find("Text").GetComponent<UILabel>().text = blindItemCount.ToString();

            if (isEnable)
            {
                if (blindItemCount > 0)
                {
                    blindItem.GetComponent<BoxCollider>().enabled = true;
                    // BattleGameManager is looked up on this same GameObject.
                    GetComponent<BattleGameManager>().ShowBlindEffect();
                }
            }
            else
            {
                blindItem.GetComponent<BoxCollider>().enabled = false;
                GetComponent<BattleGameManager>().HideBlindEffect();
            }
        }

        public int GetBlindItemCount()
        {
            return blindItemCount;
        }

        /// <summary>
        /// Same logic as EnableTouchBlindItem, applied to the plus-block item and its effect.
        /// </summary>
        public void EnableTouchBlockPlusItem(bool isEnable)
        {
            int betUsedPlusBlockItemCount = 999;

            if (blockPlusItemCount > 0 && usedPlusBlockItemCount < betUsedPlusBlockItemCount)
            {
                blockPlusItem.transform.Find("Icon").GetComponent<UISprite>().spriteName = "item_block_normal";
            }
            else
            {
                blockPlusItem.transform.Find("Icon").GetComponent<UISprite>().spriteName = "item_block_empty";
            }
            blockPlusItem.transform.Find("Text").GetComponent<UILabel>().text = blockPlusItemCount.ToString();

            if (isEnable)
            {
                if (blockPlusItemCount > 0)
                {
                    blockPlusItem.GetComponent<BoxCollider>().enabled = true;
                    GetComponent<BattleGameManager>().ShowBlockPlusEffect();
                }
            }
            else
            {
                blockPlusItem.GetComponent<BoxCollider>().enabled = false;
                GetComponent<BattleGameManager>().HideBlockPlusEffect();
            }
        }

        public int GetBlockPlusItemCount()
        {
            return blockPlusItemCount;
        }

        /// <summary>
        /// Recounts blocks and redraws the item buttons after a board change, then handles a clear
        /// or a board with no match. It returns early once the stage is cleared, so none of the
        /// steps below run after a win.
        /// </summary>
        public void CheckStageStatus()
        {
            if (GetCleared()) {
                return;
            }
            UpdateRemainBlock();
            UpdateRemovableBlock();

            CheckItemStatus();


            if (ZenleTiaUtils.IsBattleIngame())
            {
                // In battle play, a board with blocks left but none removable, while the timer
                // runs, gets a free shuffle, or a free hammer if shuffle mode is already set.
                if (remainBlock > 0 && removableBlock <= 0 && timeManager.IsPlay())
                {
                    if (!isShuffleMode)
                    {
                        UseFreeShuffle(false);
                    }
                    else
                    {
                        UseFreeHammer();
                    }
                }
            }
            // adventure
            else
            {
                // all clear
                if (remainBlock <= 0)
                {
                    // Clear runs only while the timer is not already in its cleared state, so a
                    // repeated check does not clear twice.
                    if (!timeManager.IsClear())
                    {
                        Clear();
                    }
                }
                // no match
                else if (removableBlock <= 0)
                {
                    // With no match, the first response is a free shuffle. If shuffle mode is
                    // already set and hammer mode is not, FlipBlock runs instead, with a callback
                    // that ends the round.
                    if (!isShuffleMode)
                    {
                        UseFreeShuffle(false);
                    }
                    else if (!isHammerMode)
                    {
                        // The callback pauses play, stops the timer and shows NoMatchLayer,
                        // passing HidePrevLayerType.ONE to SceneManager.
                        StartCoroutine(FlipBlock(false, () =>
                        {
                            // 망치까지 있었는데, 눌러도 없는 경우
                            PausePlay();
                            timeManager.SetStop();

                            SceneManager.instance.ShowLayer("NoMatchLayer", SceneManager.HidePrevLayerType.ONE);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Only sets up blink blocks.
        /// </summary>
        public void SetSpecialBlock()
        {
            SetBlinkBlock();
        }

        /// <summary>
        /// Rebuilds blinkBlockList by scanning every cell and activating each blink block's
        /// GameObject so it is visible, then starts the animation if any were found.
        /// </summary>
        private void SetBlinkBlock() {
            blinkBlockList.Clear();
            for (int x = 0; x < MapData.instance.NUM_COL; x++) {
                for (int y = 0; y < MapData.instance.NUM_ROW; y++) {
                    for (int z = 0; z < MapData.instance.NUM_DEPTH; z++) {
                        if (logicManager.IsBlinkBlock(logicManager.GetBlockShape(x, y, z))) {
                            var go = gridItem.GetGameObjectByPos(x, y, z);
                            go.SetActive(true);
                            blinkBlockList.Add(go);
                        }
                    }
                }
            }
            StartBlinkBlockAnim();
        }

        /// <summary>
        /// Starts PlayBlinkBlockAnim by name, and only when blink blocks exist, so
        /// StopBlinkBlockAnim can stop it by the same name.
        /// </summary>
        private void StartBlinkBlockAnim() {
            if (blinkBlockList.Count > 0) {
                StartCoroutine("PlayBlinkBlockAnim");
            }
        }

        /// <summary>
        /// Stops the animation by name. With reset true, the default, ResetBlinkBlockAnim then
        /// runs.
        /// </summary>
        private void StopBlinkBlockAnim(bool reset = true) {
            StopCoroutine("PlayBlinkBlockAnim");
            if (reset) {
                ResetBlinkBlockAnim();
            }
        }
    }
}
