/*
 * Part of GameManager covering pause and resume, stage and full clear, time-over and failure, plus
 * helpers for bomb and destiny block pools, ranking mission counters, the mission block panel and
 * mid-game block creation. Pause and failure paths stop sound, input and timers through PausePlay,
 * then flip blocks in a coroutine before showing a layer. Continue reverses this, and _afterFlip
 * picks which timer mode to resume. Clear and fail both end by initialising ResultManager and
 * later setting its isFinishAnimation, except grand prix, which hands off to
 * GrandPrixGameManager.Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    public partial class GameManager : MonoBehaviour, InfiniteBlocks.IGameManagerHelper
    {
        #region ポーズ.再開
        //ポーズ画面の生成
        public void Pause()
        {
            const string layerName = "PauseLayer";
            // Returns early when SceneManager.IsPrevLayer reports the pause layer, so a second
            // pause request does nothing in that case.
            if (SceneManager.instance.IsPrevLayer(layerName))
            {
                return;
            }

            // This call also sets the shared isPressedItemsOrPause flag. The flag is cleared only
            // 0.5 s after the pause layer appears, so further pause or item presses in that window
            // are rejected.
            if (!IsAvailablePressedItemsOrPause())
            {
                return;
            }

            PauseTimer();

            // The in-game treasure chest, if present, is hidden. Neither Continue overload
            // reactivates it.
            Transform tf = gameTextRoot.transform.Find("IngameTreasureChest");
            if (tf)
            {
                tf.gameObject.SetActive(false);
            }

            ClearSelectedBlockStack();

            // Blocks flip first. Pause state, the timer pause and the layer are applied only after
            // the flip finishes, and the input lock is released after that.
            StartCoroutine(FlipBlock(false, () =>
            {
                PausePlay();
                timeManager.SetPause();
                SceneManager.instance.ShowLayer(layerName, SceneManager.HidePrevLayerType.NONE, null, null);
                StartCoroutine("ReleasePressedItemsOrPause");
            }));
        }

        // ポーズ画面からタイマー再開時
        public void Continue(bool flipBlock = true)
        {
            // ResumeTimer and ResumeSound run immediately. Bomb timers, moles and the timer mode
            // wait for the flip when flipBlock is true.
            ResumeTimer();
            ResumeSound();

            if (flipBlock)
            {
                StartCoroutine(FlipBlock(true, () =>
                {
                    _afterFlip();
                }));
            }
            else
            {
                _afterFlip();
            }
        }

        /// <summary>
        /// Unlike the public overload, this one skips ResumeTimer, re-enables touch and always
        /// flips. The callback is invoked directly after _afterFlip, so it must not be null.
        /// </summary>
        private void Continue(System.Action callback)
        {
            ResumeSound();
            EnableTouch();

            StartCoroutine(FlipBlock(true, () =>
            {
                _afterFlip();
                callback();
            }));
        }

        private void _afterFlip()
        {
            // 時限爆弾
            StartBombBlockTimer();

            SingletonGameobject<BlockMoleController>.instance.ShowMoles();

            // Outside battle, boss and grand prix, a purchased freezer takes precedence over the
            // +3 sec item, which takes precedence over normal play. For example, with the freezer
            // purchased and the item equipped, only the freezer clock resumes and the timer is set
            // to frozen.
            if (!ZenleTiaUtils.IsBattleIngame() && !ZenleTiaUtils.IsBossIngame() && !ZenleTiaUtils.IsGrandPrixIngame())
            {
                if (freezedClock.gameFreezerPurchased)
                {
                    freezedClock.ResumeClockTimer();
                    timeManager.SetTimerFreezed();
                }
                else if (SharedData.instance.gameStart_Plus3SecItemEquipped)
                {
                    plusTime.Resume();
                }
                else
                {
                    timeManager.SetPlay();
                }
            }
            else
            {
                timeManager.SetPlay();
            }
        }
        #endregion ポーズ.再開

        #region ゲームクリア
        /// <summary>
        /// With 4 or fewer blocks left, the action is delayed 0.4 s and skipped if isCleared became
        /// true meanwhile, so a clear landing in that window cancels the time-over. With more
        /// blocks the action runs at once.
        /// </summary>
        public IEnumerator CheckClearWhenTimeOver(System.Action action)
        {
            if (remainBlock <= 4)
            {
                yield return new WaitForSeconds(0.4f);
                if (isCleared == false)
                {
                    action();
                }
            }
            else
            {
                action();
            }
        }

        public void Clear()
        {
            // The last phase ends the whole game; any earlier phase only advances to the next one.
            if (MapData.instance.IsLastPhase())
            {
                ClearAll();
            } 
            else
            {
                ClearStage();
            }
        }

        // 次のフェーズへ進む
        private void ClearStage()
        {
            // MapData's phase is advanced before the manager's own SetNextPhase. The stage-change
            // animation and the stage reset then run as two separate coroutines.
            MapData.instance.SetNextPhase();
            SetNextPhase();
            StartCoroutine(ChangeStageAnimation());
            StartCoroutine(ResetStage());
        }

        // 全フェーズクリア
        private void ClearAll()
        {
            // SetCleared also fires ClientEvents.GameEnd.
            SetCleared(true);
            PausePlay();
            ReleaseHint();
            ReleaseHammerMode();
            timeManager.SetClear();
            VisibleFooterPet(false);
            SetBlockSpaceWarningOff();

            if (battleManager != null)
            {
                battleManager.Clear();
            }

            if (feverMode != null)
            {
                feverMode.Clear();
            }

            // Grand prix hands result handling to GrandPrixGameManager, which waits for the result
            // itself. Other modes initialise ResultManager here and mark the animation finished
            // once the boss clear or the clear animation completes.
            if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                grandPrixGameManager.Finish(true);
            }
            else
            {
                GetComponent<ResultManager>().Init();

                if (ZenleTiaUtils.IsBossIngame())
                {
                    bossGameManager.Clear(() =>
                    {
                        GetComponent<ResultManager>().isFinishAnimation = true;
                    });
                }
                else
                {
                    resultAnimation.PlayAnimation(ResultAnimation.AnimationType.CLEAR, () =>
                    {
                        GetComponent<ResultManager>().isFinishAnimation = true;
                    });
                }
            }
        }
        #endregion ゲームクリア

        #region ゲーム失敗
        public void TimeOver(bool hasNextChance)
        {
            // Captured before ReleaseHint and ReleaseHammerMode below turn those modes off.
            reUseHint = SingletonGameobject<ManualHint>.instance.isHintMode;
            reUseHammer = isHammerMode;
            PausePlay();
            ResetCombo();

            ReleaseHint();
            ReleaseHammerMode();
            ReleaseHurryUp();
            SetBlockSpaceWarningOff();

            // The timer sits in transition while CheckClearWhenTimeOver decides whether time-over
            // still applies.
            timeManager.SetTransition();

            StartCoroutine(CheckClearWhenTimeOver(() => 
            {
                VisibleFooterPet(false);

                // After the time-over animation, grand prix fails without the hint sequence.
                // Normal modes fail with the hint when there is no next chance, or flip blocks and
                // show TimeOverLayer when there is. Bonus mode skips Fail entirely: it sets the
                // timer to clear and marks the result animation finished at once.
                resultAnimation.PlayAnimation(ResultAnimation.AnimationType.TIMEOVER, () =>
                {
                    if (ZenleTiaUtils.IsGrandPrixIngame())
                    {
                        Fail(false);
                    }
                    else if (ZenleTiaUtils.IsBonusIngame() == false)
                    {
                        if (!hasNextChance)
                        {
                            Fail(true);
                        }
                        else
                        {
                            StartCoroutine(FlipBlock(false, () =>
                            {
                                timeManager.SetStop();
                                SceneManager.instance.ShowLayer(
                                    "TimeOverLayer",
                                    SceneManager.HidePrevLayerType.ONE,
                                    null,
                                    null
                                );
                            }));
                        }
                    }
                    else
                    {
                        PausePlay();
                        ReleaseHint();
                        ReleaseHammerMode();
                        timeManager.SetClear();

                        GetComponent<ResultManager>().Init();
                        GetComponent<ResultManager>().isFinishAnimation = true;
                    }
                });
            }));
        }

        public void Fail(bool isShowHint)
        {
            // Passing false still fires ClientEvents.GameEnd through SetCleared.
            SetCleared(false);

            // Touch is disabled and nothing in this method re-enables it.
            DisableTouch();

            timeManager.SetFail();

            if (battleManager != null)
            {
                battleManager.Clear();
            }

            if (feverMode != null)
            {
                feverMode.Clear();
            }

            if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                grandPrixGameManager.Finish(false);
            }
            else
            {
                GetComponent<ResultManager>().Init();

                // With the hint, HintForFail waits 1 s and shows the last hint for 2 s before the
                // door starts closing, so CloseDoor begins about 3 s later than without it.
                if (isShowHint)
                {
                    StartCoroutine(HintForFail(() =>
                    {
                        CloseDoor(() =>
                        {
                            GetComponent<ResultManager>().isFinishAnimation = true;
                        });
                    }));
                }
                else
                {
                    CloseDoor(() =>
                    {
                        GetComponent<ResultManager>().isFinishAnimation = true;
                    });
                }
            }
        }

        public void FailByTimeOverLayer()
        {
            PausePlay();

            // Flips with the same argument Continue uses, then takes the failure path with the
            // hint sequence.
            StartCoroutine(FlipBlock(true, () =>
            {
                Fail(true);
            }));
        }

        private IEnumerator HintForFail(System.Action action)
        {
            yield return new WaitForSeconds(1.0f);

            // UseLastHint runs as its own coroutine; the 2 s wait below is not tied to its
            // completion.
            StartCoroutine(SingletonGameobject<ManualHint>.instance.UseLastHint());

            yield return new WaitForSeconds(2.0f);

            SingletonGameobject<ManualHint>.instance.ReleaseHint();
            action();
        }
        #endregion ゲーム失敗

        #region フラグ/サウンド/クリック操作等
        // Clear状態の取得設定(true:クリア false:ゲームオーバー)
        public void SetCleared(bool cleared)
        {
            // Every call fires GameEnd, whether the game was cleared or failed.
            isCleared = cleared;
            ClientEvents.GameEnd();
        }

        public bool GetCleared()
        {
            return isCleared;
        }

        //ゲームストップ ポーズ画面などから呼ばれるメソッド
        public void PausePlay()
        {
            PauseSound();
            ClearSelectedBlockStack();
            DisableTouch();
            ReleaseHint();

            // The freezer clock is paused only in the same modes where _afterFlip may resume it.
            if (!ZenleTiaUtils.IsBattleIngame() && !ZenleTiaUtils.IsBossIngame() && !ZenleTiaUtils.IsGrandPrixIngame())
            {
                freezedClock.PauseClockTimer();
            }

            // blockBomb is null until CreateBombBlock has run. Each bomb stops its countdown
            // before ResetBombBlock.
            if (blockBomb != null)
            {
                for (int i = 0; i < blockBomb.Length; i++)
                {
                    blockBomb[i].GetComponent<BlockBomb>().StopBombBlock();
                }
            }
            ResetBombBlock();

            // Runs after DisableTouch above, so its touch setting is the last one applied here.
            EnableTouchPause();
        }

        private void PauseSound()
        {
            SoundManager.instance.PauseBGM();
            SoundManager.instance.PauseSound("close_soon");
            SoundManager.instance.PauseSound("special_status");

            if (ZenleTiaUtils.IsBossIngame())
            {
                bossGameManager.PauseBoss();
            }
        }

        private void ResumeSound()
        {
            SoundManager.instance.ResumeBGM();

            // Looping sounds are restarted with PlaySound rather than resumed, and only if their
            // condition still holds: close_soon for hurry-up or the block-space warning,
            // special_status for hammer mode.
            if (isHurryUpMode || isBlockSpaceWarning)
            {
                SoundManager.instance.PlaySound("close_soon", true);
            }

            if (isHammerMode)
            {
                SoundManager.instance.PlaySound("special_status", true);
            }

            if (ZenleTiaUtils.IsBossIngame())
            {
                bossGameManager.ResumeBoss();
            }
        }

        public void ResetUI()
        {
            remainBlockLabel.text = "0";
            removableBlockLabel.text = "0";

            timeManager.ResetTimer();
        }

        /// <summary>
        /// Works as a test-and-set. The first call returns true and sets the flag; later calls
        /// return false until ReleasePressedItemsOrPause clears it.
        /// </summary>
        public bool IsAvailablePressedItemsOrPause()
        {
            if (!isPressedItemsOrPause)
            {
                isPressedItemsOrPause = true;
                return true;
            }

            return false;
        }

        private IEnumerator ReleasePressedItemsOrPause()
        {
            yield return new WaitForSeconds(0.5f);
            isPressedItemsOrPause = false;
        }


        public Transform GetPetTransform()
        {
            // Transform.Find returns null when the footer has no child named Pet1.
            return footer.transform.Find("Pet1");
        }

        #endregion フラグ/サウンド操作等

        #region アイテム
        public void SetTreasureTimeBlock(float time)
        {
            extendTimeByTreasure = time;
        }

        public delegate void OnRemoveBlocks(Block firstBlock, int comboCount, BlockItem.ItemType itemType);
        #endregion アイテム

        #region インスペクター
        //ハンマー・シャッフル・ヒントのいずれかのモード中かどうか
        public bool IsAnyMode
        {
            // True when any of hammer, shuffle or hint mode is active.
            get { return this.isHammerMode || this.isShuffleMode || SingletonGameobject<ManualHint>.instance.isHintMode; }
        }

        //ブロック点滅の加速が有効かどうか
        public bool IsBlinkBlockBoostEnabled
        {
            get { return this.blinkBlockBoostEnabled; }
        }
        #endregion インスペクター

        #region ブロック生成/表示
        public void ChangeBlock(GameLogic.Blocks type, int pairs, object paramData = null)
        {
            logicManager.ChangeBlocks(type, pairs, paramData);
        }

        public void CreateBombBlock()
        {
            // PvP bomb blocks are reset first. A new pool is then sized by the logic's bomb count,
            // with each instance added inactive under blockGrid and the index restarted at 0.
            ResetPvpBombBlock();

            blockBombIndex = 0;

            blockBombMax = logicManager.GetBombBlockCount();

            blockBomb = new GameObject[blockBombMax];

            for (int i = 0; i < blockBombMax; i++)
            {
                blockBomb[i] = NGUITools.AddChild(blockGrid, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBomb", true));
                blockBomb[i].SetActive(false);
            }
        }

        public void CreateDestinyBlock()
        {
            // Same pooling pattern as CreateBombBlock, sized by the logic's destiny block count.
            blockDestinyIndex = 0;

            blockDestinyMax = logicManager.GetDestinyBlockCount();

            blockDestiny = new GameObject[blockDestinyMax];

            for (int i = 0; i < blockDestinyMax; i++)
            {
                blockDestiny[i] = NGUITools.AddChild(blockGrid, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockDestiny", true));
                blockDestiny[i].SetActive(false);
            }
        }

        public void PlayCreatedBlockAnimation(
                Block block,
                GameLogic.BlockCreationInfo.CreationType blockCreationType = GameLogic.BlockCreationInfo.CreationType.Normal,
                bool playSound = true,
                object paramData = null
            )
        {
            if (playSound)
            {
                // Every creation type other than InfiniteBlocks plays the boss sound id.
                string soundId = (blockCreationType == GameLogic.BlockCreationInfo.CreationType.InfiniteBlocks)
                    ? "infinite_block_create"
                    : "boss_tutu_block";
                SoundManager.instance.PlaySound(soundId, false);
            }

            // The special creation effect is used only for non-Normal types that are neither bomb
            // nor PvP bomb blocks. Everything else gets the plain change animation, and PvP bomb
            // blocks also start the bomb timer.
            if (blockCreationType != GameLogic.BlockCreationInfo.CreationType.Normal
                && !logicManager.IsBombBlock(block.shape)
                && !logicManager.IsPvpBombBlock(block.shape)
            )
            {
                block.PlayBlockCreationEffect(blockCreationType, paramData);
            }
            else
            {
                block.StartChangeAnim();

                if (logicManager.IsPvpBombBlock(block.shape))
                {
                    StartBombBlockTimer();
                }
            }
        }
        #endregion ブロック生成/表示

        #region ランキングミッション
        private void InitMisionRankingMissions()
        {
            if (SharedData.instance.missionRankingMissions != null)
            {
                foreach (RankingMissionProgress rm in SharedData.instance.missionRankingMissions)
                {
                    // Each tracked mission type starts at a count of 0. SetMissionRankingMissions
                    // increments only types added here.
                    missionRankingMissions.Add(rm.type, 0);

                    // 対象コンボ数解析
                    switch(rm.type)
                    {
                        case RankingMissionType.COMBO_5:
                            rankingMissionComboType = RankingMissionType.COMBO_5;
                            rankingMissionCombo = 5;
                        break;
                        case RankingMissionType.COMBO_7:
                            rankingMissionComboType = RankingMissionType.COMBO_7;
                            rankingMissionCombo = 7;
                        break;
                        case RankingMissionType.COMBO_10:
                            rankingMissionComboType = RankingMissionType.COMBO_10;
                            rankingMissionCombo = 10;
                        break;
                    }

                    // 対象色解析
                    if(
                        rm.type == RankingMissionType.BLUE_BLOCK_CLEAR
                        || rm.type == RankingMissionType.BROWN_BLOCK_CLEAR
                        || rm.type == RankingMissionType.DARKBROWN_BLOCK_CLEAR
                        || rm.type == RankingMissionType.GREEN_BLOCK_CLEAR
                        || rm.type == RankingMissionType.PINK_BLOCK_CLEAR
                        || rm.type == RankingMissionType.PURPLE_BLOCK_CLEAR
                        || rm.type == RankingMissionType.RED_BLOCK_CLEAR
                        || rm.type == RankingMissionType.YELLOW_BLOCK_CLEAR
                    )
                    {
                        rankingMissionColorType = rm.type;
                        // The mission enum value minus 25 is used as the seq for the block group
                        // lookup. extraInfo is then a 1-based offset into that group, so startNum
                        // 10 with extraInfo "3" gives colour 12. Int32.Parse throws on non-numeric
                        // extraInfo.
                        int colorNum = (int)rankingMissionColorType - 25;
                        var bd = new BlockGroupData();
                        List<BlockGroup> blockGroup = bd.GetBlockGroupData();
                        BlockGroup colors = blockGroup.Find(r => r.seq == colorNum);
                        if (colors != null)
                        {
                            rankingMissionColor = colors.startNum + (Int32.Parse(rm.extraInfo) - 1);
                        }
                    }
                }
            }
        }

        private void SetMissionRankingMissions(RankingMissionType type)
        {
            // Untracked types are ignored. Every increment rewrites the whole progress string
            // under the "rankingMissions" key.
            if (missionRankingMissions.ContainsKey(type))
            {
                missionRankingMissions[type]++;
                PlayerPrefs.SetString("rankingMissions", GetMissionRankingMissions());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Builds "id:count," per tracked mission, keeping the trailing comma. For example,
        /// missions 7 and 9 with counts 2 and 0 give "7:2,9:0,". The result is empty when nothing
        /// is tracked, and tracked types with no matching SharedData entry are skipped.
        /// </summary>
        public string GetMissionRankingMissions()
        {
            string missionRankingMissionString = string.Empty;
            RankingMissionProgress missionRankingMission;

            foreach (var temp in missionRankingMissions)
            {
                missionRankingMission = null;
                missionRankingMission = SharedData.instance.missionRankingMissions.Find(r => r.type == temp.Key);
                if (missionRankingMission != null)
                {
                    missionRankingMissionString += missionRankingMission.id + ":" +  temp.Value + ",";
                }
            }

            return missionRankingMissionString;
        }

        private void CheckRankingMissionBlockColor(Block block1)
        {
            // The shape goes through SpecialToNormal before it is compared with the colour
            // computed in InitMisionRankingMissions.
            if (logicManager.SpecialToNormal(block1.shape) == rankingMissionColor)
            {
                SetMissionRankingMissions(rankingMissionColorType);
            }
        }
        #endregion ランキングミッション

        #region ミッションブロック
        private void SetMissionBlock()
        {
            // Only mission-block stages swap the remaining-block display for the mission panel.
            if (MapData.instance.GetStageDetailType() == StageDetailType.MISSION_BLOCK)
            {
                remainBlockGO.SetActive(false);
                missionBlockGO.SetActive(true);

                // The BlockItem child is a hidden template that is cloned once per non-zero count.
                GameObject parent = missionBlockGO.transform.Find("BlockItem").gameObject;
                parent.SetActive(false);
                
                if (MapData.instance.GetPhaseCount() > 0)
                {
                    int[] countList = SingletonGameobject<BlockMissoinController>.instance.GetBlockCountList();

                    missionBlockItemClone = new GameObject[countList.Length];
                    missionBlockCountText = new UILabel[countList.Length];
                    missionBlockSpine = new GameObject[countList.Length];

                    // Zero counts leave null slots, so the three arrays stay index-aligned with
                    // countList and slot i maps to mission idx i + 1.
                    for (int i = 0; i < countList.Length; i++)
                    {
                        if (countList[i] > 0)
                        {
                            missionBlockItemClone[i] = NGUITools.AddChild(missionBlockGO, parent);
                            missionBlockItemClone[i].SetActive(true);

                            GameObject iconGO = missionBlockItemClone[i].transform.Find("Icon").gameObject;
                            missionBlockSpine[i] = ZenleTiaUtils.AttachSpine(iconGO, "ingame", "BlockMission");
                            if (missionBlockSpine[i] != null)
                            {
                                int idx = i + 1;
                                missionBlockSpine[i].GetComponent<BlockMission>().Initialize(idx);
                                // The spine child path is built from the same 1-based idx passed
                                // to Initialize.
                                MeshRenderer spineMeshRenderer = missionBlockSpine[i].transform.Find(idx + "/Enable").GetComponent<MeshRenderer>();
                                spineMeshRenderer.sortingLayerName = "Layer1";
                            }

                            UIPanel missionCountPanel = missionBlockItemClone[i].transform.Find("Count").GetComponent<UIPanel>();
                            missionBlockCountText[i] = missionBlockItemClone[i].transform.Find("Count/Text").GetComponent<UILabel>();
                            missionBlockCountText[i].text = countList[i].ToString();
                        }
                    }

                    // Reposition lays out the clones that were just added to the grid.
                    missionBlockGO.GetComponent<UIGrid>().Reposition();
                }
            }
        }

        private void ClearMissionBlock()
        {
            if (MapData.instance.GetStageDetailType() == StageDetailType.MISSION_BLOCK)
            {
                // Destroys each slot of the clone array that SetMissionBlock filled for this stage
                // type.
                for (int i = 0; i < missionBlockItemClone.Length; i++)
                {
                    Destroy(missionBlockItemClone[i]);
                }
            }
        }
        #endregion ミッションブロック

        #region デバッグ
        private void ClearTest()
        {
        }

        private void FailTest()
        {
        }
        #endregion デバッグ

        #region フィーバー
        public void AddComboTime(float addTime)
        {
            comboTime += addTime;
        }

        public void AddFeverTime(float addTime)
        {
            // Does nothing when there is no fever mode.
            if (feverMode != null)
            {
                feverMode.AddFeverModeTime(addTime);
            }
        }
        #endregion フィーバー

        #region インフィニティブロック
        public int GetRemovableBlockPairCount()
        {
            return logicManager.removableBlock;
        }

        public int GetBlankBlockCount()
        {
            return logicManager.blankBlockCount;
        }

        public GameObject[] CreateBlocks(List<GameLogic.BlockCreationInfo> blockCreationInfos, int blockDesignGroupCount)
        {
            GameObject[] createdBlocks = logicManager.CreateBlockPairsAfterPlaying(blockCreationInfos, blockDesignGroupCount);
            // A null return from the logic is counted as zero created blocks.
            int createCount = (createdBlocks != null) ? createdBlocks.Length : 0;

            if (createCount > 0)
            {
                // The TIME check looks at the requested creation infos, and raises
                // extendTimeByTimeBlock to at least 1 without lowering a larger value.
                var timeBlock = blockCreationInfos.Find(bc => bc.blockType == GameLogic.Blocks.TIME);
                if (timeBlock != null)
                {
                    extendTimeByTimeBlock = Mathf.Max(extendTimeByTimeBlock, 1f);
                }

                // Grouping, positions, stage status, blinking, boss position and the space warning
                // are refreshed only when at least one block was created.
                SingletonGameobject<BlockGearController>.instance.SetBlockGroup();
                SingletonGameobject<BlockGearController>.instance.SetBlockPosition();
                CheckStageStatus();

                ResetBlinkBlock(true);

                if (ZenleTiaUtils.IsBossIngame())
                {
                    bossGameManager.ResetZenletiaPosition(createCount);
                }

                RefreshBlockSpaceWarning();
            }

            return createdBlocks;
        }

        public void DeleteBlocks(GameObject[] blocks)
        {
            // Mid-game deletion reuses the auto-timer removal path.
            RemoveBlocksByAutoTimer(blocks);
        }
        #endregion インフィニティブロック

        private enum Texts
        {
            READY,
            GO,
            COUNTDOWN
        }
    }
}
