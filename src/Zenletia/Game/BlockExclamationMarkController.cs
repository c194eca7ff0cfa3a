using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// Exclamation-mark blocks: removing a pair reveals the question blocks, turning them into
    /// the normal blocks they hide. The overlays are children of their blocks.
    /// </summary>
    public class BlockExclamationMarkController : SingletonGameobject<BlockExclamationMarkController>
    {
        /// <summary>NORMAL and SPIN are the removed block's kind; SKILL is the start-of-stage skill.</summary>
        public enum BlockType
        {
            NORMAL,
            SPIN,
            SKILL
        }

        GameLogic logicManager;
        GridItem gridManager;
        GameObject scaledBlock;
        List<GameObject> markList = new List<GameObject>();

        public void Initialize()
        {
            logicManager = BoardController.instance.LogicManager;
            gridManager = BoardController.instance.GridManager;
        }

        public void SetBlock(GameObject block, BlockItem.ItemType itemType)
        {
            GameObject obj = NGUITools.AddChild(block, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockExclamationMark"));
            obj.GetComponent<BlockExclamationMark>().Initialize(itemType);
            markList.Add(obj);
        }

        public void Scale(GameObject pressedBlock, BlockItem.ItemType itemType)
        {
            // This copy is not put in markList, so RemoveSetBlock and SetGray leave it alone; only
            // RemoveScaledBlock destroys it.
            scaledBlock = NGUITools.AddChild(pressedBlock, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockExclamationMark"));
            scaledBlock.GetComponent<BlockExclamationMark>().Initialize(itemType);
            scaledBlock.GetComponent<BlockExclamationMark>().Scale();
        }

        public void RemoveScaledBlock()
        {
            Destroy(scaledBlock);
        }

        /// <summary>
        /// A removed pair reveals every question block; the skill reveals as many as the stage
        /// gives it (MapData's question block count).
        /// </summary>
        public void RemoveBlock(BlockType blockType)
        {
            // int.MaxValue means no limit. A count of zero or less reveals nothing.
            int count = blockType == BlockType.SKILL ? MapData.instance.GetQuestionBlockCount() : int.MaxValue;
            if (count <= 0)
            {
                return;
            }

            bool changed = false;
            for (int i = 0; i < count; i++)
            {
                GameLogic.Position pos = logicManager.GetRandomBlockPosition(logicManager.IsQuestionBlock);
                // With no limit, the loop ends only through this check or the null block below.
                if (pos == null)
                {
                    break;
                }
                Block block = gridManager.GetBlockByPosition(pos.x, pos.y, pos.z);
                if (block == null)
                {
                    break;
                }
                block.HideBlock();
                logicManager.ChangeBlock(block, GameLogic.Blocks.NORMAL);
                changed = true;
            }

            // The remaining and removable counts are updated once, and only when some block
            // changed.
            if (changed)
            {
                logicManager.UpdateRemainBlock();
                logicManager.UpdateRemovableBlock();
            }
        }

        public void RemoveSetBlock()
        {
            for (int i = 0; i < markList.Count; i++)
            {
                Destroy(markList[i]);
            }
            // Clear only forgets the overlays; this method also destroys them.
            Clear();
        }

        public void Clear()
        {
            markList.Clear();
        }

        public void SetGray(bool isGray)
        {
            for (int i = 0; i < markList.Count; i++)
            {
                // Entries may already be destroyed, and Unity's null check catches those.
                if (markList[i] != null)
                {
                    markList[i].GetComponent<BlockExclamationMark>().SetGray(isGray);
                }
            }
        }
    }
}
