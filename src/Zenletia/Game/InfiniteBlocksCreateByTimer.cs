/*
 * Runs a schedule of block generations, each due a set number of seconds after Begin. It passes
 * each due entry's blocks and design-group count to the callback given in Initialize. Update
 * checks only the current entry and fires at most one per frame, and it calls End once the
 * schedule is exhausted.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using static Zenletia.Game.GameLogic;

namespace Zenletia.Game
{
    public class InfiniteBlocksCreateByTimer : MonoBehaviour, InfiniteBlocks.ICreator
    {
        public bool DidStart { get; private set; }

        System.Action<List<Blocks>, int> onCreateBlockFunc = null;
        bool checkTimer = false;
        bool pause = false;
        /// <summary>
        /// Real time since startup at Begin; time while paused still counts toward later entries.
        /// </summary>
        float startTime = 0;
        InfiniteBlockData infiniteBlockData = null;
        List<InfiniteMatch> blockGenerations = null;
        int currentBlockGenerationIndex = 0;

        public void Begin()
        {
            DidStart = true;

            checkTimer = true;
            pause = false;
            currentBlockGenerationIndex = 0;
            startTime = Time.realtimeSinceStartup;
        }

        public void End()
        {
            DidStart = false;
            checkTimer = false;
            onCreateBlockFunc = null;
        }

        public void Pause()
        {
            pause = true;
        }

        public void Resume()
        {
            pause = false;
        }

        public void Initialize(List<InfiniteMatch> blockGenerations, InfiniteBlockData infiniteBlockData, System.Action<List<Blocks>, int> onCreateBlockFunc)
        {
            this.infiniteBlockData = infiniteBlockData;
            this.blockGenerations = blockGenerations;
            this.onCreateBlockFunc = onCreateBlockFunc;
        }

        private void Update()
        {
            // Pausing only skips the checks. After Resume, entries that fell due during the pause
            // fire one per frame.
            if (!checkTimer || pause)
            {
                return;
            }

            if (currentBlockGenerationIndex >= blockGenerations.Count)
            {
                TLog.Log("block generation end.");
                End();
                return;
            }

            InfiniteMatch generationBlocks = blockGenerations[currentBlockGenerationIndex];
            float elapsedTime = Time.realtimeSinceStartup - startTime;
            // Entries must be in ascending time order. For example, with seconds {5, 3}, the
            // second entry waits until the first fires at 5s, then fires on the next frame.
            if (elapsedTime >= generationBlocks.second)
            {
                // The index advances before the callback, so an entry with no blocks is still
                // passed over.
                currentBlockGenerationIndex++;

                List<Blocks> blocksToCreate = generationBlocks.GetBlocksToCreate();
                if (blocksToCreate != null && blocksToCreate.Count > 0)
                {
                    onCreateBlockFunc(blocksToCreate, generationBlocks.usableBlockDesignCnt);
                }
            }
        }
    }
}
