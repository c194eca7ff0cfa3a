/*
 * Queues target blocks and fires pooled Firecracker objects at them one at a time. RemoveBlock
 * picks the path by block type. Skill blocks change their blinking blocks in place with an instant
 * blast. Other types convert up to a MapData count of blinking blocks to normal and queue them as
 * targets. Update does nothing until Initialize has run. After that, it fires one queued target
 * per shootDelay while time is running, and it refills the pool with inactive firecracker objects,
 * one every 0.1 s, up to eight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Model;

public class FirecrackerController : SingletonGameobject<FirecrackerController>
{
    GameManager gameManager;
    GameLogic logicManager;
    TimeManager timeManager;

    const float COOLDOWN_TIME = 2.5f;
    bool initialized = false;
    float lastShootTime;
    Vector3 startPosition;
    GameObject firecrackerEffectObject;
    GameObject firecrackerPrefab;
    /// <summary>
    /// Filled by Fire and drained by one block per shot; NoRemainFirecracker reports when it is
    /// empty.
    /// </summary>
    Queue<Block> targetBlockQueue = new Queue<Block>();
    const float shootDelay = 0.1f;
    /// <summary>
    /// Flipped before each shot, so the first shot uses 1 and starts at x = -550, the next at x =
    /// 550, and so on.
    /// </summary>
    int startPositionIndex = -1;

    public enum BlockType
    {
        NORMAL,
        SPIN,
        SKILL
    };

    // Prefetching
    float prespawnDelay = 0.1f;
    bool spawnEnabled;
    float prespawnedTime;
    Queue<GameObject> firecrackerPool = new Queue<GameObject>();
    int missilePrespawn = 8;

    public void Initialize()
    {
        gameManager = BoardController.instance.GameManager;
        logicManager = BoardController.instance.LogicManager;
        timeManager = BoardController.instance.TimeManager;
        firecrackerEffectObject = SceneManager.instance.FindGameObject("BlockGrid/SpecialBlocks");
        firecrackerPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "Firecracker");
        spawnEnabled = true;
        // The first pooled object is created 0.1 s after initialization.
        prespawnedTime = Time.time + prespawnDelay;
        initialized = true;
    }

    public void RemoveBlock(GameObject startPosition, List<GameObject> blinkBlockList, BlockType blockType)
    {
        switch(blockType)
        {
            case BlockType.SPIN:
                StartFirecracker(startPosition, blinkBlockList, MapData.instance.GetSpinFirecrackerCount());
                break;
            case BlockType.SKILL:
                ChangeBlock(blinkBlockList);
                break;
            default:
                StartFirecracker(startPosition, blinkBlockList, MapData.instance.GetFirecrackerCount());
                break;
        }
    }

    void ChangeBlock(List<GameObject> blinkBlockList)
    {
        // Capped at the list size; a map count of 5 with 3 blinking blocks converts 3.
        int count = MapData.instance.GetBlinkingBlockCount();
        count = count > blinkBlockList.Count ? blinkBlockList.Count : count;

        for(int i = 0 ; i < count ; i++)
        {
            GameObject attachedBlock = blinkBlockList[i];

            if(attachedBlock != null)
            {
                // The prefab is loaded and attached to the block itself instead of taken from the
                // pool, and Change makes it explode there at once.
                var effect = NGUITools.AddChild(attachedBlock, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "Firecracker"));
                effect.GetComponent<Firecracker>().Change();
                logicManager.ChangeBlock(attachedBlock.GetComponent<Block>(), GameLogic.Blocks.NORMAL);
            }
        }

        gameManager.ResetBlinkBlock(true);
    }

    void StartFirecracker(GameObject startPosition, List<GameObject> blinkBlockList, int count)
    {
        count = count > blinkBlockList.Count ? blinkBlockList.Count : count;
        GameObject attachedBlock;
        List<Block> targets = new List<Block>();

        for(int i = 0 ; i < count ; i++)
        {
            attachedBlock = blinkBlockList[i];
            
            if(attachedBlock != null)
            {
                targets.Add(attachedBlock.GetComponent<Block>());
                // The block becomes normal in the game logic right away; the firecracker that
                // arrives later only shows it.
                logicManager.ChangeBlock(attachedBlock.GetComponent<Block>(), GameLogic.Blocks.NORMAL);
            }
        }

        gameManager.ResetBlinkBlock(true);
        Fire(startPosition, targets);
    }

    bool Fire(GameObject startPosition, List<Block> targets)
    {
        // If time is not running, the blocks have already been converted but nothing is queued.
        if(!timeManager.IsPlay() && !timeManager.IsFreezed() && !timeManager.IsPlusTime())
        {
            return false;
        }

        Block startBlock = startPosition.GetComponent<Block>();
        // The selection is cleared before the empty check, so it is cleared even when there are no
        // targets.
        gameManager.ClearSelectedBlockStack();

        if(targets.Count <= 0)
        {
            return false;
        }

        targets.ForEach(b =>
        {
            targetBlockQueue.Enqueue(b);
        });

        return true;
    }

    public bool NoRemainFirecracker 
    {
        get 
        {
            return targetBlockQueue.Count <= 0;
        }
    }

    private void FireFirecrackerToBlock()
    {
        // The side flips before the pool and queue checks, so a skipped shot still alternates the
        // side.
        startPositionIndex *= -1;
        startPosition = new Vector3(-550.0f * startPositionIndex, -550f, 0);

        // With an empty pool, the target stays queued and Update retries after shootDelay, because
        // lastShootTime has already been advanced.
        if(firecrackerPool.Count <= 0)
        {
            return;
        }

        if(targetBlockQueue.Count <= 0)
        {
            return;
        }

        var missileObject = firecrackerPool.Dequeue();
        var block = targetBlockQueue.Dequeue();
        var component = missileObject.GetComponent<Firecracker>();
        // The flag is true when this is the last block in the queue at the moment of firing.
        component.Fire(startPosition, block, targetBlockQueue.Count <= 0);
        gameManager.ReleaseHint();
    }

    void Update()
    {
        if(!initialized)
        {
            return;
        }

        if(timeManager.IsPlay() || timeManager.IsFreezed() || timeManager.IsPlusTime())
        {
            if(targetBlockQueue.Count > 0 && Time.time >= lastShootTime)
            {
                lastShootTime = Time.time + shootDelay;
                FireFirecrackerToBlock();
            }
        }

        // Each shot consumes a pooled object, which destroys itself afterwards, so the pool is
        // refilled here over time.
        if(spawnEnabled && (firecrackerPool.Count < missilePrespawn) && Time.time >= prespawnedTime)
        {
            prespawnedTime = Time.time + prespawnDelay;

            var missileObject = NGUITools.AddChild(firecrackerEffectObject, firecrackerPrefab);
            missileObject.SetActive(false);
            firecrackerPool.Enqueue(missileObject);
        }
    }
}
