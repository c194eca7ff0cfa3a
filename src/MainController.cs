/*
 * Keeps one game object alive across scene loads, caps the frame rate at 60 and runs a one-time
 * startup sequence. Initialize starts the SDK managers, looks up the Android activity, registers
 * notification channels once per install, then starts the asset bundle manager, local info, the
 * two web downloaders and the timer. Scene changes go through LoadScene, which sets
 * isLoadingScene; OnLevelWasLoaded clears it and tells the localization and asset bundle managers
 * which scene is now active. A pause or resume of the application is forwarded to ClientEvents.
 */
using System;
using UnityEngine;
using Zenletia;
using Zenletia.Support;

internal class MainController : SingletonGameobject<MainController>
{
  public WebImageDownloader webImageDownloader { get; private set; }
  public WebTextDownloader webTextDownloader { get; private set; }
  public AndroidJavaObject AndroidActivity { get; private set; }

  /// <summary>
  /// Makes Initialize run only once, and tells LoadScene whether the object pool can be collected
  /// yet.
  /// </summary>
  bool didInitialized = false;
  /// <summary>
  /// Set by LoadScene and cleared by OnLevelWasLoaded, so a second LoadScene call made while a load
  /// is in progress is rejected with a warning.
  /// </summary>
  bool isLoadingScene = false;

  void Awake()
  {
    // Keeping this object across scenes also keeps the downloader components that Initialize adds
    // to it and the two flags above.
    DontDestroyOnLoad(this);
    Application.targetFrameRate = 60;
  }

  void OnDestroy()
  {
    TLog.LogFormat("Network send size: {0}, recv size: {1}",
      Zenletia.Util.UtilFunc.GetReadableSize(Zenletia.Support.ApiRequest.TotalUploadBytes),
      Zenletia.Util.UtilFunc.GetReadableSize(Zenletia.Support.ApiRequest.TotalDownloadBytes));
  }

  void OnLevelWasLoaded(int level)
  {
    // Clearing the flag here is what lets the next LoadScene call go through.
    isLoadingScene = false;
    string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    TLog.LogFormat("level loaded.. level: {0}, current: {1}", level.ToString(), sceneName);

    LanguageSourceList.Instance.LevelWasLoaded(level);
    AssetBundleManager.instance.LoadLevelDone(sceneName);
  }

  void OnApplicationPause(bool pause)
  {
    ClientEvents.ApplicationPause(pause);
  }

  public string Start_Time;
  public string End_Time;
  public string Message;
  public string Android_ServerTest;
  public string iOS_ServerTest;
  public string Android_Server_Version;
  public string Android_Server_Shop_Close_Msg;
  public void Initialize()
  {
    if (didInitialized) return;
    didInitialized = true;

    TLog.Log("Build Date: ", Zenletia.Util.UtilFunc.GetBuildDate());

    SingletonGameobject<Appsflyer_Manager>.instance.Init();
    if (Application.platform == RuntimePlatform.Android)
    {
      SingletonGameobject<CKDDI_Manager>.instance.Init();
    }
      SingletonGameobject<OnesignalManager>.instance.Init();
    
    SingletonGameobject<CFaceBook_Manager>.instance.Initialize();

    LoadPlugins();

    // The "settingChannel" pref records that channels were created. With no key, or with any value
    // other than 1, it is set to 1, saved and the channels are registered. A fresh install has no
    // key and registers them; later launches read 1 and skip this.
    if (PlayerPrefs.HasKey("settingChannel") == false)
    {
        Debug.Log("No have a key");
        PlayerPrefs.SetInt("settingChannel", 1);
        PlayerPrefs.Save();
        SingletonGameobject<Notification_Manager>.instance.SettingChannel(); // 채널 생성
        Debug.Log("Have a key and Setting Complete");
    }
    else
    {
        Debug.Log("Have a Key!!");
        if (PlayerPrefs.GetInt("settingChannel") != 1) // 채널 생성이 한번도 안됬을 때
        {
            Debug.Log("Have a Key but settingChannel nonComplete");
            PlayerPrefs.SetInt("settingChannel", 1);
            PlayerPrefs.Save();
            SingletonGameobject<Notification_Manager>.instance.SettingChannel();
            Debug.Log("Have a key and Setting Complete");

        }
    }

        AssetBundleManager.instance.Initialize();
    SingletonGameobject<LocalInfo>.instance.Initialize();

    // Added to this persistent object, so the downloaders stay alive across scene loads; callers
    // reach them through the read-only properties.
    webImageDownloader = gameObject.AddComponent<WebImageDownloader>();
    webTextDownloader = gameObject.AddComponent<WebTextDownloader>();

        Singleton<TimerEvent>.Instance.Initialize();
        Debug.Log("SelectedFacebookappid: " + Facebook.Unity.Settings.FacebookSettings.SelectedAppIndex);
    }

