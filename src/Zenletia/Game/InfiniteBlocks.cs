/*
 * Builds the blocks that fill the board over time in an endless mode, and hands them to a game
 * manager helper that places and deletes them. Initialize must run first: it creates every
 * collaborator, and it installs a manual creator that SetBlockGenerationInfo may swap for a
 * timer-driven one before StartGame. Both creators end up in CreateBlocks. CreateBlocks merges
 * queued delayed blocks into each batch, orders the batch, and asks the helper to place it. It
 * then either schedules timed deletions and raises onBlockCreation, or reports failure and tears
 * everything down through Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using static Zenletia.Game.GameLogic;

namespace Zenletia.Game
{
    public class InfiniteBlocks : MonoBehaviour
    {
        public delegate void OnBlockCreation(List<BlockCreationInfo> blockCreationInfos);
        public event OnBlockCreation onBlockCreation = null;

        public interface ICreator
        {
            bool DidStart { get; }
            void Begin();
            void End();
            void Pause();
            void Resume();
        }

        public interface IGameManagerHelper
        {
            int GetRemovableBlockPairCount();
            int GetBlankBlockCount();
            GameObject[] CreateBlocks(List<BlockCreationInfo> blockCreationInfos, int blockDesignGroupCount);
            void DeleteBlocks(GameObject[] blocks);
        }

        public const float LeftBlockWarningCount = 30;

        /// <summary>
        /// Supplied by Initialize; every block placement, deletion and board count query goes
        /// through it.
        /// </summary>
        IGameManagerHelper gameManagerHelper = null;
        System.Action onFailToCreateBlockFunc = null;
        ICreator blockCreator = null;
        InfiniteBlockData infiniteBlockData = null;
        DestroyBlocksByTime destroyBlocksByTime = null;
        InfiniteBlockDelayCreation infiniteBlockDelayCreation = null;
        InfiniteBlockPetSkillApplier infiniteBlockPetSkillApplier = null;
        /// <summary>
        /// Running sum of blocks the helper actually placed, not blocks requested, so partial
        /// batches add only what succeeded.
        /// </summary>
        int totalCreatedCount = 0;

        /// <summary>
        /// The manual creator set here stays in place unless SetBlockGenerationInfo replaces it.
        /// The deletion timer is wired to DeleteBlocks, so timed removals reach the helper.
        /// tempIndexList is allocated here, so SetChangableBlockTo needs Initialize to have run.
        /// </summary>
        public void Initialize(IGameManagerHelper gameManagerHelper, System.Func<Pet, PetSkill, bool> checkProbabilityFunc, System.Action onFailToCreateBlockFunc, System.Action<List<InfiniteBlockPetSkillApplier.PetSkillInfo>> onApplyPetSkillFunc)
        {
            this.gameManagerHelper = gameManagerHelper;
            this.onFailToCreateBlockFunc = onFailToCreateBlockFunc;

            blockCreator = new BlockCreateByManual();
            infiniteBlockData = AssetBundleManager.instance.LoadFrom<InfiniteBlockData>("ingame", "InfiniteBlockData", true);

            destroyBlocksByTime = gameObject.GetOrAddCompopent<DestroyBlocksByTime>();
            destroyBlocksByTime.Initialize(DeleteBlocks);

            infiniteBlockDelayCreation = new InfiniteBlockDelayCreation();

            infiniteBlockPetSkillApplier = gameObject.GetOrAddCompopent<InfiniteBlockPetSkillApplier>();
            infiniteBlockPetSkillApplier.Initialize(checkProbabilityFunc);
            infiniteBlockPetSkillApplier.onApplyPetSkill += (List<InfiniteBlockPetSkillApplier.PetSkillInfo> petSkillInfos) =>
            {
                onApplyPetSkillFunc(petSkillInfos);
            };

            totalCreatedCount = 0;

            tempIndexList = new List<int>();
        }

        /// <summary>
        /// Also runs after a failed batch. End stops a timer creator from calling back. The pet
        /// skill applier is only cleared, not dropped, so Pause, Resume and StartGame can still
        /// reach it.
        /// </summary>
        public void Clear()
        {
            gameManagerHelper = null;
            onFailToCreateBlockFunc = null;

            infiniteBlockData = null;
            infiniteBlockDelayCreation = null;

            if (blockCreator != null)
            {
                blockCreator.End();
                blockCreator = null;
            }

            if (destroyBlocksByTime)
            {
                destroyBlocksByTime.Clear();
                destroyBlocksByTime = null;
            }

            if (infiniteBlockPetSkillApplier)
            {
                infiniteBlockPetSkillApplier.Clear();
            }
        }

        /// <summary>
        /// Components are tested with Unity's bool conversion, which is false once they are
        /// destroyed as well as when null.
        /// </summary>
        public void Pause()
        {
            if (blockCreator != null)
            {
                blockCreator.Pause();
            }
            if (destroyBlocksByTime)
            {
                destroyBlocksByTime.Pause();
            }
            if (infiniteBlockPetSkillApplier)
            {
                infiniteBlockPetSkillApplier.Pause();
            }
        }

        public void Resume()
        {
            if (blockCreator != null)
            {
                blockCreator.Resume();
            }
            if (destroyBlocksByTime)
            {
                destroyBlocksByTime.Resume();
            }
            if (infiniteBlockPetSkillApplier)
            {
                infiniteBlockPetSkillApplier.Resume();
            }
        }

        /// <summary>
        /// An empty or null list keeps the manual creator. A non-empty one installs the timer
        /// component, which feeds CreateBlocksByCondition. The started check only logs; the swap
        /// still happens.
        /// </summary>
        public void SetBlockGenerationInfo(List<InfiniteMatch> blockGenerations)
        {
            if (blockCreator.DidStart)
            {
                TLog.LogError("InfiniteBlocks> invalid call: SetBlockGenerationInfo().. game alrerady started.");
            }

            if (blockGenerations != null && blockGenerations.Count > 0)
            {
                InfiniteBlocksCreateByTimer creater = gameObject.GetOrAddCompopent<InfiniteBlocksCreateByTimer>();
                creater.Initialize(blockGenerations, infiniteBlockData, CreateBlocksByCondition);
                blockCreator = creater;
            }
        }

        public void StartGame()
        {
            TLog.Log("---------- start infinite mode.");
            
            blockCreator.Begin();
            infiniteBlockPetSkillApplier.StartGame();
        }

        public void AppendDelayCreation(string userMid, BlockCreationInfo blockCreationInfo, int blockCount)
        {
            infiniteBlockDelayCreation.Append(userMid, blockCreationInfo, blockCount);
        }

        public void CreateBlocksByManual(List<Blocks> blockTypes, int blockDesignGroupCount)
        {
            CreateBlocks(blockTypes, blockDesignGroupCount);
        }

        void CreateBlocksByCondition(List<Blocks> blockTypes, int blockDesignGroupCount)
        {
            CreateBlocks(blockTypes, blockDesignGroupCount);
        }

        /// <summary>
        /// Returns false on an odd partial placement or when the board has neither blank cells nor
        /// removable pairs; on false it notifies the failure callback and calls Clear.
        /// </summary>
        bool CreateBlocks(List<Blocks> originalBlockTypes, int blockDesignGroupCount)
        {
            bool createSuccess = true;

            List<BlockCreationInfo> blockCreationInfos = ApplyBlockDelayCreation(originalBlockTypes);
            // Orders PVP_NPC entries first, then PVP_BOMB, then the rest by enum order. For
            // example, {NORMAL, PVP_BOMB, PVP_NPC} becomes {PVP_NPC, PVP_BOMB, NORMAL}. List.Sort
            // is unstable, so entries that compare equal may swap.
            blockCreationInfos.Sort((BlockCreationInfo l, BlockCreationInfo r) =>
            {
                if (l.blockType == r.blockType)
                {
                    return 0;
                }
                if (l.blockType == Blocks.PVP_NPC)
                {
                    return -1;
                }
                if (r.blockType == Blocks.PVP_NPC)
                {
                    return 1;
                }
                if (l.blockType == Blocks.PVP_BOMB)
                {
                    return -1;
                }
                if (r.blockType == Blocks.PVP_BOMB)
                {
                    return 1;
                }
                return l.blockType.CompareTo(r.blockType);
            });

            GameObject[] createdBlocks = gameManagerHelper.CreateBlocks(blockCreationInfos, blockDesignGroupCount);
            int createdBlockCount = createdBlocks != null ? createdBlocks.Length : 0;

            // A short but even placement still counts as success. For example, 10 requested and 8
            // placed only logs a warning, while 7 placed fails.
            if (createdBlockCount != blockCreationInfos.Count)
            {
                if (createdBlockCount % 2 != 0)
                {
                    createSuccess = false; //게임에서는 Pair를 강제로 생성시키기때문.
                }

                TLog.LogWarningFormat("InfiniteBlocks> fail to create block... total: {0}, success: {1}, left empty block count: {2}", blockCreationInfos.Count.ToString(), createdBlockCount.ToString(), gameManagerHelper.GetBlankBlockCount().ToString());
            }
            totalCreatedCount += createdBlockCount;

            // Checked after every batch, even a full one, because a full board with no pair to
            // remove leaves play stuck.
            if (gameManagerHelper.GetBlankBlockCount() == 0 && gameManagerHelper.GetRemovableBlockPairCount() == 0)
            {
                createSuccess = false;
                TLog.LogWarning("InfiniteBlocks> no removable blocks.");
            }

            // Queued delayed blocks are consumed by this batch whether it succeeds or fails, so
            // they are never applied twice.
            infiniteBlockDelayCreation.Reset();

            if (createSuccess)
            {
                infiniteBlockData.ProcessBlocksToDestroy(createdBlocks, blockCreationInfos, (GameObject[] blocksToDelete, float deleteTime) =>
                {
                    destroyBlocksByTime.Register(blocksToDelete, deleteTime);
                });

                if (onBlockCreation != null)
                {
                    onBlockCreation(blockCreationInfos);
                }
            }
            else
            {
                if (onFailToCreateBlockFunc != null)
                {
                    onFailToCreateBlockFunc();
                }
                Clear();
            }

            return createSuccess;
        }

        /// <summary>
        /// Each incoming type becomes an entry tagged as InfiniteBlocks. Queued delayed entries are
        /// then merged in.
        /// </summary>
        List<BlockCreationInfo> ApplyBlockDelayCreation(List<Blocks> originalBlockTypes)
        {
            List<BlockCreationInfo> blockCreationInfos = new List<BlockCreationInfo>();
            originalBlockTypes.ForEach((ob) =>
            {
                blockCreationInfos.Add(new BlockCreationInfo(ob, BlockCreationInfo.CreationType.InfiniteBlocks));
            });

            if (infiniteBlockDelayCreation.CreationInfoCount == 0)
            {
                return blockCreationInfos;
            }

            foreach (var pair in infiniteBlockDelayCreation.creationInfos)
            {
                foreach (var subPair in pair.Value.blockCounts)
                {
                    // A queued entry that is itself NORMAL or QUESTION is appended its counted
                    // number of times, which grows the batch. Any other queued type overwrites
                    // existing changeable entries instead, so the batch size stays the same.
                    if (IsChangableBlock(subPair.Key.blockType))
                    {
                        for (int add = 0; add < subPair.Value; add++)
                        {
                            blockCreationInfos.Add(subPair.Key);
                        }
                    }
                    else
                    {
                        SetChangableBlockTo(blockCreationInfos, subPair.Key, subPair.Value);
                    }
                }
            }

            return blockCreationInfos;
        }

        /// <summary>
        /// Reused scratch buffer for SetChangableBlockTo, which avoids a new list on each call.
        /// </summary>
        List<int> tempIndexList;
        /// <summary>
        /// Takes the first changeCount NORMAL or QUESTION entries and drops the last one if the
        /// count is odd, so replacements come in even numbers. For example, changeCount 3 with 5
        /// changeable entries replaces 2. With only 1 changeable entry it replaces none. A
        /// changeCount of 0 also replaces none: one index is taken, then trimmed.
        /// </summary>
        void SetChangableBlockTo(List<BlockCreationInfo> blockCreationInfos, BlockCreationInfo toBlock, int changeCount)
        {
            tempIndexList.Clear();

            for (int i = 0; i < blockCreationInfos.Count; i++)
            {
                if (IsChangableBlock(blockCreationInfos[i].blockType))
                {
                    tempIndexList.Add(i);
                    if (tempIndexList.Count >= changeCount)
                    {
                        break;
                    }
                }
            }
            if (tempIndexList.Count % 2 != 0)
            {
                tempIndexList.RemoveAt(tempIndexList.Count - 1);
            }
            if (tempIndexList.Count > 0)
            {
                foreach (var index in tempIndexList)
                {
                    blockCreationInfos[index] = toBlock;
                }
            }
        }

        /// <summary>
        /// Only these two types may be overwritten by queued special blocks.
        /// </summary>
        bool IsChangableBlock(Blocks blockType)
        {
            return blockType == Blocks.NORMAL || blockType == Blocks.QUESTION;
        }

        void DeleteBlocks(GameObject[] blocks)
        {
            gameManagerHelper.DeleteBlocks(blocks);
        }

        /// <summary>
        /// Used when no generation schedule is set. It only tracks the started flag, because blocks
        /// arrive through CreateBlocksByManual, so pausing has nothing to stop.
        /// </summary>
        class BlockCreateByManual : ICreator
        {
            public bool DidStart { get; private set; }

            public void Begin()
            {
                DidStart = true;
            }

            public void End()
            {
                DidStart = false;
            }

            public void Pause()
            {
                
            }

            public void Resume()
            {
                
            }
        }
    }
}
