/*
 * Singleton that puts spin and stop overlays on board blocks and, when triggered, turns every spin
 * block into one block type. Spin and stop overlays are kept in lists until RemoveSetBlock
 * destroys them, and a separate stop overlay can be placed on a pressed block and removed again.
 * Initialize must run before RemoveStopBlock, which uses the logic manager it stores.
 */
using UnityEngine;
using Zenletia.Support;
using System.Collections.Generic;
using Spine.Unity;

namespace Zenletia.Game
{
    public class BlockSpinStopController : SingletonGameobject<BlockSpinStopController>
    {
        GameLogic logicManager;
        int blockType;
        GameObject scaledBlock;
        List<GameObject> spinBlockList = new List<GameObject>();
        List<GameObject> stopBlockList = new List<GameObject>();

        public void Initialize()
        {
            logicManager = BoardController.instance.LogicManager;
        }

        public void SetSpinBlock(GameObject block)
        {
            GameObject obj = NGUITools.AddChild(block, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockSpin"));
            obj.GetComponent<BlockSpin>().Initialize();
            spinBlockList.Add(obj);
            // Each call rereads the spin target type, so the last value read applies to all spin
            // blocks.
            blockType = MapData.instance.GetSpinBlock();
        }

        public void SetStopBlock(GameObject block)
        {
            GameObject obj = NGUITools.AddChild(block, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockStop"));
            stopBlockList.Add(obj);
        }

        public void Scale(GameObject pressedBlock)
        {
            scaledBlock = NGUITools.AddChild(pressedBlock, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockStop"));
            scaledBlock.GetComponent<BlockStop>().Initialize();
            scaledBlock.GetComponent<BlockStop>().Scale();
        }

        public void RemoveScaledBlock()
        {
            Destroy(scaledBlock);
        }

        public void RemoveStopBlock()
        {
            for (int i = 0; i < spinBlockList.Count; i++)
            {
                spinBlockList[i].GetComponent<BlockSpin>().Change();
                // The overlay's parent is the board block, which the logic manager switches to
                // blockType; remaining and removable counts are refreshed once after the loop.
                logicManager.ChangeBlock(spinBlockList[i].transform.parent.GetComponent<Zenletia.Model.Block>(), blockType);
            }

            logicManager.UpdateRemainBlock();
            logicManager.UpdateRemovableBlock();
        }

        public void RemoveSetBlock()
        {
            for (int i = 0; i < spinBlockList.Count; i++)
            {
                Destroy(spinBlockList[i]);
            }
            for (int i = 0; i < stopBlockList.Count; i++)
            {
                Destroy(stopBlockList[i]);
            }

            Clear();
        }

        public void Clear()
        {
            // Only forgets the references; the overlays stay in the scene.
            spinBlockList.Clear();
            stopBlockList.Clear();
        }
    }
}