    public void LoadScene(string sceneName)
  {
    if (isLoadingScene)
    {
      TLog.LogWarning("LoadScene call while scene is loading... ", sceneName);
      return;
    }

    isLoadingScene = true;

    // The pool is collected only after Initialize has run.
    if (didInitialized)
    {
      SingletonGameobject<GameObjectPool>.instance.CollectObjects();
    }

    // Only the "Loading" scene notifies the asset bundle manager here; for other scenes, callers
    // can do it beforehand through LoadLevelPrevChange.
    if (sceneName == "Loading")
        AssetBundleManager.instance.LoadLevelSceneStart(sceneName);

    UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
  }

  /// <summary>
  /// Notifies the asset bundle manager about the next scene without starting the load or touching
  /// isLoadingScene.
  /// </summary>
  public void LoadLevelPrevChange(string nextSceneName)
  {
    AssetBundleManager.instance.LoadLevelSceneStart(nextSceneName);
  }

  /// <summary>
  /// Reloads the active scene directly, skipping the isLoadingScene guard and the pool collection
  /// in LoadScene.
  /// </summary>
  public void ReloadScene()
  {
    UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
  }

  private void LoadPlugins()
  {
    // Reads Unity's static currentActivity field through the UnityPlayer Java class and stores the
    // activity in AndroidActivity.
    AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

    if (AndroidActivity != null)
    {
      TLog.Log("loaded AndroidJavaClass");
    }
    else
    {
      TLog.LogWarning("fail to get AndroidActivity");
    }
  }

    /// <summary>
    /// Calls the static createChannel method on the named Java notification class, logging which
    /// branch was taken.
    /// </summary>
    public void SettingChannel()
    {
        Debug.Log("SettingChannel! ");
        AndroidJavaClass cls_NotificationManager = new AndroidJavaClass("com.drarinix.zenletia.mm.NotificationManager");
        if (cls_NotificationManager != null)
        {
            Debug.Log("SettingChannel javaclass not null!");
            cls_NotificationManager.CallStatic("createChannel");
        }
        else
        {
            Debug.Log("SettingChannel javaclass null");

        }
    }
    /// <summary>
    /// Handles only Error and Exception log types. When Unity supplies no stack trace, it captures
    /// the current call stack instead, then logs it and shows the exception dialog. Other log types
    /// are ignored.
    /// </summary>
    void OnLogCallback(string condition, string stackTrace, LogType logType)
  {
    if (logType == LogType.Exception || logType == LogType.Error)
    {
      if (string.IsNullOrEmpty(stackTrace))
      {
        stackTrace = StackTraceUtility.ExtractStackTrace();
      }
      TLog.LogException(condition, stackTrace);
      ExceptionDialog.Show(condition, stackTrace);
    }
  }

  public long UnixTimeNow()
  {
    // Elapsed time since 1970-01-01 00:00:00, measured from UtcNow.
    var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
    // The cast truncates the fraction, so 90.7 seconds becomes 90.
    return (long)timeSpan.TotalSeconds;
  }

}
