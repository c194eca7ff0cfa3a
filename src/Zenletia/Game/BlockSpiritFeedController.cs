/*
 * Singleton for spirit feed blocks, active only when the shared flag exposes them in the first
 * phase of a normal ingame. The first two blocks handed to SetCreateBlockEffect get hidden feed
 * overlays that ShowCreateBlockEffect reveals, and later blocks show their overlay at once.
 * RemoveBlock plays a removal burst for a cleared pair and sends copies flying to a destination,
 * and ShowBlocksInFooter shows or hides those copies afterwards.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Game
{
    public class BlockSpiritFeedController : SingletonGameobject<BlockSpiritFeedController>
    {
        /// <summary>
        /// Holds the two flying copies from the latest RemoveBlock call; each call overwrites both.
        /// </summary>
        GameObject[] movedBlocks = new GameObject[2];
        GameObject[] effectBlock = new GameObject[2];
        /// <summary>
        /// Counts how many of the two effectBlock slots are filled.
        /// </summary>
        int effectBlockCount;
        public void Initialize()
        {
            if (IsSetSpiritFeedBlock())
            {
                SetBlockInfo();
            }
        }

        public bool IsSetSpiritFeedBlock()
        {
            // Battle, bonus and grand prix modes each turn the feature off even when the flag is
            // set.
            if (SharedData.instance.exposeFeedBlock && MapData.instance.IsFirstPhase()
                && !ZenleTiaUtils.IsBattleIngame() && !ZenleTiaUtils.IsBonusIngame() && !ZenleTiaUtils.IsGrandPrixIngame())
            {
                return true;
            }

            return false;
        }

        void SetBlockInfo()
        {
            
        }

        public void SetCreateBlockEffect(GameObject block)
        {
            // Until both slots are filled, each block gets a hidden overlay, stored in the next
            // slot and linked from the Block so later calls can find it.
            if (effectBlockCount < effectBlock.Length)
            {
                GameObject obj = NGUITools.AddChild(block, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockSpiritFeed"));
                obj.SetActive(false);
                effectBlock[effectBlockCount] = obj;
                effectBlockCount++;
                block.GetComponent<Zenletia.Model.Block>().spiritFeedBlock = obj;
            }
            else
            {
                // With the slots full, the block's own overlay is reused, or one is created and
                // linked when it has none, and shown with the second create effect.
                for (int i = 0; i < effectBlock.Length; i++)
                {
                    GameObject obj = block.GetComponent<Zenletia.Model.Block>().spiritFeedBlock;
                    if (obj != null)
                    {
                        obj.SetActive(true);
                        obj.GetComponent<BlockSpiritFeed>().ShowCreateEffect2();
                    }
                    else
                    {
                        GameObject blockObj = NGUITools.AddChild(block, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockSpiritFeed"));
                        blockObj.GetComponent<BlockSpiritFeed>().Initialize(Vector3.zero);
                        blockObj.GetComponent<BlockSpiritFeed>().ShowCreateEffect2();
                        block.GetComponent<Zenletia.Model.Block>().spiritFeedBlock = blockObj;
                    }
                }
            }
        }

        public void ShowCreateBlockEffect()
        {
            // Each slot is used without a null check, so SetCreateBlockEffect must have filled
            // both first.
            for (int i = 0; i < effectBlock.Length; i++)
            {
                effectBlock[i].SetActive(true);
                effectBlock[i].GetComponent<BlockSpiritFeed>().Initialize(Vector3.zero);
                effectBlock[i].GetComponent<BlockSpiritFeed>().ShowCreateEffect();
            }
        }

        public void RemoveBlock(GameObject block1, GameObject block2, GameObject dest)
        {
            // The removal bursts and the moving copies are separate instances, both parented to
            // BlockGrid/Floor1 and started from each block's local position.
            GameObject[] objs = { block1, block2 };
            for (int i = 0; i < objs.Length; i++)
            {
                GameObject effectBlock = NGUITools.AddChild(SceneManager.instance.FindGameObject("BlockGrid/Floor1"), AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockSpiritFeed"));
                Vector3 pos = objs[i].transform.localPosition;
                effectBlock.GetComponent<BlockSpiritFeed>().Initialize(pos);
                effectBlock.GetComponent<BlockSpiritFeed>().RemoveBlock();
            }

            for (int i = 0; i < objs.Length; i++)
            {
                GameObject effectBlock = NGUITools.AddChild(SceneManager.instance.FindGameObject("BlockGrid/Floor1"), AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockSpiritFeed"));
                Vector3 pos = objs[i].transform.localPosition;
                effectBlock.GetComponent<BlockSpiritFeed>().Initialize(pos);
                effectBlock.GetComponent<BlockSpiritFeed>().MoveBlock(dest);
                movedBlocks[i] = effectBlock;
            }
            SoundManager.instance.PlaySound("collection_clear");
        }

        public void ShowBlockInTimeover(GameObject dest)
        {
            if (IsSetSpiritFeedBlock())
            {
                SpiritManager.instance.AttachFeedPrefab(dest, "sf_0", 1, 0.5f);
            }
        }
        
        public void ShowBlocksInFooter(bool isVisable)
        {
            if (IsSetSpiritFeedBlock())
            {
                for (int i = 0; i < movedBlocks.Length; i++)
                {
                    if (movedBlocks[i] != null)
                    {
                        movedBlocks[i].SetActive(isVisable);
                    }
                }
            }
        }

        public void ResetData()
        {
            
        }
    }
}
