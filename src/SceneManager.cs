/*
 * Runs the UI shell of each scene: a stack of layers shown and hidden one at a time, the dim panel
 * behind the top layer, the loading overlay, the full-screen fade between scenes, and the
 * Escape-key and app-pause handling. Layers are found under the Layers child or loaded from
 * resources or asset bundles, pushed onto layerManagerHistories, and released from the top. The
 * shared onPlayAnim flag lets only one show or hide run at a time. Scene changes go through
 * GoToScene, which starts a fade-out; OnGUI draws the fade and loads the Intro or Loading scene
 * once the screen is black. The screen sleep lock is reference-counted in SharedData, so it
 * outlives a single scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Zenletia.Common;
using Zenletia.Game;
using Zenletia.Model;
using Zenletia.MiniMini;
using Zenletia.Support;
using SNS_ = Zenletia.Support.SNS_;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
  /// <summary>
  /// Set in Awake and cleared in OnDestroy; other code reaches the current scene's manager through
  /// it.
  /// </summary>
  public static SceneManager instance = null;
  public LayerManager initLayer;
  public GameObject layerParent;
  public GameObject dim;
  public GameObject loading;
  public GameObject disable;
  [HideInInspector]
  public bool onPlayAnim;
  [HideInInspector]
  public bool backButtonPressed;
  private GameObject miniMiniLayer;
  private bool isProcessIAP;
  private bool isProcessLogin;
  /// <summary>
  /// Time of the last handled Escape press, used to ignore presses that come within touchDuration
  /// seconds of it.
  /// </summary>
  private float beforeTouchTime;
  /// <summary>
  /// Seconds to wait, in real time, before the sleep timeout goes back to the system setting.
  /// </summary>
  private const int revertSleepTime = 30;
  /// <summary>
  /// Stack of open layers, with the last entry on top; sorting-layer numbers and dim placement are
  /// derived from its count.
  /// </summary>
  private List<LayerManager> layerManagerHistories;
  /// <summary>
  /// How many layers to pop before the new one is shown: NONE keeps them all, ONE and TWO pop that
  /// many, ALL empties the stack.
  /// </summary>
  public enum HidePrevLayerType
  {
    NONE,
    ONE,
    TWO,
    ALL
  }

  private bool backButtonEnabled = true;
  private bool backButtonEnabledForStartGame = true;
  private float touchDuration = 2f;
  /// <summary>
  /// Depth of the layer the dim was last placed under; HideLoading puts the dim back just below it.
  /// </summary>
  private int currentLayerDepth = -1;
  /// <summary>
  /// Scene names whose asset bundles GetLayer searches, in order; Awake moves the active scene to
  /// the front.
  /// </summary>
  private List<string> scenes = new List<string>()
  {
    string.Empty,
    "World",
    "Ingame",
    "QuestWorld",
    "GrandPrix",
    "Tutorial",
    "notice",
    "battle",
    "petcollection",
    "specialgacha",
    "inventory",
    "loginevent",
    "minimini",
    "spirit"
  };
  /// <summary>
  /// World particles stopped by HideWorldParticles, kept so that RestoreWorldParticles can start
  /// them again.
  /// </summary>
  private List<ParticleSystem> pausedParticles = new List<ParticleSystem>();


  private void Awake()
  {
    // Every scene except Ingame opens with a fade from black.
    if (GetActiveUnitySceneName() != "Ingame")
    {
      StartFadeIn();
    }

    this.layerManagerHistories = new List<LayerManager>();
    SceneManager.instance = this;
    // The initial layer uses ONE, but the stack is still empty at this point, so ShowLayer takes
    // its branch that only activates the layer.
    if ((bool) initLayer)
      ShowLayer(initLayer.name, HidePrevLayerType.ONE, null);
    // Removes the active scene's entry and writes the name into slot 0, so its bundle is searched
    // first. In World, for example, the list becomes World, Ingame, QuestWorld and so on. If the
    // name is not in the list, only the empty first slot is replaced.
    scenes.Remove(GetActiveUnitySceneName());
    scenes[0] = GetActiveUnitySceneName();
  }

  private void Start()
  {
    // Resolution is set before the anchors recompute, so that they use the new root height.
    SetResolution();
    UIAnchor[] componentsInChildren = this.transform.GetComponentsInChildren<UIAnchor>();
    foreach (UIAnchor uiAnchor in componentsInChildren)
      uiAnchor.ScreenSizeChanged();

    // These scenes keep the screen awake. The push only happens when the count is zero, so moving
    // between them adds one lock at most. Other scenes give up one lock.
    if (GetActiveUnitySceneName() == "Intro" ||
        GetActiveUnitySceneName() == "Loading" ||
        GetActiveUnitySceneName() == "Ingame" ||
        GetActiveUnitySceneName() == "Battle")
    {

      if (SharedData.instance.screenLockPreventCount == 0)
        PushScreenLockPrevent();
    }
    else
    {
      if (SharedData.instance.screenLockPreventCount > 0)
        PopScreenLockPrevent();
    }
  }

  private void SetResolution()
  {
    // Keeps a 720-unit width and scales the height by the aspect ratio, with 1280 as the minimum.
    // For 1080x2340, 2.1667 × 720 = 1560. For 1536x2048, 1.333 × 720 = 960, which is raised to
    // 1280.
    float aspect = (float) Screen.height / Screen.width;
    float manualHeight = (aspect * 720);
    if (manualHeight < 1280)
    {
      manualHeight = 1280;
    }

    gameObject.GetComponent<UIRoot>().manualHeight = (int) Math.Floor(manualHeight);
  }

  private void OnDestroy()
  {
    SceneManager.instance = null;
  }

  private void Update()
  {
    //웹뷰 처리
    if (SingletonGameobject<WebView_Manager>.instance.m_WebViewObject != null)
      return;

    if (SingletonGameobject<WebView_Manager>.instance.PreWebview_Open)
    {
      SingletonGameobject<WebView_Manager>.instance.PreWebview_Open = false;
      return;
    }

    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (GetActiveUnitySceneName() == "Intro" || GetActiveUnitySceneName() == "Loading" || GetActiveUnitySceneName() == "Tutorial")
        return;
      // Presses closer together than touchDuration (2 seconds) are ignored, and only a handled
      // press resets the timer.
      if (Time.time - this.beforeTouchTime > this.touchDuration)
      {
        this.beforeTouchTime = Time.time;

        if (GetActiveUnitySceneName() == "Ingame")
        {
          // Back is ignored while the level is in transition, stopped, cleared, failed, or in
          // battle mode.
          if (transform.Find("GameManager").GetComponent<TimeManager>().IsTransition() ||
              transform.Find("GameManager").GetComponent<TimeManager>().IsStop() ||
              transform.Find("GameManager").GetComponent<TimeManager>().IsClear() ||
              transform.Find("GameManager").GetComponent<TimeManager>().IsFail() ||
                ZenleTiaUtils.IsBattleIngame())
            return;
          if (transform.Find("GameManager").GetComponent<TimeManager>().IsPlay() || transform.Find("GameManager").GetComponent<TimeManager>().IsPause())
          {
            // The first press pauses the game. When backButtonPressed is already set, the top
            // layer is closed instead, and play continues once its release finishes.
            if (!backButtonPressed)
            {

              transform.Find("GameManager").GetComponent<GameManager>().Pause();
            }
            else
            {
              SceneManager.instance.HideLayer(() => { transform.Find("GameManager").GetComponent<GameManager>().Continue(true); });

            }
            return;
          }
        }
        if (GetActiveUnitySceneName() == "World" || GetActiveUnitySceneName() == "QuestWorld")
        {
          // This gate blocks the Escape key entirely while a game is starting.
          if (!backButtonEnabledForStartGame)
          {
            return;
          }
          // The quit popup opens only if it is not already up and back is enabled. Otherwise the
          // flag is reset and the top layer is closed. Because of that, with back disabled, Escape
          // still closes layers.
          if (!backButtonPressed && backButtonEnabled)
          {
            backButtonPressed = true;
            HidePrevLayerType hidePrevLayerType = HidePrevLayerType.NONE;
            if (layerManagerHistories.Count > 0)
            {
              LayerManager toppestLayer = layerManagerHistories[layerManagerHistories.Count - 1];
              // If a popup is already on top, ONE pops it, so the quit popup replaces it instead
              // of stacking on it.
              if (toppestLayer.name == "PopupLayer")
                hidePrevLayerType = HidePrevLayerType.ONE;
            }
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.APPLICATION_QUIT,
              hidePrevLayerType,
              ScriptLocalization.Get("Text.Question.Quit"),
              UIWidget.Pivot.Center,
            () =>
            {
              Application.Quit();
              if (Application.platform == RuntimePlatform.Android)
                SingletonGameobject<CKDDI_Manager>.instance.Finish_Session();
            }, () =>
            {
              // Cancelling clears the flag, so the next press opens the quit popup again.
              backButtonPressed = false;
            });
          }
          else
          {
            backButtonPressed = false;
            SceneManager.instance.HideLayer(null);
          }
        }
      }
    }
  }

  private void OnApplicationPause(bool pause)
  {
    // Battle worlds skip all pause and resume handling, including the local notification update at
    // the end.
    if (ZenleTiaUtils.IsBattleWorld())
    {
      return;
    }

    if (pause)
    {
      // When the app goes to the background, a level that is still playing is paused.
      if (GetActiveUnitySceneName() == "Ingame" && transform.Find("GameManager").GetComponent<TimeManager>().IsPlay())
      {
        transform.Find("GameManager").GetComponent<GameManager>().Pause();
      }
    }
    else
    {
      // On resume, Facebook is told the app is active, and it is initialized first if needed.
      if (FB.IsInitialized)
        FB.ActivateApp();
      else
        FB.Init(() => { FB.ActivateApp(); });
      if (GetActiveUnitySceneName() != "Intro" && GetActiveUnitySceneName() != "Loading")
      {
        // Data is refreshed only when no purchase or SNS login is in progress. World reloads its
        // menu through the world API, Ingame requests heart regeneration after a delay, and other
        // scenes request it at once.
        if (!isProcessIAP && SingletonGameobject<SNS>.instance.SnsState != SNS_.SnsState.Logining)
        {
          if (GetActiveUnitySceneName() == "World")
          {
            Hashtable hash = new Hashtable();
            // The current pet and costume hashes go with the world request.
            hash.Add("petHash", PetInspector.instance.petHash);
            hash.Add("costumeHash", CostumeInspector.instance.costumeHash);
            Debug.Log("OnApplicationPause!!!!!!!!!!!!!");
            ApiRequest.World(hash).Call((Result result) =>
            {
              SharedData.instance.grandPrix = result.grandPrix;
              Zenletia.Menu.MenuManager.instance.SetMenu(result);
            }, (ApiErrorType apiErrorType) =>
            {
              // If the refresh fails, the player is sent back to Intro with its animation skipped.
              SharedData.instance.skipIntroAnimation = true;
              SceneManager.instance.GoToScene("Intro", null);
            });
          }
          else if (GetActiveUnitySceneName() == "Ingame")
          {
            StartCoroutine(WaitResumeIngame());
          }
          else
          {
            ClientEvents.SaveMoneyDataBeforeAction();
            ApiRequest.CreateHeart().Call((Result a) =>
            {
              ClientEvents.SendGrowthyGetMoneyData(GoodsType.HEART, GrowthyCode.MONEY_CODE.G_AUTO_REGENERATION, string.Empty);
            });
          }
        }
        else if (GetActiveUnitySceneName() == "Battle")
        {
          LoadUnityScene(GetActiveUnitySceneName());
        }
      }
      else if (GetActiveUnitySceneName() == "Intro")
      {
        SharedData.instance.skipIntroAnimation = true;
        if (!isProcessLogin)
          SceneManager.instance.GoToScene("Intro", null);
      }
      SingletonGameobject<TuneManager>.instance.ResumeTune();
    }
    Debug.Log("UpdateLocalNotification!!!!!!!!!!!!");
    // Runs on both pause and resume, and receives the direction.
    LocalPushManager.UpdateLocalNotification(pause);
  }

  private void OnApplicationQuit()
  {
  }

  IEnumerator WaitResumeIngame()
  {
    // Waits half a second after resuming in Ingame before requesting heart regeneration.
    yield return new WaitForSeconds(0.5f);
    // Money data is saved before the request, so the growth log sent in the callback can compare
    // against it.
    ClientEvents.SaveMoneyDataBeforeAction();
    ApiRequest.CreateHeart().Call((Result a) =>
    {
      ClientEvents.SendGrowthyGetMoneyData(GoodsType.HEART, GrowthyCode.MONEY_CODE.G_AUTO_REGENERATION, string.Empty);
    });
  }

  /// <summary>
  /// Stacks the named layer without hiding anything, and returns its dialogue component, or null if
  /// no layer was produced.
  /// </summary>
  public DialogueWindowBase ShowDialogue(string prefabName)
  {
    LayerManager layerManager = ShowLayer(prefabName, HidePrevLayerType.NONE, null);
    return layerManager != null ? layerManager.GetComponent<DialogueWindowBase>() : null;
  }

  public LayerManager ShowPopup(PopupLayer.PopupType popupType, HidePrevLayerType hidePrevLayerType, string msg, UIWidget.Pivot pivot = UIWidget.Pivot.Center, Action okCallback = null, Action cancelCallback = null)
  {
    // PopupLayer reads its parameters by position: message, type, OK callback, cancel callback,
    // pivot.
    return ShowLayer("PopupLayer", hidePrevLayerType, new object[]
    {
      msg,
      popupType,
      okCallback,
      cancelCallback,
      pivot
    });
  }

  public LayerManager MagicTowerShowPopup(PopupLayer.PopupType popupType, HidePrevLayerType hidePrevLayerType, string msg, UIWidget.Pivot pivot, Action okCallback, Action cancelCallback = null)
  {
    // Same parameter order as ShowPopup, but targets the MagicTowerPopupLayer prefab.
    return ShowLayer("MagicTowerPopupLayer", hidePrevLayerType, new object[]
    {
      msg,
      popupType,
      okCallback,
      cancelCallback,
      pivot
    });
  }

  /// <summary>
  /// The form callers use to pass the layer's parameters one by one (or none: the layer gets null).
  /// </summary>
  public LayerManager ShowLayer(string name, HidePrevLayerType hidePrevLayerType = HidePrevLayerType.NONE, params object[] param)
  {
    return ShowLayer(name, hidePrevLayerType, param != null && param.Length == 0 ? null : param, null);
  }

  public LayerManager ShowLayer(string name, HidePrevLayerType hidePrevLayerType, object[] param, Action<LayerManager> onLayerCreated = null)
  {
    // The review layer exists only on Android and iOS. Elsewhere this returns null before
    // onPlayAnim is touched.
    if ("MarketReview_Layer".Equals(name))
    {
      bool isExistReviewLayerPlateform = false;
      RuntimePlatform currentPlatform = Application.platform;

      switch (currentPlatform)
      {
      case RuntimePlatform.Android:
      case RuntimePlatform.IPhonePlayer:
        isExistReviewLayerPlateform = true;
        break;
      }

      if (!isExistReviewLayerPlateform)
      {
        return null;
      }
    }

    LayerManager layerActivated = null;
    if (!this.onPlayAnim)
    {
      this.onPlayAnim = true;
      // NONE path: the current top layer is notified that it is being covered, and the new layer
      // is pushed above it.
      if (hidePrevLayerType == HidePrevLayerType.NONE)
      {
        if (0 < layerManagerHistories.Count)
        {
          prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
          if (null != prevLayer && prevLayer.OnDeactivated != null)
          {
            prevLayer.OnDeactivated();
          }
        }
        layerActivated = GetLayer(name);
        if (prevLayer != null)
        {
          // Above a popup, the new layer's panel depth is set one higher than the popup's, so it
          // draws on top.
          PopupLayer popupLayer = prevLayer as PopupLayer;
          if (popupLayer != null)
          {
            layerActivated.GetComponent<UIPanel>().depth = popupLayer.GetComponent<UIPanel>().depth + 1;
          }
        }
        SetCurrentLayer(layerActivated, param);
        if (layerActivated != null && onLayerCreated != null)
        {
          onLayerCreated(layerActivated);
        }
      }
      else if (layerManagerHistories.Count > 0)
      {
        // Pops num layers from the top. Only the last one popped gets a real callback, and that
        // callback loads, pushes and initializes the new layer after the release finishes. For
        // example, with A, B, C and TWO, C is released with an empty callback, then B's callback
        // shows the new layer, giving A and the new layer.
        int num;
        if (hidePrevLayerType == SceneManager.HidePrevLayerType.ONE)
        {
          num = 1;
        }
        else if (hidePrevLayerType == SceneManager.HidePrevLayerType.TWO)
        {
          num = 2;
        }
        else
        {
          num = layerManagerHistories.Count;
        }
        while (num > 0)
        {
          prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
          this.layerManagerHistories.Remove(prevLayer);
          num--;
          if (num == 0)
          {
            prevLayer.Release(() =>
            {
              layerActivated = GetLayer(name);
              // The layer is deactivated before SetCurrentLayer; its Initialize handles showing
              // it.
              layerActivated.gameObject.SetActive(false);
              if (prevLayer != null && prevLayer.OnDeactivated != null)
              {
                prevLayer.OnDeactivated();
              }
              SetCurrentLayer(layerActivated, param);
              if (layerActivated != null && onLayerCreated != null)
              {
                onLayerCreated(layerActivated);
              }
            });
          }
          else
          {
            Debug.Log("ShowLayer에서 Reelease");
            prevLayer.Release(() => { });
          }
        }
      }
      else
      {
        // Reached when hiding was requested but the stack is empty. The new layer is just pushed,
        // and the check after this block fires onLayerCreated.
        if (0 < layerManagerHistories.Count)
        {
          prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
          if (null != prevLayer && prevLayer.OnDeactivated != null)
          {
            prevLayer.OnDeactivated();
          }
        }
        layerActivated = GetLayer(name);
        SetCurrentLayer(layerActivated, param);
      }
    }

    // For the hide paths, layerActivated is only set here if the layer was created synchronously,
    // either in the empty-stack branch or in a release callback that already ran.
    if (hidePrevLayerType != HidePrevLayerType.NONE && layerActivated != null && onLayerCreated != null)
    {
      onLayerCreated(layerActivated);
    }

    if (name == "ShopLayer")
    {
      Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Shot");
    }

    return layerActivated;
  }

  /// <summary>
  /// If the layer is already in the stack it is removed, so re-adding it moves it to the top and
  /// the stack never holds it twice.
  /// </summary>
  void RemoveNullHistory(LayerManager layer)
  {
    int index = -1;
    for (int i = 0; i < layerManagerHistories.Count; i++)
    {
      if (layer == layerManagerHistories[i])
      {
        index = i;
      }
    }

    if (index != -1)
    {
      layerManagerHistories.Remove(layer);
    }
  }

  void SetCurrentLayer(LayerManager layer, object[] param)
  {
    // Order matters: the layer is added before ShowDim, so the dim's sorting layer counts it.
    // Touch is re-enabled before Initialize runs.
    RemoveNullHistory(layer);
    layerManagerHistories.Add(layer);
    ShowDim(layer);
    EnableTouchScreen();
    layer.Initialize(param);
  }

  LayerManager GetLayer(string name)
  {
    LayerManager layerManager = null;
    // An instance already under Layers is reused. Otherwise the prefab is loaded and added under
    // layerParent.
    Transform transform = this.transform.Find("Layers/" + name);
    if (transform != null)
    {
      layerManager = transform.GetComponent<LayerManager>();
    }
    else
    {
      GameObject gOLayer = null;

      // In Intro, the popup comes from Resources instead of asset bundles.
      if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Intro" && name == "PopupLayer")
      {
        gOLayer = Resources.Load<GameObject>("Intro/Prefab/PopupLayer");
        if (gOLayer != null)
        {
          gOLayer = NGUITools.AddChild(layerParent, gOLayer);
          layerManager = LayerManagerFactory.GenerateLayerManager(name, gOLayer);
        }
      }
      else
      {
        // Bundles are searched in the scenes list order, and the first one that holds the prefab
        // wins. If none does, the result is null.
        foreach (string n in scenes)
        {
          gOLayer = AssetBundleManager.instance.LoadFrom<GameObject>(n, name);
          if (gOLayer != null)
          {
            gOLayer = NGUITools.AddChild(layerParent, gOLayer);
            layerManager = LayerManagerFactory.GenerateLayerManager(name, gOLayer);
            break;
          }
        }
      }
    }
    return layerManager;
  }

  public string GetSortingLayerName()
  {
    // One number above the current count, for example Layer3 when two layers are open.
    return string.Format("Layer" + GetNextSortingLayerNumber());
  }

  public int GetNextSortingLayerNumber()
  {
    return layerManagerHistories.Count + 1;
  }

  public int GetPrevSortingLayerNumber()
  {
    return layerManagerHistories.Count - 1;
  }

  LayerManager currentLayer = null;
  LayerManager prevLayer = null;

  /// <summary>
  /// Pops the top layer and releases it. When the release completes, onPlayAnim is cleared, the dim
  /// moves under the new top (or is hidden if the stack is empty), and action runs.
  /// </summary>
  public void HideLayer(Action action = null)
  {
    if (!this.onPlayAnim)
    {
      this.onPlayAnim = true;
      var layerIndex = layerManagerHistories.Count - 1;
      if (layerIndex >= 0)
      {
        currentLayer = layerManagerHistories[layerIndex];
        this.layerManagerHistories.Remove(currentLayer);
        currentLayer.Release(() =>
        {
          this.onPlayAnim = false;

          if (layerManagerHistories.Count > 0)
          {
            layerIndex = layerManagerHistories.Count - 1;
            if (layerIndex >= 0)
            {
              prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
            }

            if (prevLayer != null)
            {
              ShowDim(prevLayer);
            }
            else
            {
              HideDim();
            }
          }
          else
          {
            HideDim();
          }
          if (action != null)
          {
            action();
          }
        });
      }
      else
      {
        onPlayAnim = false;
      }

      // Runs immediately, before the release finishes. The popped layer is already off the stack,
      // so the layer below is the one told it is active again.
      LayerManager toppestLayer = GetToppestLayer();
      if (null != toppestLayer && toppestLayer.OnActivatedFromBack != null)
      {
        toppestLayer.OnActivatedFromBack();
      }
    }
  }

  private void ShowDim(LayerManager layer)
  {
    // World particles are stopped while a layer is up, so they do not draw over it.
    HideWorldParticles();

    if (null == layer.GetComponent<UIPanel>())
    {
      layer.gameObject.AddComponent<UIPanel>();
    }

    var dimUIPanel = dim.GetComponent<UIPanel>();
    var layerUIPanel = layer.GetComponent<UIPanel>();

    // The dim goes one depth below the layer and is recorded for HideLoading. Its sorting layer is
    // the one above the current count, with order -10 to keep it behind that layer's content.
    currentLayerDepth = layerUIPanel.depth;
    dimUIPanel.depth = currentLayerDepth - 1;

    if (layerManagerHistories.Count > 0)
    {
      dimUIPanel.useSortingOrder = true;
      dimUIPanel.sortingLayerName = "Layer" + GetNextSortingLayerNumber();
      dimUIPanel.sortingOrder = -10;
    }
  }

  public void ChangeDimDepth(int depth)
  {
    dim.GetComponent<UIPanel>().depth = depth;
  }

  public int GetDimDepth()
  {
    return dim.GetComponent<UIPanel>().depth;
  }

  private void HideDim()
  {
    // Depth -1 puts the dim at the bottom. Its sorting layer follows the remaining stack, or goes
    // back to Default when the stack is empty.
    dim.GetComponent<UIPanel>().depth = -1;

    var dimUIPanel = dim.GetComponent<UIPanel>();
    if (layerManagerHistories.Count > 0)
    {
      dimUIPanel.sortingLayerName = "Layer" + GetNextSortingLayerNumber();
      dimUIPanel.sortingOrder = -10;
    }
    else
    {
      dimUIPanel.sortingLayerName = "Default";
      dimUIPanel.sortingOrder = -10;
    }

    RestoreWorldParticles();
  }

  public UIPanel GetDim()
  {
    return dim.GetComponent<UIPanel>();
  }

  public void HideWorldParticles()
  {
    // Only World and QuestWorld have tagged particles. Each playing one is stopped, deactivated
    // and recorded once.
    if (GetActiveUnitySceneName() == "World" || GetActiveUnitySceneName() == "QuestWorld")
    {
      GameObject[] exts = GameObject.FindGameObjectsWithTag("WorldParticle");
      foreach (GameObject affectedObj in exts)
      {
        ParticleSystem particleSystem = affectedObj.GetComponent<ParticleSystem>();
        if (particleSystem != null && particleSystem.isPlaying)
        {
          if (!pausedParticles.Contains(particleSystem))
            pausedParticles.Add(particleSystem);
          particleSystem.Stop();
          particleSystem.gameObject.SetActive(false);
        }
      }
    }
  }

  public void RestoreWorldParticles()
  {
    // Entries destroyed since they were paused are skipped, and the list is emptied afterwards.
    foreach (ParticleSystem particleSystem in pausedParticles)
    {
      if (particleSystem != null)
      {
        particleSystem.gameObject.SetActive(true);
        particleSystem.Play();
      }
    }
    pausedParticles.Clear();
  }

  private string loadingDimSortingLayerTemp;

  /// <summary>
  /// Puts the loading panel and dim on the sorting layer above the stack, at orders 20 and 19, so
  /// they cover every open layer. The dim's previous sorting layer is saved for HideLoading.
  /// </summary>
  public void ShowLoading()
  {
    if (loading != null)
    {
      loading.SetActive(true);
      var dimUIPanel = dim.GetComponent<UIPanel>();
      var loadingUIPanel = loading.GetComponent<UIPanel>();
      dimUIPanel.depth = loadingUIPanel.depth - 1;
      loadingUIPanel.sortingLayerName = "Layer" + GetNextSortingLayerNumber();
      loadingUIPanel.sortingOrder = 20;
      loadingDimSortingLayerTemp = dimUIPanel.sortingLayerName;
      dimUIPanel.sortingLayerName = loadingUIPanel.sortingLayerName;
      dimUIPanel.sortingOrder = 19;
    }
  }

  public void HideLoading()
  {
    if (loading != null)
    {
      loading.SetActive(false);
      var dimUIPanel = dim.GetComponent<UIPanel>();
      var loadingUIPanel = loading.GetComponent<UIPanel>();
      // Returns the dim to its place before loading: at the bottom if no layers are open,
      // otherwise just below the last dimmed layer. Its saved sorting layer is restored.
      dimUIPanel.depth = layerManagerHistories.Count == 0 ? -1 : currentLayerDepth - 1;
      loadingUIPanel.sortingLayerName = "Default";
      loadingUIPanel.sortingOrder = 0;
      dimUIPanel.sortingLayerName = loadingDimSortingLayerTemp;
      dimUIPanel.sortingOrder = -10;
    }
  }

  /// <summary>
  /// Resets the dim to Default and sets Default as the value HideLoading will restore.
  /// </summary>
  public void InitDim()
  {
    var dimUIPanel = dim.GetComponent<UIPanel>();
    dimUIPanel.sortingLayerName = "Default";
    dimUIPanel.sortingOrder = -10;
    loadingDimSortingLayerTemp = "Default";
  }

  /// <summary>
  /// Shows the blocking disable object and returns this, so calls can be chained.
  /// </summary>
  public SceneManager DisableTouchScreen()
  {
    var dimUIPanel = dim.GetComponent<UIPanel>();
    dimUIPanel.sortingOrder = -1;
    if (disable != null) disable.SetActive(true);
    return this;
  }

  public SceneManager EnableTouchScreen()
  {
    if (disable != null) disable.SetActive(false);
    return this;
  }

  public LayerManager GetToppestLayer()
  {
    if (layerManagerHistories.Count <= 0)
      return null;
    return layerManagerHistories[layerManagerHistories.Count - 1];
  }

  /// <summary>
  /// Clears the layer stack without releasing the layers, stores what the next scene needs in
  /// SharedData, blocks input, and starts the fade-out. OnGUI then does the actual scene load.
  /// </summary>
  public void GoToScene(string sceneName, Action<Action> preloadApi = null)
  {
    this.layerManagerHistories.Clear();

    SharedData.instance.preloadApi = preloadApi;
    SharedData.instance.currentSceneName = GetActiveUnitySceneName();
    SharedData.instance.nextSceneName = sceneName;

    DisableTouchScreen();
    DimFadeOut();
  }

  public void SetBackButtonEnable()
  {
    backButtonEnabled = true;
  }

  public void SetBackButtonDisable()
  {
    backButtonEnabled = false;
  }

  public void SetBackButtonEnableForStartGame()
  {
    backButtonEnabledForStartGame = true;
  }

  public void SetBackButtonDisableForStartGame()
  {
    backButtonEnabledForStartGame = false;
  }

  public void SetIsProcessIAP()
  {
    isProcessIAP = true;
  }

  public void SetIsNotProcessIAP()
  {
    isProcessIAP = false;
  }

  public void SetIsProcessLogin()
  {
    Debug.Log("SetIsProcessLogin");
    isProcessLogin = true;
  }

  public void SetIsNotProcessLogin()
  {
    isProcessLogin = false;
  }

  public bool IsExistLayer()
  {
    if (layerManagerHistories.Count > 0)
      return true;
    return false;
  }

  public GameObject FindGameObject(string path)
  {
    return transform.Find(path).gameObject;
  }

  public void ShakeScreen()
  {
    StartCoroutine(Shake());
  }

  private IEnumerator Shake()
  {
    // Ping-pongs the UI camera between x = -10 and x = 10 every 0.05 s for 0.2 s, then removes the
    // tween and recentres the camera.
    var tp = GameObject.Find("UI Root/Camera").AddComponent<TweenPosition>();
    tp.from = new Vector3(-10F, 0f, 0f);
    tp.to = new Vector3(10F, 0f, 0f);
    tp.style = UITweener.Style.PingPong;
    tp.duration = 0.05f;
    tp.PlayForward();
    yield return new WaitForSeconds(0.2f);
    UnityEngine.Object.Destroy(tp);
    GameObject.Find("UI Root/Camera").transform.localPosition = Vector3.zero;
  }

  private string GetActiveUnitySceneName()
  {
    return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
  }

  private void LoadUnityScene(string sceneName)
  {
    SingletonGameobject<MainController>.instance.LoadScene(sceneName);
  }

  public GameObject AttachPrefab(string path, string assetName, string prefabName)
  {
    return NGUITools.AddChild(this.transform.Find(path).gameObject, AssetBundleManager.instance.LoadFrom<GameObject>(assetName, prefabName));
  }

  /// <summary>
  /// Creates the MiniMini layer only if none exists, and binds it to the camera view under
  /// ResolutionFrame.
  /// </summary>
  public void AttachMiniMiniLayer()
  {
    if (miniMiniLayer == null)
    {
      GameObject cameraView = transform.Find("ResolutionFrame/CameraView").gameObject;
      miniMiniLayer = NGUITools.AddChild(layerParent, AssetBundleManager.instance.LoadFrom<GameObject>("minimini", "MiniMiniLayer"));
      miniMiniLayer.GetComponent<MiniMiniLayer>().SetMiniMini(cameraView);
    }
  }

  public void RemoveMiniMiniLayer()
  {
    if (miniMiniLayer != null)
    {
      NGUITools.Destroy(miniMiniLayer);
    }
  }

  /// <summary>
  /// Compares the name of the layer on top of the stack, and returns false when the stack is empty.
  /// </summary>
  public bool IsPrevLayer(string layerName)
  {
    var index = layerManagerHistories.Count - 1;
    if (index < 0)
      return false;
    var layer = layerManagerHistories[index];
    return layer.name.Equals(layerName);
  }

  #region SceneFadeOut

  enum FADE_MODE
  {
    IN,
    OUT,
    WAIT
  }

  /// <summary>
  /// Fade state drawn by OnGUI: alpha is the opacity of a full-screen black texture.
  /// </summary>
  bool isFading = false;
  FADE_MODE fadeMode;
  float alpha;
  Texture2D fadeTexture;

  private void DimFadeOut()
  {
    fadeMode = FADE_MODE.OUT;
    alpha = 0;
    isFading = true;
  }

  private void StartFadeIn()
  {
    fadeMode = FADE_MODE.IN;
    alpha = 1;
    isFading = true;
  }

  /// <summary>
  /// Alpha changes by Time.deltaTime, so each fade lasts about one second.
  /// </summary>
  private void OnGUI()
  {
    if (isFading)
    {
      if (fadeTexture == null)
      {
        fadeTexture = new Texture2D(1, 1);
        fadeTexture.SetPixel(0, 0, Color.black);
        fadeTexture.Apply();
      }
      GUI.color = new Color(1, 1, 1, alpha);
      GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture, ScaleMode.StretchToFill, true);

      if (fadeMode == FADE_MODE.OUT)
      {
        alpha = Mathf.Clamp01(alpha + Time.deltaTime);
        if (alpha >= 1)
        {
          // When fully black, the game goes to Intro (with its animation skipped) if no next scene
          // is set or the next scene is Intro. Otherwise it goes to the Loading scene.
          if (SharedData.instance.nextSceneName == null || SharedData.instance.nextSceneName.Equals("Intro"))
          {
            SharedData.instance.nextSceneName = null;
            SharedData.instance.skipIntroAnimation = true;
            LoadUnityScene("Intro");
          }
          else
          {
            LoadUnityScene("Loading");
          }
        }
      }
      else
      {
        // WAIT freezes alpha, so the black overlay stays until SetFadeModeToIn resumes the
        // fade-in.
        if (fadeMode != FADE_MODE.WAIT)
          alpha = Mathf.Clamp01(alpha - Time.deltaTime);

        if (alpha <= 0)
        {
          isFading = false;
        }
      }
    }
  }

  public void SetFadeModeToWait()
  {
    fadeMode = FADE_MODE.WAIT;
  }

  public void SetFadeModeToIn()
  {
    fadeMode = FADE_MODE.IN;
  }

  #endregion

  public void PushScreenLockPrevent()
  {
    // Only the first push acts: it cancels a pending revert and keeps the screen awake. Stopping
    // by name works because the revert was started by name.
    if (++SharedData.instance.screenLockPreventCount == 1)
    {
      if (SharedData.instance.revertSleepTimeoutToSystemSettingPending)
      {
        StopCoroutine("RevertSleepTimeoutToSystemSetting");
        SharedData.instance.revertSleepTimeoutToSystemSettingPending = false;
      }

      Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
  }

  public void PopScreenLockPrevent()
  {
    // When the last lock is released, the revert is scheduled rather than applied, so a push
    // within 30 seconds cancels it.
    if (--SharedData.instance.screenLockPreventCount == 0)
    {
      SharedData.instance.revertSleepTimeoutToSystemSettingPending = true;
      StartCoroutine("RevertSleepTimeoutToSystemSetting");
    }
  }

  public IEnumerator RevertSleepTimeoutToSystemSetting()
  {
    // Realtime is used so the 30-second wait is not affected by time scale or by pausing.
    var waitUntil = Time.realtimeSinceStartup + revertSleepTime;
    while (Time.realtimeSinceStartup < waitUntil)
    {
      yield return null;
    }
    Screen.sleepTimeout = SleepTimeout.SystemSetting;
    SharedData.instance.revertSleepTimeoutToSystemSettingPending = false;
  }
}
