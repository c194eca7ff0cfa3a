/*
 * Accumulates pending block creation counts per user key, and within each user per
 * BlockCreationInfo, so repeated requests merge into running totals. Append creates a user's entry
 * on first use, and Reset drops every entry. Both ToString overrides render the whole table as
 * text for logging.
 */
namespace Zenletia.Game
{
    using System.Collections.Generic;
    using System.Text;
    using static GameLogic;
using Zenletia.Model;
    using UnityEngine;

    /// <summary>생존 모드 멀티에서 블럭 타입 별로 블럭 생성 정보를 관리하는 클래스.</summary>
    public class InfiniteBlockDelayCreation
    {
        /// <summary>
        /// Totals for one user. The dictionary is created on the first Add, so it is still null on
        /// an instance that has never been added to.
        /// </summary>
        public class CreationInfo
        {
            public Dictionary<BlockCreationInfo, int> blockCounts { get; private set; }
            public void Add(BlockCreationInfo blockCreationInfo, int blockCount)
            {
                if(blockCounts == null)
                {
                    blockCounts = new Dictionary<BlockCreationInfo, int>();
                }
                // An equal key adds to the stored count instead of replacing it: adding 3 and then
                // 2 for the same BlockCreationInfo stores 5.
                if(blockCounts.ContainsKey(blockCreationInfo))
                {
                    blockCounts[blockCreationInfo] += blockCount;
                }
                else
                {
                    blockCounts.Add(blockCreationInfo, blockCount);
                }
            }
            public override string ToString()
            {
                var sb = new StringBuilder();
                foreach(var iter in this.blockCounts)
                {
                    sb.AppendFormat("{0}({1}) : {2}", iter.Key.blockType, iter.Key.creationType, iter.Value);
                    sb.AppendLine();
                }
                return sb.ToString();
            }
        }
        public InfiniteBlockDelayCreation()
        {
            this.creationInfos = new Dictionary<string, CreationInfo>();
        }
        public int CreationInfoCount { get { return this.creationInfos != null ? this.creationInfos.Count : 0; } }
        public Dictionary<string, CreationInfo> creationInfos { get; private set; }
        public void Reset()
        {
            this.creationInfos.Clear();
        }
        public void Append(string userMid, BlockCreationInfo blockCreationInfo, int blockCount)
        {
            CreationInfo info = null;
            // Each user key gets a single CreationInfo on its first Append, and later calls for
            // that key keep adding to it.
            if (!this.creationInfos.TryGetValue(userMid, out info))
            {
                info = new CreationInfo();
                this.creationInfos.Add(userMid, info);
            }
            info.Add(blockCreationInfo, blockCount);
        }
        public override string ToString()
        {
            // An empty table prints one summary line; otherwise each user key is followed by its
            // per-type lines.
            if (this.CreationInfoCount == 0)
            {
                return "InfiniteBlockDelayCreation> count: 0";
            }
            var sb = new StringBuilder("InfiniteBlockDelayCreation>");
            sb.AppendFormat("count : {0}", this.creationInfos.Count);
            sb.AppendLine();
            foreach(var iter in this.creationInfos)
            {
                sb.AppendFormat("{0}>", iter.Key);
                sb.AppendLine();
                sb.Append(iter.Value.ToString());
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }
}
