/*
 * Counts down a timer for each registered group of block objects and, once it runs out, passes the
 * group to the deletion callback given at setup. Initialize must run before Register. Update does
 * nothing before Initialize, after Clear, or while paused. Each frame it subtracts the frame time
 * from every group, calls the callback for groups that have run out, then drops them from the
 * list.
 */
namespace Zenletia.Game
{
    using System;
    using System.Collections.Generic;
    using static GameLogic;
    using UnityEngine;

    /// <summary>생존 모드 등으로 생성된 블록이 일정 시간에 의해 파괴되는 로직을 수행하는 클래스.</summary>
    public class DestroyBlocksByTime : MonoBehaviour
    {
        /// <summary>
        /// One registered group and its remaining time. With destroyTime 2 and frames of 0.5, Check
        /// returns false on the fourth call.
        /// </summary>
        private class BlockInfo
        {
            public BlockInfo(GameObject[] blocks, float leftDestroyTime)
            {
                this.blocks = blocks;
                this.leftDestroyTime = leftDestroyTime;
            }
            public GameObject[] blocks { get; private set; }
            private float leftDestroyTime;
            public bool Check(float deltaTime)
            {
                leftDestroyTime -= deltaTime;
                return leftDestroyTime > 0f;
            }
        }
        private List<BlockInfo> blockInfos = null;
        private List<BlockInfo> tempList = null;
        private bool pause = false;
        private Action<GameObject[]> blockDeleteFunc;
        public void Initialize(Action<GameObject[]> blockDeleteFunc)
        {
            this.blockDeleteFunc = blockDeleteFunc;
            this.blockInfos = new List<BlockInfo>();
            this.tempList = new List<BlockInfo>();
            pause = false;
        }
        public void Clear()
        {
            this.blockDeleteFunc = null;
            this.blockInfos = null;
            this.tempList = null;
        }
        public void Pause()
        {
            this.pause = true;
        }
        public void Resume()
        {
            this.pause = false;
        }
        public void Register(GameObject[] blocks, float destroyTime)
        {
            this.blockInfos.Add(new BlockInfo(blocks, destroyTime));
        }
        private void Update()
        {
            if(this.blockInfos != null == false || this.pause)
                return;
            this.blockInfos.ForEach((BlockInfo info) =>
            {
                if(info.Check(Time.deltaTime) == false)
                {
                    this.blockDeleteFunc.Invoke(info.blocks);
                    // Expired entries are collected here and removed after the loop, so that
                    // blockInfos is not changed while its own ForEach is walking it.
                    this.tempList.Add(info);
                }
            });
            this.tempList.ForEach((BlockInfo b) => 
            {
                this.blockInfos.Remove(b);
            });
            this.tempList.Clear();
        }
    }
}
