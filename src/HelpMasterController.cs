/*
 * Shows a helper character that removes blocks when SharedData holds removable pairs; otherwise it
 * disposes itself at once from Initialize. Update watches passed game time, from the boss or
 * normal timer. After 7 seconds it shows the hidden master prefab and pauses play and touch. The
 * prefab's animation events drive the rest. "stomp" shakes the screen. "end" removes one block per
 * pair through GameLogic, resumes play, disposes the controller and has GameManager check the
 * stage status.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Model;

public class HelpMasterController : SingletonGameobject<HelpMasterController>
{
    GameObject prefabParent;
    GameObject masterObject;
    GameManager gameManager;
    TimeManager timeManager;
    BossTimeManager bossTimeManager;
    GameLogic gameLogic;

    const float helpMasterTime = 7.0f;
    /// <summary>
    /// Set to -1 once the master is shown, which stops Update from showing it again.
    /// </summary>
    float estimatedTime;
    AnimationEventReceiver eventReceiver;
    
    public void Initialize(GameManager gameManager, TimeManager timeManager, BossTimeManager bossTimeManager, GameLogic gameLogic, GameObject layer)
    {
        if (SharedData.instance.masterNpcRemovablePairs > 0)
        {
            this.gameManager = gameManager;
            this.timeManager = timeManager;
            this.bossTimeManager = bossTimeManager;
            this.gameLogic = gameLogic;
            prefabParent = layer;
            CreateGameObject();
        }
        else
        {
            Dispose();
        }
    }

    IEnumerator _showMaster()
    {
        _pauseIngame(true);
        masterObject.SetActive(true);
        SoundManager.instance.PlaySound("master_help");

        yield return null;
    }

    void _clearObject()
    {
        _pauseIngame(false);
        masterObject.SetActive(true);
        Dispose();
    }

    void _masterStomp(AnimationEvent e)
    {
        switch (e.stringParameter) {
        case "stomp":
            gameManager.DoPowerShakeScreen();
            break;

        case "end":
            bool isRemoved = false;
            bool isMultipleRunAwayNPCExist = false;

            // Each pass uses up one pair, even when no target is found, so the loop ends after
            // exactly that many passes. Only the first run-away NPC block is removed. For example,
            // with three pairs whose targets are an NPC, another NPC and a normal block, the first
            // NPC and the normal block are removed.
            while (SharedData.instance.masterNpcRemovablePairs > 0)
            {
                GameObject target = gameLogic.GetBlockToRemoveByMaster();

                if (target != null)
                {
                    if (gameLogic.IsRunAwayNpcBlock(target.GetComponent<Block>().shape))
                    {
                        if (!isMultipleRunAwayNPCExist)
                        {
                            isRemoved = true;
                            gameManager.RemoveBlocksUnconditionally(target, null, false);
                        }

                        isMultipleRunAwayNPCExist = true;
                    }
                    else
                    {
                        isRemoved = true;
                        gameManager.RemoveBlocksUnconditionally(target, null, false);
                    }
                }

                SharedData.instance.masterNpcRemovablePairs--;
            }

            // The sounds play only if at least one block was removed.
            if (isRemoved)
            {
                SoundManager.instance.PlaySound("combo1");
                SoundManager.instance.PlaySound("master_help2");
            }

            // Play resumes and the master is disposed before the stage status is checked.
            _clearObject();

            gameManager.CheckStageStatus ();
            break;
        }
    }

    /// <summary>
    /// true stops play, the hint and the timer and blocks touch input; false resumes play and
    /// restores touch input.
    /// </summary>
    void _pauseIngame(bool paused)
    {
        if (paused)
        {
            gameManager.PausePlay();
            gameManager.ReleaseHint();
            timeManager.SetPause();
            SceneManager.instance.DisableTouchScreen();
        }
        else
        {
            gameManager.Continue(false);
            SceneManager.instance.EnableTouchScreen();
            gameManager.EnableTouch();
        }
    }
    
    void CreateGameObject()
    {
        masterObject = NGUITools.AddChild(prefabParent, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "HelpMaster"));
        masterObject.SetActive(false);

        // includeInactive is true because the master was just hidden. Without a receiver, the end
        // event could never arrive, so creation throws.
        AnimationEventReceiver[] eventReceivers = masterObject.GetComponentsInChildren<AnimationEventReceiver> (true);
        if (eventReceivers != null && eventReceivers.Length > 0) {
            eventReceiver = eventReceivers [0];
        } else {
            throw new UnityException ("no event receiver");
        }

        eventReceiver.OnAnimationTrigger += _masterStomp;
    }

    void Update()
    {
        if (estimatedTime >= 0f && SharedData.instance.masterNpcRemovablePairs > 0)
        {
            // Time is counted only during normal play or while the boss timer is frozen.
            if (timeManager.IsPlay() || (bossTimeManager != null && bossTimeManager.IsFreezed()))
            {
                if (ZenleTiaUtils.IsBossIngame())
                {
                    estimatedTime = bossTimeManager.GetPassedTime();
                }
                else
                {
                    estimatedTime = timeManager.GetPassedTime();
                }

                // The master is not shown while GameManager reports any mode active; the check
                // repeats on later frames.
                if (estimatedTime > helpMasterTime && masterObject && !gameManager.IsAnyMode)
                {
                    estimatedTime = -1f;
                    StartCoroutine(_showMaster());
                }
            }
        }
    }

    void Dispose()
    {
        if (eventReceiver) {
            eventReceiver.OnAnimationTrigger -= _masterStomp;
        }

        if (masterObject)
        {
            Destroy(masterObject);
        }

        BoardController.instance.RemoveChildController<HelpMasterController>();
        Destroy(gameObject);
    }
}
