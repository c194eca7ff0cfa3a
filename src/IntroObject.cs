/*
 * Runs the intro scene: an optional movie, the background and mascot, then a maintenance and
 * version check before Facebook and SNS sign-in. After the token is captured, the steps run in
 * order: locale, SNS login, service status check, game server login, then asset bundle updates and
 * notice image downloads. Only then does it load the World scene. The steps are linked by
 * callbacks, some stored on CFaceBook_Manager (GotoWorld points at CheckAssetUpdate). Progress
 * goes through introInitLayer steps 1 to 5, and most results land in SharedData.instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;
using Facebook.Unity;

/// <summary>
/// Each step ends by starting the next through a callback, so a step that never calls back leaves
/// the intro waiting on whatever layer is showing.
/// </summary>
public class IntroObject : MonoBehaviour {
  public IntroMoviePlayer moviePlayer;
  public ResourceDownloadLayer resourceDownloadLayer;
  public GameObject manualLoginLayer;
  public IntroBackground introBackground;
  public Animator loginBearAnimator;
  public IntroInitLayer introInitLayer;
  public GameObject dim;

  /// <summary>
  /// Set only when SetLoginImageAndAnim finds the spine prefab in the chosen bundle; while null,
  /// Start shows loginBearAnimator instead.
  /// </summary>
  GameObject loginSpine;
  public bool AssetbundleOK = false;
  /// <summary>
  /// Stays empty unless the spine prefab loaded; ReleaseIntroBundle releases a bundle only when
  /// this holds "intro".
  /// </summary>
  String AssetBundleName = "";

  /// <summary>
  /// Number of notice image downloads still pending; LoadNoticeImage adds to it and each successful
  /// LoadWebImage callback subtracts one.
  /// </summary>
  int leftNoticeDownloadCount = 0;
  /// <summary>
  /// While true, GoToWorld holds before leaving the scene; CollaboEventTimer sets it and later
  /// clears it.
  /// </summary>
  bool delayCollaboEvent = false;

  /// <summary>
  /// Reset by InitSNS and capped at 10 by AutoLogin.
  /// </summary>
  int loginTryCount = 0;

  #region life

  void Awake() {
    MainController.instance.Initialize();
  }

  /// <summary>
  /// The steps run in sequence across frames: the movie (unless skipped), the background coroutine,
  /// the dim and mascot, a one-second pause, then the server calls whose callbacks drive the rest
  /// of the login.
  /// </summary>
  IEnumerator Start() {
    SelectLanguage();

    resourceDownloadLayer.gameObject.SetActive(false);
    loginBearAnimator.gameObject.SetActive(false);
    manualLoginLayer.SetActive(false);
    introInitLayer.Hide();

    SceneManager.instance.SetIsProcessLogin();

    SetLoginImageAndAnim();

    // Captured by the completion lambda; the loop below yields one frame at a time until the movie
    // reports completion, whatever its success flag.
    bool waiting = true;

    if (SharedData.instance.skipIntroAnimation == false) {
      moviePlayer.OnMovieComplete = (bool success) => {
        waiting = false;
      };

      moviePlayer.PlayMovie();

      while (waiting == true) {
        yield return null;
      }
    }

    yield return StartCoroutine(introBackground.ShowBackground(SharedData.instance.skipIntroAnimation, CFaceBook_Manager.instance.m_LogoComplete));

    dim.SetActive(true);

    // The spine from the collabo or intro bundle takes the place of the bear animator, which then
    // stays hidden.
    if (loginSpine != null) {
      loginSpine.SetActive(true);
    } else {
      loginBearAnimator.Play("hi");
      loginBearAnimator.gameObject.SetActive(true);
    }

    yield return new WaitForSeconds(1.0f);

    WebView_Manager.instance.Init();

    long unixNow = MainController.instance.UnixTimeNow();

    ApiRequest.Advertising_count().Call(null, null , null);
    // The login path is chosen from maintenance values stored on MainController; if
    // Android_Server_Version is null, nothing further happens and the intro stays on screen.
    ApiRequest.MainTenance().Call((MaintenanceInfo) => {
      long begin = long.Parse(MainController.instance.Start_Time);
      if(MainController.instance.Android_Server_Version!=null)
      {
          if(MainController.instance.Android_Server_Version.Equals(LocalInfo.instance.AppVersion))
          {
            // The window is inclusive, with Start_Time <= now <= End_Time in unix time, so with
            // start 100, end 200 and now 200 the app is inside the window.
            if(long.Parse(MainController.instance.Start_Time) <= MainController.instance.UnixTimeNow() && long.Parse(MainController.instance.End_Time) >= MainController.instance.UnixTimeNow())
            {
              // The exact string "true" closes the app from the popup button; any other value lets
              // login go ahead as if outside the window.
              if(MainController.instance.Android_ServerTest == "true"){
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL , SceneManager.HidePrevLayerType.NONE , MainController.instance.Message ,UIWidget.Pivot.Center ,
                    () => 
                    {
                      Application.Quit();
                    });
              }else{
                // Guest login stays hidden; SNS setup then brings up IAP and tracking and runs
                // CFaceBook_Manager's AutoLogged callback only if one is set.
                ShowManualLoginLayer(false);
                InitSNS(
                  () =>
                {
                  IAP.instance.Initialize();
                  TuneManager.instance.Initialize();
                  TuneManager.instance.StartTune();

                  if( CFaceBook_Manager.instance.AutoLogged != null )
                  {
                    CFaceBook_Manager.instance.AutoLogged();
                  }
                });
              }
            }else{
              ShowManualLoginLayer(false);
              InitSNS(
                () =>
              {
                IAP.instance.Initialize();
                TuneManager.instance.Initialize();
                TuneManager.instance.StartTune();

                if( CFaceBook_Manager.instance.AutoLogged != null )
                {
                  CFaceBook_Manager.instance.AutoLogged();
                }
              });
            }

          }else{
            // A version that differs from LocalInfo.instance.AppVersion, older or newer, sends the
            // player to the store and then quits.
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL , SceneManager.HidePrevLayerType.NONE , "There is a new version of game. Update now!" ,UIWidget.Pivot.Center ,
                () => 
                {
                  Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
                  Application.Quit();
                });
          }
      }
    },null, null); 
  }

  /// <summary>
  /// Pairs with InitSNS's registration so SNS events stop reaching this object once it is disabled.
  /// </summary>
  void OnDisable() {
    RegisterSnsEvents(false);

    moviePlayer = null;
    resourceDownloadLayer = null;
  }
  #endregion life

  /// <summary>
  /// Subscribes to SNS events and resets the retry counter before SNS initializes; the callback
  /// runs only after the device country and language have been stored.
  /// </summary>
  private void InitSNS(Action callback) {
    RegisterSnsEvents(true);

    loginTryCount = 0;

    SNS.instance.Initialize((hasValidToken, country, language) => {
      SetLanguage(country, language);
      callback();
    });
  }

  private void SetLanguage(string country, string language) {
    TLog.Log("SetLanguage. country: ", country, ", language: ", language);
    SharedData.instance.deviceCountry = country;
    SharedData.instance.deviceLanguage = language;
  }

  /// <summary>
  /// With no saved LANGUAGE, English is stored and resources reload, but AutoLogin is skipped; only
  /// a saved language leads to AutoLogin.
  /// </summary>
  void CheckLocale() {
    string localeString = PlayerPrefs.GetString("LANGUAGE");

    if (string.IsNullOrEmpty(localeString)) {
      PlayerPrefs.SetString("LANGUAGE", SystemLanguage.English.ToString());
      PlayerPrefs.Save();

      LoadI18NResource();
    } else {
      TLog.Log("CheckLocale: ", localeString);

      LoadI18NResource();

      AutoLogin(true);
    }
  }

  void LoadI18NResource() {
    LanguageSourceList.Instance.Refresh();
  }

  /// <summary>
  /// At 10 tries it logs a warning and returns; below that it only increments the counter, so the
  /// eleventh call is the first to stop.
  /// </summary>
  void AutoLogin(bool isAuto = true) {
    if (this.loginTryCount >= 10) {
      TLog.LogWarning("login try count is over");
      return;
    }

    this.loginTryCount++;
  }

  /// <summary>
  /// Step 1 of introInitLayer; it hides the manual login buttons so they cannot be pressed again
  /// while login is in progress.
  /// </summary>
  void PrepareLineLogin() {
    Debug.Log("PrepareLogin");
    introInitLayer.Show(1);

    // UI 제어 
    manualLoginLayer.SetActive(false);
    SceneManager.instance.SetIsProcessLogin();
  }

  /// <summary>
  /// Step 2; RegisterPush moves to step 3 and the service check, which on success leads to the game
  /// server login.
  /// </summary>
  void OnLineLoginSuccess() {
    Debug.Log("OnLoginSuccess");
    introInitLayer.Show(2);

    RegisterPush();
  }

  void OnLineLoginFail() {
    StartCoroutine(StartToLoginAgain());
  }

  /// <summary>
  /// Waits one frame so the retry runs outside the failing SNS callback.
  /// </summary>
  IEnumerator StartToLoginAgain() {
    yield return null;
    AutoLogin(false);
  }

  void RegisterPush() {
    introInitLayer.Show(3);
    CheckServiceStatus();
  }

  /// <summary>
  /// The completion handler either stops at a maintenance popup or continues to GameServerLogin.
  /// </summary>
  void CheckServiceStatus(){
    ApiRequest.CheckService().Call(OnCheckServiceComplete, OnCheckServiceError);
  }

  /// <summary>
  /// Stores bundle info and the download base for CheckAssetUpdate before maintenance is checked,
  /// so they are set even when maintenance stops login.
  /// </summary>
  public void OnCheckServiceComplete( Result result ){
    SharedData.instance.assetBundleInfos = result.assetBundleInfos;
    SharedData.instance.assetBundleDownloadUrlBase = result.assetBundleDownloadUrlBase;

    // A trailing slash is added without checking, so a base already ending in "/" ends up with
    // two.
    SharedData.instance.assetBundleDownloadUrlBase += "/";
    Debug.Log("assetBundleDownloadUrlBase : " + SharedData.instance.assetBundleDownloadUrlBase);
    Debug.Log("assetBundleInfos : " + SharedData.instance.assetBundleInfos.Count);

    // The maintenance popup has no continue action, so login halts here until the scene is entered
    // again.
    if( result.underMaintenance ){
      string errorMessage = string.Format( ScriptLocalization.Get("Text.Service.Maintenance") , result.maintenanceBegin , result.maintenanceEnd );
      SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, errorMessage);
    }else{
      GameServerLogin();
    }
  }
  
  /// <summary>
  /// Retries at once with no delay or limit, so the request repeats until it completes.
  /// </summary>
  void OnCheckServiceError(ApiErrorType errorType){
    CheckServiceStatus();
  }

  /// <summary>
  /// Step 4: posts the Facebook token and user id and copies the login result into SharedData; it
  /// ends with SNS.VerifyLine on both the first-visit and repeat-visit paths.
  /// </summary>
  void GameServerLogin(){
    introInitLayer.Show(4);
    ClientEvents.GameServerLoginPrev();

    Hashtable ht = new Hashtable();
    
    ht.Add("accessToken", CFaceBook_Manager.instance.m_AccessToken);
    ht.Add("userId", CFaceBook_Manager.instance.m_UserId);
    
    ApiRequest.Login2(ht).Call((result) => {
      ClientEvents.GameServerLoginPost();
      if(result.newUser){
        TuneManager.instance.Registration();
      }

      // A null user falls back to stage 1.
      SharedData.instance.stage = result.user != null ? result.user.activeStage : 1;
      SharedData.instance.events = result.events;
      SharedData.instance.todayFirstLogin = result.todayFirstLogin;
      SharedData.instance.friendsInviteEvent = result.friendsInviteEvent;

      CostumeInspector.instance.costumeLoginReward = result.costumeLoginReward;

      // The collections are created once and cleared on later logins, so nothing carries over from
      // an earlier login in the same session.
      if (SharedData.instance.tutorials == null) {
        SharedData.instance.tutorials = new Dictionary<int, TutorialType>();
        SharedData.instance.replayTutorials = new List<TutorialInfo>();
      }
      else {
        SharedData.instance.tutorials.Clear();
        SharedData.instance.replayTutorials.Clear();
      }
      // The table is keyed by stage number, with the tutorial type as the value; these fixed
      // stages are in place before server entries are applied.
      SharedData.instance.tutorials.Add(0, TutorialType.NONE);
      SharedData.instance.tutorials.Add(1, TutorialType.NORMAL);
      SharedData.instance.tutorials.Add(6, TutorialType.HINT);
      SharedData.instance.tutorials.Add(7, TutorialType.SHUFFLE);
      SharedData.instance.tutorials.Add(8, TutorialType.HAMMER);
      SharedData.instance.tutorials.Add(10, TutorialType.PET);

      // Server tutorials map a type number as a string to a stage; e.g. {"9": 15} sets
      // tutorials[15] = (TutorialType)9 and adds a replay entry for stage 15.
      if(result.tutorials != null){
        try{
          // Only type numbers 6 through 24 are read; other keys from the server are ignored.
          for(int i = 6; i < 25; ++i){
            if(result.tutorials.ContainsKey(i.ToString())){
              
              // A server stage that is already a key, such as 0, 1, 6, 7, 8 or 10, takes the
              // server tutorial in place of the fixed entry, and the loop goes on.
              SharedData.instance.tutorials[result.tutorials[i.ToString()]] = (TutorialType)i;

              TutorialInfo info = new TutorialInfo();

              info.tutorialType = (TutorialType)i;
              info.stage = result.tutorials[i.ToString()];

              SharedData.instance.replayTutorials.Add(info);
              
            }
          }
          // Replay entries are ordered by ascending stage, whatever order the loop added them in.
          SharedData.instance.replayTutorials.Sort((x, y) => {
            return x.stage.CompareTo(y.stage);
          });

        }
        catch(ArgumentException){}
      }

      // Each local push from the server is passed to ResetNotification with the same fixed first
      // argument.
      if (result.localPushes != null && result.localPushes.Count > 0) {
        foreach (var v in result.localPushes) {
          LocalPushManager.ResetNotification(28, v);
        }
      }

      ZenleTiaUtils.ArrangeDontShowNotice(Notice.NoticeType.FULL_SCREEN);
      ZenleTiaUtils.ArrangeDontShowNotice(Notice.NoticeType.PET);

      SharedData.instance.cdnTextInfoName = result.cdnTextInfoName;
      SharedData.instance.bannerNotice = result.bannerNotice;
      SharedData.instance.fullNotice = result.fullNotice;
      SharedData.instance.petNotice = result.petNotice;
      SharedData.instance.collaboNotice = result.collaboNotice;

      SharedData.instance.collaboEventAvailable = result.collaboEventAvailable;
      ZenleTiaUtils.SetCollaboEventAvailable(SharedData.instance.collaboEventAvailable);

      // 첫 접속인 경우 
      if (!PlayerPrefs.HasKey("REVISIT_USER2") && LocalInfo.instance.User.recievePushMsg == false) {
        // Runs on a first visit when the user has not agreed to push messages: push is
        // unregistered first, and the key is saved only after that completes. Once REVISIT_USER2
        // is stored, later logins take the direct branch.
        PushService.instance.UnregisterPush(() => {
          PlayerPrefs.SetInt("REVISIT_USER2", 1);
          PlayerPrefs.Save();

          SNS.instance.VerifyLine();
        });
      } else {
        PlayerPrefs.SetInt("REVISIT_USER2", 1);
        PlayerPrefs.Save();
        SNS.instance.VerifyLine();
      }
    }, 
    (errorType) => {
      SNS.instance.Logout(null);

      introInitLayer.Hide();
    });
  }
  
  /// <summary>
  /// Reached through CFaceBook_Manager.GotoWorld or the SNS reverse callback. It downloads expired
  /// bundles if there are any, unloads the old copies, preloads the object pool and moves on to
  /// notice images; step 5 shows on both paths.
  /// </summary>
  void CheckAssetUpdate() {
    introInitLayer.Hide();

    // A heartbeat is tried only while Facebook reports a logged-in session, for the user and token
    // of that sign-in (both paths of which keep them in CFaceBook_Manager).
    if (FB.IsLoggedIn) {
      CHeartBeat_Manager.instance.m_HBRequestItem.user_id = CFaceBook_Manager.instance.m_UserId;
      CHeartBeat_Manager.instance.m_HBRequestItem.api_key = CFaceBook_Manager.instance.m_AccessToken;
      CHeartBeat_Manager.instance.TryHeartBeat();
    }

    TLog.Log("bundle info count: ", SharedData.instance.assetBundleInfos.Count.ToString());

    // A null result counts as zero, so the download layer is skipped and the pool preloads at
    // once.
    AssetBundleManager.instance.GetExpiredAssetBundleInfos((result) => {
    
      int count = result == null ? 0 : result.Count;
      TLog.Log("expried asset bundle file count: ", count.ToString());

      if (count > 0) {
        resourceDownloadLayer.StartDownload(result, () => {
          introInitLayer.Show(5);

          List<string> bundleNames = new List<string>();
          result.ForEach((i) => {
            bundleNames.Add(i.bundleName);
          });

          // Unloads the replaced bundles by name so later loads pick up the files just downloaded.
          AssetBundleManager.instance.UnloadBundles(bundleNames);

          GameObjectPool.instance.Preload(() => {
            LoadNoticeImage();
          });
        });
      } else {
        introInitLayer.Show(5);

        GameObjectPool.instance.Preload(() => {
          LoadNoticeImage();
        });
      }
    });
  }
  #region Login Method

  // 수동으로 Login 시도 했을때 
  public void ShowManualLoginLayer(bool enableGuest) {
    // Fields are nulled in OnDisable, so introInitLayer is checked here; guest login visibility
    // follows enableGuest, which the maintenance path passes as false.
    if(introInitLayer != null)
    {
      introInitLayer.Hide();
    }
    Appsflyer_Manager.instance.StartAppTracking();

    Transform findGuestLogin = transform.Find("ManualLoginLayer/GuestLogin");
    findGuestLogin.gameObject.SetActive(enableGuest);

    // With an active Facebook session, login goes ahead with no button; with the SDK only
    // initialized, the LineLogin button is wired to FBLogin; if neither holds, nothing is shown
    // but the guest toggle.
    if(FB.IsLoggedIn)
    {
      manualLoginLayer.SetActive(false);
      CFaceBook_Manager.instance.IntroObject_CheckLocale     = CheckLocale;
      CFaceBook_Manager.instance.IntroObject_PrepareFacebookLogin  = PrepareLineLogin;
      CFaceBook_Manager.instance.OnFaceBookLogin_Success              = OnLineLoginSuccess;
      CFaceBook_Manager.instance.OnFaceBookLogOut_Fail     = OnLineLoginFail;
      CFaceBook_Manager.instance.GotoWorld            = CheckAssetUpdate;

      Facebook.Unity.AccessToken accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
      // The friends request is sent before the token check below, so it goes out even when no
      // current token is read.
      FB.API("/me/friends" , HttpMethod.GET , CFaceBook_Manager.instance.InGame_FriendsCallBack);

      // The token and user id must be stored before CheckLocale and the SNS login, because
      // GameServerLogin and the heartbeat read them from CFaceBook_Manager.
      if(accessToken != null )
      {
        CFaceBook_Manager.instance.m_AccessToken  = accessToken.TokenString;
        CFaceBook_Manager.instance.m_UserId       = accessToken.UserId;
        CheckLocale();
        PrepareLineLogin();
        
        // On success the chain continues through OnLineLoginSuccess and starts Android session
        // tracking; on failure it retries through AutoLogin, within loginTryCount's cap of 10.
        SNS.instance.Login(true, (bSuccess) => {
          TLog.Log("login result: ", bSuccess.ToString());

          if (bSuccess == true) {
            OnLineLoginSuccess();
            if(Application.platform == RuntimePlatform.Android)
            {
              CKDDI_Manager.instance.Start_Session();
              CKDDI_Manager.instance.User_ID(CFaceBook_Manager.instance.m_UserId);
            }
            Appsflyer_Manager.instance.LoginTracking(CFaceBook_Manager.instance.m_UserId); 
          } else {
            OnLineLoginFail();

          if(Application.platform == RuntimePlatform.Android)
          {
           CKDDI_Manager.instance.Finish_Session();
          }
        }
      });
      }
    } 
    else if(FB.IsInitialized)
    {
      manualLoginLayer.SetActive(true);
      Transform findLogin = transform.Find("ManualLoginLayer/LineLogin");
      UIButtonMessage buttonMessage = findLogin.GetComponent<UIButtonMessage>();
      // The button calls FBLogin by name on the object found under this exact name; if it is
      // absent, target is null.
      buttonMessage.target = GameObject.Find("_Zenletia.Support.CFaceBook_Manager");
      buttonMessage.functionName = "FBLogin";

      CFaceBook_Manager.instance.IntroObject_CheckLocale     = CheckLocale;
      CFaceBook_Manager.instance.IntroObject_PrepareFacebookLogin  = PrepareLineLogin;
      CFaceBook_Manager.instance.OnFaceBookLogin_Success              = OnLineLoginSuccess;
      CFaceBook_Manager.instance.OnFaceBookLogOut_Fail     = OnLineLoginFail;
      CFaceBook_Manager.instance.GotoWorld            = CheckAssetUpdate;
    }
  }

  // 자동 Login 시도 했을때 
  void Facebook_AutoLogged(){
    // Wires the same callbacks as ShowManualLoginLayer, then starts the Facebook login right away.
    manualLoginLayer.SetActive(false);
    CFaceBook_Manager.instance.IntroObject_CheckLocale     = CheckLocale;
    CFaceBook_Manager.instance.IntroObject_PrepareFacebookLogin  = PrepareLineLogin;
    CFaceBook_Manager.instance.OnFaceBookLogin_Success              = OnLineLoginSuccess;
    CFaceBook_Manager.instance.OnFaceBookLogOut_Fail     = OnLineLoginFail;
    CFaceBook_Manager.instance.GotoWorld            = CheckAssetUpdate;
    
    CFaceBook_Manager.instance.FBLogin();
  }

  #endregion Login Method

  #region Load Notice

  void LoadWebText() {
    MainController.instance.webTextDownloader.Request("http://cdn.example/prod/img/" + SharedData.instance.cdnTextInfoName,
      success => {
          LoadNoticeImage();
      });
  }

  /// <summary>
  /// Notices add to the pending count rather than replace it; e.g. 2 full-screen notices and 3
  /// banners give 2 + 3 × 2 = 8 downloads, because each banner has a title and a content image.
  /// </summary>
  void LoadNoticeImage() {
    leftNoticeDownloadCount = leftNoticeDownloadCount + SharedData.instance.fullNotice.Count + SharedData.instance.bannerNotice.Count * 2;

    if (leftNoticeDownloadCount > 0) {
      // 전체 화면 공지사항 
      for (var i = 0; i < SharedData.instance.fullNotice.Count; ++i) {
        LoadWebImage(SharedData.instance.fullNotice[i].contentTextureName);
      }

      // 밴공지 
      for (var i = 0; i < SharedData.instance.bannerNotice.Count; ++i) {
        LoadWebImage(SharedData.instance.bannerNotice[i].titleTextureName);
        LoadWebImage(SharedData.instance.bannerNotice[i].contentTextureName);
      }
  
    } else {
      // On this branch the count is zero, so the delay is 0 × (connect + request timeout) = 0
      // seconds and the world loads after the coroutine's wait.
      StartCoroutine("GoToWorldWithoutNotice", leftNoticeDownloadCount * (TimeoutManager.instance.connectTimeout + TimeoutManager.instance.requestTimeout));

    }
  }

  /// <summary>
  /// Started by name, so it takes a single float argument.
  /// </summary>
  IEnumerator GoToWorldWithoutNotice(float seconds) {
    yield return new WaitForSeconds(seconds);
    StartCoroutine(GoToWorld());
  }

  /// <summary>
  /// The texture name is localized first, then ".png" is appended to the CDN path.
  /// </summary>
  void LoadWebImage(string noticeName) {
    MainController.instance.webImageDownloader.Request(string.Format("{0}.{1}", "http://cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(noticeName), "png"),
      success => {
        // Only the success callback counts down, so the world loads once every requested image has
        // reported back.
        leftNoticeDownloadCount--;

        
        if (leftNoticeDownloadCount <= 0) {
          StartCoroutine(GoToWorld());
          // Runs after GoToWorld starts, which, like GoToWorldWithoutNotice, yields before
          // switching scenes.
          ReleaseIntroBundle();
        }
    });
  }

  IEnumerator GoToWorld() {
    if( introInitLayer != null )
    {
      introInitLayer.Hide();
    }

    // Holds the scene switch until the collabo timer started in SetLoginImageAndAnim runs out, 2.2
    // or 4 seconds from intro setup.
    while (delayCollaboEvent) {
      yield return null;
    }

    // Saved game results are restored before the scene changes, and the stored app version is
    // updated if needed; the login flag is cleared just before loading World.
    GameResultTemporaryStorage.RestoreResultData(() => {
      if(!ZenleTiaUtils.IsSameAppVersion()) {
        ZenleTiaUtils.SetPlayerPrefsAppVersion();
      }

      SceneManager.instance.SetIsNotProcessLogin();
      SceneManager.instance.GoToScene("World");
    });
  }
  #endregion Load Notice

  /// <summary>
  /// Falls back to English when nothing is saved, and leaves the current language unchanged if the
  /// saved one is not available.
  /// </summary>
  void SelectLanguage() {
      // 로컬라이즈 관련 정보를 리프레쉬 시킨다.
      LanguageSourceList.Instance.Refresh();
      
      // 언어 검색 
      string prefLanguage = PlayerPrefs.GetString("LANGUAGE", SystemLanguage.English.ToString());
  
      // 설정된 언어가 있다면 설정한다.
      if (I2.Loc.LocalizationManager.HasLanguage(prefLanguage, true, true, true)) {
        I2.Loc.LocalizationManager.CurrentLanguage = prefLanguage;
        TLog.Log("SelectLanguage: ", prefLanguage);
      }
    }

  // Intro 이미지 및 찌질곰 셋팅
  void SetLoginImageAndAnim(){
    // Returns before setup while the stored app version differs from the running one, so after an
    // update the default background, logo and bear are shown until GoToWorld stores the new
    // version.
    if (!ZenleTiaUtils.IsSameAppVersion()) {
        return;
    }

    introBackground.logoObject.SetActive(false);

    UIPanel introPanel = this.GetComponent<UIPanel>();
    GameObject bgObject = transform.Find("Background").gameObject;

    UITexture bgObject_texture = transform.Find("Background/Background").GetComponent<UITexture>();
    UISprite bgMasterObject_sprite = transform.Find("Background/Extras/Master").GetComponent<UISprite>();
    UISprite bgBoarObject_sprite = transform.Find("Background/Extras/Boar").GetComponent<UISprite>();
    UISprite bgLogoObject_sprite = transform.Find("Background/Extras/Logo/Logo").GetComponent<UISprite>();

    string assetBundleName;
    // The collabo atlas is tried first, and the collabo bundle is used only when it loads and the
    // event flag is non-zero; otherwise the intro bundle supplies the atlas.
    UIAtlas backgroundAtlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("collabo", "CollaboUI2Atlas");
    if (backgroundAtlas == null || (int)ZenleTiaUtils.GetCollaboEventAvailable() == 0) {
      assetBundleName = "intro";
      Debug.Log("ASSET_BUNDLE_NAME_INTRO!!!!!!");
      backgroundAtlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("intro", "IntroDownloadAtlas");
    } else {
      assetBundleName = "collabo";
      // The FIRST state waits 2.2 seconds and every other non-zero state waits 4 seconds before
      // GoToWorld may continue.
      float delayTimer = 2.2f;
      if (ZenleTiaUtils.GetCollaboEventAvailable() != ZenleTiaUtils.CollaboEventAvailable.FIRST) {
        delayTimer = 4f;
      }
      StartCoroutine("CollaboEventTimer", delayTimer);
    }

    if (backgroundAtlas != null) {
      bgMasterObject_sprite.atlas = backgroundAtlas;
      bgBoarObject_sprite.atlas = backgroundAtlas;
      bgLogoObject_sprite.atlas = backgroundAtlas;
    }

    // Every asset is optional: a missing texture, atlas or prefab leaves the scene's default in
    // place.
    Texture backgroundTexture = AssetBundleManager.instance.LoadFrom<Texture>(assetBundleName, "li_bg_backimage");
    if (backgroundTexture != null) {
      bgObject_texture.mainTexture = backgroundTexture;
    }

    GameObject boar_SpinPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(assetBundleName, "ZenleTiaSpinePrefab");
    if (boar_SpinPrefab != null) {
      // The spine is added hidden under Background, and Start shows it after the background
      // coroutine finishes.
      loginSpine = NGUITools.AddChild(bgObject, boar_SpinPrefab).gameObject;
      loginSpine.SetActive(false);
      AssetBundleName = assetBundleName;
    }
  }

  /// <summary>
  /// Only the intro bundle is released; a collabo bundle is kept loaded.
  /// </summary>
  void ReleaseIntroBundle() {
    if (AssetBundleName == "intro") {
      AssetBundleManager.instance.ReleaseAssetBundle(this.AssetBundleName, false);
    }
  }

  /// <summary>
  /// Objects without a SkeletonAnimation are ignored, so the coroutine can assume one exists.
  /// </summary>
  void SetUISpine(GameObject _SpineObj, int _RenderQ) {
    // SpineObj가 스파인이 아니면 리턴
    if (_SpineObj.GetComponent<Spine.Unity.SkeletonAnimation>() == null) {
      return;
    }

    StartCoroutine(SetUISpineDo(_SpineObj, _RenderQ));
  }

  /// <summary>
  /// Waits until the end of the frame, then gives the skeleton a new atlas asset. The atlas
  /// material uses the Spine/Skeleton shader, the renderer's current texture and the given render
  /// queue, so the spine draws in order with NGUI panels.
  /// </summary>
  IEnumerator SetUISpineDo(GameObject _SpineObj, int _RenderQ) {
    yield return new WaitForEndOfFrame();
    Spine.Unity.SkeletonAnimation _SpineObjSkel = _SpineObj.GetComponent<Spine.Unity.SkeletonAnimation>();
    Spine.Unity.AtlasAsset _AtlasAsset = Spine.Unity.AtlasAsset.CreateInstance<Spine.Unity.AtlasAsset>();
    _AtlasAsset.atlasFile = _SpineObjSkel.skeletonDataAsset.atlasAssets[0].atlasFile;
    Material _AtlasMaterial = new Material(Shader.Find("Spine/Skeleton"));
    _AtlasMaterial.mainTexture = _SpineObjSkel.GetComponent<MeshRenderer>().materials[0].mainTexture;
    _AtlasMaterial.name = "SpineUI_Mat";
    _AtlasMaterial.renderQueue = _RenderQ;
    _AtlasAsset.materials = new Material[1] { _AtlasMaterial };
    // The skeleton data asset is cloned before its atlas is replaced, so the shared asset, and
    // other objects that use it, keep their original atlas.
    Spine.Unity.SkeletonDataAsset _SkeletonDataAsset = Instantiate(_SpineObj.GetComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset);
    _SkeletonDataAsset.atlasAssets[0] = _AtlasAsset;
    _SpineObjSkel.skeletonDataAsset = _SkeletonDataAsset;
  }

  // Collabo Timer
  IEnumerator CollaboEventTimer(float delayTime) {
    // Started by name from SetLoginImageAndAnim; GoToWorld polls the flag each frame.
    delayCollaboEvent = true;
    yield return new WaitForSeconds(delayTime);
    delayCollaboEvent = false;
  }

  /// <summary>
  /// Adds or removes both SNS handlers; InitSNS registers them and OnDisable removes them.
  /// </summary>
  void RegisterSnsEvents(bool register) {
    if (register) {
      SNS.instance.snsEvent.onGameExit += OnSnsGameExit;
      SNS.instance.snsEvent.onResponseReverseCallbackFromCore += this.onSnsResponseReverseCallbackFromCore;
    } else {
      SNS.instance.snsEvent.onGameExit -= OnSnsGameExit;
      SNS.instance.snsEvent.onResponseReverseCallbackFromCore -= this.onSnsResponseReverseCallbackFromCore;
    }
  }

  /// <summary>
  /// Reloads the Intro scene only while the intro is the current scene, and does nothing elsewhere.
  /// </summary>
  void OnSnsGameExit() {
    if (ZenleTiaUtils.IsIntro()) {
      SceneManager.instance.GoToScene("Intro");
    }
  }

  /// <summary>
  /// Goes straight to asset updates, the same step CFaceBook_Manager reaches through GotoWorld.
  /// </summary>
  void onSnsResponseReverseCallbackFromCore() {
    CheckAssetUpdate();
  }
}
