using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// Mission blocks (map cells 6201 to 6206, one kind each): a mission stage is cleared when
    /// no mission block is left. The counts are read from the board, so flipping the blocks and
    /// drawing them again counts nothing twice.
    /// </summary>
    public class BlockMissoinController : SingletonGameobject<BlockMissoinController>
    {
        const int FirstMissionBlock = 6201;
        const int MissionKinds = 6;

        GameLogic logicManager;
        GameObject scaledBlock;
        List<GameObject> missionList = new List<GameObject>();

        public void Initiliaze()
        {
            logicManager = BoardController.instance.LogicManager;
        }

        public void SetBlock(GameObject block)
        {
            GameObject spine = ZenleTiaUtils.AttachSpine(block, "ingame", "BlockMission");
            if (spine != null)
            {
                // The kind runs from 1 to 6: shape 6201 gives 1 and 6206 gives 6.
                spine.GetComponent<BlockMission>().Initialize(block.GetComponent<Block>().shape - FirstMissionBlock + 1);
                missionList.Add(spine);
            }
        }

        public void Scale(GameObject pressedBlock, GameObject scaled)
        {
            // This copy is not kept in missionList, so RemoveSetBlock leaves it; only
            // RemoveScaledBlock destroys it.
            scaledBlock = ZenleTiaUtils.AttachSpine(scaled, "ingame", "BlockMission");
            if (scaledBlock != null)
            {
                scaledBlock.GetComponent<BlockMission>().Initialize(pressedBlock.GetComponent<Block>().shape - FirstMissionBlock + 1);
            }
        }

        public void RemoveScaledBlock()
        {
            Destroy(scaledBlock);
        }

        /// <summary>Takes the removed block's mission overlay away.</summary>
        public void RemoveBlock(GameObject block)
        {
            // Destroyed overlays are dropped first, so the parent check below never reads a
            // destroyed object's transform.
            missionList.RemoveAll(m => m == null);
            // Walked backwards so RemoveAt does not skip the next entry.
            for (int i = missionList.Count - 1; i >= 0; i--)
            {
                if (missionList[i].transform.parent == block.transform)
                {
                    Destroy(missionList[i]);
                    missionList.RemoveAt(i);
                }
            }
        }

        /// <summary>How many mission blocks of each kind are left, kind 6201 first.</summary>
        public int[] GetBlockCountList()
        {
            int[] counts = new int[MissionKinds];
            // Every depth layer is counted, not only the top one.
            for (int z = 0; z < MapData.instance.NUM_DEPTH; z++)
                for (int y = 0; y < MapData.instance.NUM_ROW; y++)
                    for (int x = 0; x < MapData.instance.NUM_COL; x++)
                    {
                        int shape = logicManager.GetBlockShape(x, y, z);
                        if (logicManager.IsMissionBlock(shape))
                        {
                            // Index 0 holds shape 6201 and index 5 holds shape 6206.
                            counts[shape - FirstMissionBlock]++;
                        }
                    }
            return counts;
        }

        public bool IsClearMissionBlock()
        {
            // This is also true on a stage that never had mission blocks.
            foreach (int count in GetBlockCountList())
            {
                if (count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public void RemoveSetBlock()
        {
            for (int i = 0; i < missionList.Count; i++)
            {
                Destroy(missionList[i]);
            }
            Clear();
        }

        public void Clear()
        {
            missionList.Clear();
        }
    }
}
