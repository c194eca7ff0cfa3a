/*
 * Supplies blocks for the endless mode: random lists of block types for new spawns, and grouping
 * of spawned blocks that should vanish after a set time. GetRandomBlocks draws pairs of types from
 * the weighted table in testBlockCreationStep. ProcessBlocksToDestroy sorts newly created objects
 * by type and keeps only the types that have a configured delete time. It reports each type group,
 * with that time, through a callback supplied by the caller.
 */
namespace Zenletia.Game
{
    using System;
    using System.Collections.Generic;
    using static GameLogic;
    using UnityEngine;
    using Random = UnityEngine.Random;

    /// <summary>생존 모드 등에서 사용되는 무한 블록 관련 데이터.</summary>
    public class InfiniteBlockData : MonoBehaviour
    {
        [SerializeField]
        private List<BlockDestroyByTimeInfo> blockDestroyByTimeInfos = null;
        [SerializeField]
        private BlockCreationStep testBlockCreationStep = null;

        /// <summary>
        /// A scratch map that is reused across ProcessBlocksToDestroy calls; it is created on first
        /// use and emptied at the end of each call.
        /// </summary>
        private Dictionary<Blocks, DestroyBlockInfo> tempBlocksToDestroy;

        [Serializable]
        public class BlockDestroyByTimeInfo
        {
            [SerializeField]
            private Blocks blockType = Blocks.NONE;
            [SerializeField]
            private float deleteTime = 0f;
            public float DeleteTime { get { return this.deleteTime; } }
            public bool IsSame(Blocks checkType)
            {
                return this.blockType == checkType;
            }
        }
        /// <summary>
        /// A weighted recipe for one spawn: how many blocks to make, the chance of each type, and
        /// which types may be paired with a partner of a different type.
        /// </summary>
        [Serializable]
        private class BlockCreationStep
        {
            [Serializable]
            public class BlockProbability
            {
                public Blocks blockType = Blocks.NONE;
                public float probability = 0f;
                public bool connectToNormal = false;
                public bool isEnable = true;
            }
            public int blockDesignCount = 0;

            //블럭 생성 개수
            public int blockCountMin = 0;
            public int blockCountMax = 0;

            //확률
            public BlockProbability[] blockProbabilities = null;

            // blockCountMin, Max를 1/2처리한 Pair 갯수.
            private int blockPairMin = 0;
            private int blockPairMax = 0;

            // 일반 블럭이랑 나오는 타입들만.
            private List<BlockProbability> connectToNormalBlockProbabilities = null;

            private List<Blocks> tempCreateBlockTypes = null;

            /// <summary>
            /// Returns types in pairs, so the count is always even. It returns the same list
            /// instance on every call, so a caller still holding the previous result sees it
            /// cleared and refilled.
            /// </summary>
            public List<Blocks> Create()
            {
                //최초 한번만 초기화.
                if(blockPairMax == 0)
                {
                    blockPairMin = blockCountMin / 2;
                    blockPairMax = blockCountMax / 2;

                    connectToNormalBlockProbabilities = new List<BlockProbability>();
                    foreach(var iter in blockProbabilities)
                    {
                        if(iter.isEnable && iter.connectToNormal)
                        {
                            this.connectToNormalBlockProbabilities.Add(iter);
                        }
                    }
                    tempCreateBlockTypes = new List<Blocks>();
                }           
                tempCreateBlockTypes.Clear();

                // The integer Random.Range excludes its upper bound, hence the +1. With
                // blockCountMin 5 and blockCountMax 9, the pair count is 2, 3 or 4, which gives 4
                // to 8 types.
                var randomPairCount = Random.Range(blockPairMin, blockPairMax + 1);
                for(int i = 0; i < randomPairCount; ++i)
                {
                    var blockProbability = GetRandomBlockType(blockProbabilities);
                    var childBlockProbability = blockProbability;
                    // A type flagged connectToNormal gets a partner drawn only from the enabled
                    // connectToNormal types; any other type is paired with itself.
                    if(blockProbability.connectToNormal)
                    {
                        childBlockProbability = GetRandomBlockType(this.connectToNormalBlockProbabilities);
                    }

                    tempCreateBlockTypes.Add(blockProbability.blockType);
                    tempCreateBlockTypes.Add(childBlockProbability.blockType);
                }

                return tempCreateBlockTypes;
            }

