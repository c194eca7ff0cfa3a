using UnityEngine;
using Zenletia.Extensions;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// Jelly covers a block: a removed jelly pair bursts and leaves the block beneath in place
    /// (the logic has already put its shape back and GridItem has redrawn it).
    /// </summary>
    public class BlockJellyController : SingletonGameobject<BlockJellyController>
    {
        GameLogic logicManager;
        GameObject burstPrefab;

        public void Initialize()
        {
            logicManager = BoardController.instance.LogicManager;
            burstPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockJellyDestroy");
        }

        public void DestroyBlockAnim(GameObject go)
        {
            GameObject burst = NGUITools.AddChild(go.transform.parent.gameObject, burstPrefab);
            burst.transform.localPosition = go.transform.localPosition;
            burst.SetActive(true);
            burst.SetDestroyTimer(1);

            Block block = go.GetComponent<Block>();
            if (logicManager.IsBlank(logicManager.GetBlockShape(block.x, block.y, block.z)))
            {
                go.SetActive(false);
            }
            else
            {
                block.StillAlive();
            }
        }
    }
}
