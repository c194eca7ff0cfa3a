/*
 * Shows an item-start effect at the beginning of a stage when any pre-game item or a free item is
 * set in SharedData. Prepare creates one child controller under the board, builds the hidden
 * effect prefab, marks the equipped items in its balloon and starts the free-item sequence. Play
 * must come after Prepare, because it calls the instance whenever the same five-flag test passes.
 * PerformAnimation then shows the effect and waits on the waiting flag until the animation's
 * "complete" event clears it. It then runs the caller's callback and disposes the controller two
 * seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Model;

public class EasyModeEffectController : SingletonGameobject<EasyModeEffectController>
{    
    GameManager gameManager;
    /// <summary>
    /// Set to true at the start of each play. Only the "complete" animation event sets it to false,
    /// which releases PerformAnimation.
    /// </summary>
    bool waiting = true;
    GameObject prefabParent;
    GameObject effectObject;
    GameObject item, freeItem, freeItemAnim; 
    AnimationEventReceiver eventReceiver;
    /// <summary>
    /// Position of the free goods type in the four-entry list built in SetFreeItem. It selects the
    /// flying icon's target and is passed to GameManager.ShowFreeItem; it stays -1 until
    /// SetFreeItem runs.
    /// </summary>
    int freeItemIndex = -1;

    public static void Prepare(GameObject layer)
    {
        // This test counts the blinking-speed item, but HasGameStartItem below checks only three
        // of these flags.
        if (SharedData.instance.gameStart_EasyItemEquipped ||
            SharedData.instance.gameStart_Plus3SecItemEquipped ||
            SharedData.instance.gameStart_AutoHintItemEquipped ||
            SharedData.instance.gameStart_BlinkingSpeedEquipped ||
            SharedData.instance.freeItemGoodsType != GoodsType.NONE)
        {
            // Repeated calls to Prepare find the existing child controller, so the effect is built
            // and initialized only once.
            if (!BoardController.instance.HasChildController<EasyModeEffectController>())
            {
                BoardController.instance.CreateChildController<EasyModeEffectController>();
                instance.Initialize(layer);
            }
        }
    }    
    
    public static void Play(System.Action action)
    {
        if (SharedData.instance.gameStart_EasyItemEquipped ||
            SharedData.instance.gameStart_Plus3SecItemEquipped ||
            SharedData.instance.gameStart_AutoHintItemEquipped ||
            SharedData.instance.gameStart_BlinkingSpeedEquipped ||
            SharedData.instance.freeItemGoodsType != GoodsType.NONE)
        {
            instance.PlayAnimation(action);
        }
        else
        {
            // With nothing equipped there is no effect to wait for, so the caller continues at
            // once.
            if (action != null)
                action();
        }
    }
    
    void PlayAnimation(System.Action action)
    {
        // If the effect prefab is missing or already destroyed, the callback still runs, so the
        // caller is never left waiting.
        if (effectObject)
        {
            StartCoroutine(PerformAnimation(action));
        }
        else
        {
            if (action != null)
                action();
        }
    }
    
    IEnumerator PerformAnimation(System.Action action)
    {        
        // Reset on every run so a false value left from an earlier play cannot skip the wait.
        waiting = true;        
        effectObject.SetActive(true);
        SoundManager.instance.PlaySound("easy_mode");
      
        while (waiting)
        {
            yield return null;
        }
        
        if (action != null)
            action();
        // Invoke looks the method up by its string name, so renaming Dispose would stop this call
        // at run time without a compile error.
        Invoke("Dispose", 2f);
    }

    /// <summary>
    /// Only the easy, plus-3-seconds and auto-hint flags count here. ShowFreeItem uses the result
    /// to choose its delays.
    /// </summary>
    private bool HasGameStartItem()
    {
        if (SharedData.instance.gameStart_EasyItemEquipped ||
            SharedData.instance.gameStart_Plus3SecItemEquipped ||
            SharedData.instance.gameStart_AutoHintItemEquipped)
        {
            return true;
        }

        return false;
    }

    private bool HasFreeItem()
    {
        if (SharedData.instance.freeItemGoodsType != GoodsType.NONE)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// The order matters. CreateGameObject sets effectObject, SetRefObject finds children under it,
    /// and SetItem uses those references. SetFreeItem must run before ShowFreeItem, which reads
    /// freeItemIndex.
    /// </summary>
    void Initialize(GameObject layer)
    {
        prefabParent = layer;
        gameManager = BoardController.instance.GameManager;
        CreateGameObject();
        SetRefObject();
        SetItem();
        SetFreeItem();
        StartCoroutine(ShowFreeItem());
    }
    
    void CreateGameObject()
    {
        // The prefab is added under the layer passed to Prepare and stays hidden until
        // PerformAnimation activates it.
        effectObject = NGUITools.AddChild (prefabParent, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "EasyModeEffect"));
        effectObject.SetActive(false);
        
        // includeInactive is true because effectObject was just deactivated. Without a receiver
        // the "complete" event could never end the wait, so creation throws instead.
        AnimationEventReceiver[] eventReceivers = effectObject.GetComponentsInChildren<AnimationEventReceiver> (true);
        if (eventReceivers != null && eventReceivers.Length > 0) {
            eventReceiver = eventReceivers [0];
        } else {
            throw new UnityException ("no event receiver");
        }
        
        // Dispose removes this subscription.
        eventReceiver.OnAnimationTrigger += _onAnimationEvent;
    }

    void SetRefObject()
    {
        // If the prefab lacks one of these paths, Find returns null and reading .gameObject
        // throws.
        item = effectObject.transform.Find("animationRoot/balloon/Item/Item").gameObject;
        freeItem = effectObject.transform.Find("animationRoot/balloon/Item/FreeItem").gameObject;
        freeItemAnim = effectObject.transform.Find("FreeItem").gameObject;
    }
    
    void SetItem()
    {
        int itemCount = 0;
        
        // Copies the start flags into the in-game use flags; the blinking-speed flag is not
        // copied.
        SharedData.instance.isUseEasyModeItem = SharedData.instance.gameStart_EasyItemEquipped;
        SharedData.instance.isUsePlus3SecondsItem = SharedData.instance.gameStart_Plus3SecItemEquipped;
        SharedData.instance.isUseAutoHintItem = SharedData.instance.gameStart_AutoHintItemEquipped;
                
        if (SharedData.instance.gameStart_EasyItemEquipped)
        {
            item.transform.Find("1").gameObject.SetActive(true);
            itemCount += 1;
        }
        
        if (SharedData.instance.gameStart_Plus3SecItemEquipped)
        {
            item.transform.Find("2").gameObject.SetActive(true);
            itemCount += 1;
        }
        
        if (SharedData.instance.gameStart_AutoHintItemEquipped)
        {
            item.transform.Find("3").gameObject.SetActive(true);
            itemCount += 1;
        }

        if (SharedData.instance.gameStart_BlinkingSpeedEquipped)
        {
            item.transform.Find("4").gameObject.SetActive(true);
            itemCount += 1;
        }
        
        // The background grows 90 units per item beyond the first. One item gives 250 and three
        // items give 430; with only a free item, the count is 0 and the width is 160.
        effectObject.transform.Find("animationRoot/balloon/Item/Background").GetComponent<UISprite>().width = 250 + ((itemCount - 1) * 90);
    }

    void SetFreeItem()
    {
        // This order fixes indexes 0 to 3, which must match the order of itemPos in ShowFreeItem.
        var targetGoodsType = new List<GoodsType>
        {
            GoodsType.HINT_ITEM,
            GoodsType.SHUFFLE_ITEM,
            GoodsType.HAMMER_ITEM,
            GoodsType.MISSILE_ITEM,
        };

        freeItemIndex = targetGoodsType.FindIndex(r => r == SharedData.instance.freeItemGoodsType);
    }

    /// <summary>
    /// With start items, the balloon shows them for 1.7 s before swapping to the free icon and
    /// waiting 0.5 s. Without start items, it swaps at once and waits 2.2 s. Either way, the flying
    /// icon starts 2.2 s after Initialize.
    /// </summary>
    IEnumerator ShowFreeItem()
    {
        if (HasFreeItem())
        {
            if (HasGameStartItem())
            {
                yield return new WaitForSeconds(1.7f);
            }

            item.SetActive(false);
            freeItem.SetActive(true);
            ItemManager.SetItemIcon(freeItem.GetComponent<UISprite>(), SharedData.instance.freeItemGoodsType);

            if (HasGameStartItem())
            {
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                yield return new WaitForSeconds(2.2f);
            }

            freeItemAnim.SetActive(true);
            ItemManager.SetItemIcon(freeItemAnim.GetComponent<UISprite>(), SharedData.instance.freeItemGoodsType);
            // One local target per entry of targetGoodsType, in the same order.
            Vector3[] itemPos = new Vector3[] {
                                                    new Vector3(12f, -585f, 0f),
                                                    new Vector3(140f, -585f, 0f),
                                                    new Vector3(270f, -585f, 0f),
                                                    new Vector3(-118f, -585f, 0f)
                                                };
            TweenPosition tp = freeItemAnim.GetComponent<TweenPosition>();
            tp.to = itemPos[freeItemIndex];
            tp.PlayForward();
            freeItemAnim.GetComponent<TweenScale>().PlayForward();
            // After the 0.8 s tween the flying copy is hidden, and GameManager shows the item in
            // the slot for freeItemIndex.
            yield return new WaitForSeconds(0.8f);
            freeItemAnim.SetActive(false);
            gameManager.ShowFreeItem(freeItemIndex, true);
        }
    }
        
    /// <summary>
    /// Receives events from the effect's animation. Only "complete" changes state, by clearing
    /// waiting.
    /// </summary>
    void _onAnimationEvent(AnimationEvent e)
    {
        switch (e.stringParameter) {
        case "se1":
            break;
        case "complete":
            waiting = false;
            break;
        }
    }

    /// <summary>
    /// Unsubscribes, destroys the effect, and removes the controller from the board before
    /// destroying it. A later Prepare can then create a fresh controller.
    /// </summary>
    void Dispose()
    {
        if (eventReceiver) {
            eventReceiver.OnAnimationTrigger -= _onAnimationEvent;
        }

        if (effectObject)
        {
            Destroy(effectObject);
        }

        BoardController.instance.RemoveChildController<EasyModeEffectController>();
        Destroy(gameObject);
    }
}