            /// <summary>
            /// Roulette selection over the enabled entries. With weights A 1 and B 3 the total is
            /// 4; a roll of 2.5 is not below A's running sum of 1 but is below B's 4, so B is
            /// returned.
            /// </summary>
            private BlockProbability GetRandomBlockType(IList<BlockProbability> probabilityList)
            {
                float maxProbabilityValue = 0f;
                foreach(var iter in probabilityList)
                {
                    if(iter.isEnable == false)
                        continue;
                    maxProbabilityValue += iter.probability;
                }

                float randomValue = Random.Range(0f, maxProbabilityValue);
                
                float tempValue = 0f;
                foreach(var iter in probabilityList)
                {
                    if(iter.isEnable == false)
                        continue;
                    tempValue += iter.probability;
                    if(randomValue < tempValue)
                    {
                        return iter;
                    }
                }
                // Reached when the roll lands exactly on the total, which the float Random.Range
                // can return, or when every enabled weight is zero. In that case the first entry
                // is returned whether or not it is enabled.
                return probabilityList[0];
            }
        }


        public class DestroyBlockInfo
        {
            public DestroyBlockInfo(float deleteTime)
            {
                this.objs = new List<GameObject>();
                this.deleteTime = deleteTime;
            }
            public List<GameObject> objs { get; private set; }
            public float deleteTime { get; private set; }
            public void AddObjects(GameObject obj)
            {
                this.objs.Add(obj);
            }
        }

        /// <summary>
        /// blockObjects and blockCreationInfos are read together by index, so both must describe
        /// the same blocks in the same order. Objects of types X, Y, X, with only X configured at 5
        /// seconds, lead to one callback with two objects and 5; the Y object is not reported.
        /// </summary>
        public void ProcessBlocksToDestroy(GameObject[] blockObjects, List<BlockCreationInfo> blockCreationInfos, Action<GameObject[], float> ProcessFunc)
        {
            if(this.tempBlocksToDestroy == null)
            {
                this.tempBlocksToDestroy = new Dictionary<Blocks, DestroyBlockInfo>();
            }
            for(int i=0; i< blockObjects.Length; ++i)
            {
                var block = blockObjects[i];
                var blockType = blockCreationInfos[i].blockType;

                // Find returns the first matching entry, so a type listed twice uses the earlier
                // delete time.
                var blockInfo = this.blockDestroyByTimeInfos.Find((BlockDestroyByTimeInfo info) => 
                {
                    return info.IsSame(blockType);
                });
                if(blockInfo != null )
                {
                    if(this.tempBlocksToDestroy.ContainsKey(blockType))
                    {
                        this.tempBlocksToDestroy[blockType].AddObjects(block);
                    }
                    else
                    {
                        var newInfo = new DestroyBlockInfo(blockInfo.DeleteTime);
                        newInfo.AddObjects(block);
                        this.tempBlocksToDestroy.Add(blockType, newInfo);
                    }
                }
            }
            foreach(var iter in this.tempBlocksToDestroy)
            {
                var info = iter.Value;
                ProcessFunc.Invoke(info.objs.ToArray(), info.deleteTime);
            }
            this.tempBlocksToDestroy.Clear();
        }

        /// <summary>
        /// Returns false when the draw produced no pairs, which happens whenever the random pair
        /// count comes out as zero.
        /// </summary>
        public bool GetRandomBlocks(out List<Blocks> blockTypes, out int blockDesignGroupCount)
        {
            blockTypes = testBlockCreationStep.Create();
            blockDesignGroupCount = testBlockCreationStep.blockDesignCount;
            return blockTypes != null && blockTypes.Count > 0;
        }
    }
}
