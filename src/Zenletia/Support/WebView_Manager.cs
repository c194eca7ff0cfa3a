/*
 * Keeps at most one native web view on screen for either a payment page or a support page, sized
 * by pixel margins taken from the UI background. Init must run first: it measures the background
 * once and stores the margins and originalBottom. Coda_Pay_Run and SettingCS both build or reuse a
 * close-button panel, grow the bottom margin by the exit button's height, create the web view and
 * load the URL. On Android, Update asks the page for its address every frame, and the web view
 * callback acts only when that address changes. For payments, a changed address under CODAPAYURL
 * ending in "result" or "fail" ends the flow through CodaPay_Success or CodaPay_Fail. Close and
 * Close_Click destroy the view and reset all per-session state.
 */
using System.Collections;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using System.Text;

namespace Zenletia.Support
{
    public class WebView_Manager : SingletonGameobject<WebView_Manager>
    {
        /// <summary>
        /// Each reported page address is matched against this prefix ignoring case, and its length
        /// is cut off before the "result" and "fail" checks.
        /// </summary>
        public const string CODAPAYURL = "https://pay.shop.example/";
        public const string HELPURL = "https://cs-static.help-desk.example/htmls/help/11/4/help.html?co=4&pr=11&u=";
        public const string NOTICEURL = "https://cs-static.help-desk.example/htmls/notice/list.html?pr=11&co=4";

        /// <summary>
        /// Local position of the close-button panel, applied both when it is created and each time
        /// it is re-parented under UI Root.
        /// </summary>
        public const float fCloseButton_X = 0f;
        public const float fCloseButton_Y = -590f;

        /// <summary>
        /// Sent with the parsed orderId to ApiRequest.CodaPay_Result, and set to null by either
        /// close.
        /// </summary>
        public string txnId;
        /// <summary>
        /// The payment callback builds a local Hashtable of the same name, so this field is only
        /// ever set to null by the close methods.
        /// </summary>
        public string Product_Result;
        public Zenletia.Model.Product m_CurProduct;

        public bool PreWebview_Open;

        public WebViewObject m_WebViewObject;
        public WebView_Proto m_WebViewProto;

        public GameObject Total_CloseButton;
        public GameObject ExitButton;

        /// <summary>
        /// Both are invoked directly with no null check, so they must be assigned before a payment
        /// page reports its result or a failure.
        /// </summary>
        public System.Action<Zenletia.Model.Result> CodaPay_Success;
        public System.Action CodaPay_Fail;
        /// <summary>
        /// Coda_Pay_Run loads nothing unless this is true; it goes back to false on result, failure
        /// and close.
        /// </summary>
        public bool m_bCodaPayStart;

        private Vector3 MarginY = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Screen-pixel margins passed to SetMargins; iBottom grows on every open and returns to
        /// originalBottom on close.
        /// </summary>
        private int iLeft, iRight, iTop, iBottom;
        private int originalBottom;
        /// <summary>
        /// Hides the camera member inherited from Component, as the language requires for a field
        /// of that name.
        /// </summary>
        new Camera camera;

        /// <summary>
        /// Remember the last reported address, so the callback ignores the same address sent again
        /// by the per-frame query in Update.
        /// </summary>
        private string Current_Url, Pre_Url;
        private bool Start_Coroutine = false;

        /// <summary>
        /// Must run before either page opener, because the margins and originalBottom come from here.
        /// </summary>
        public void Init()
        {
            // Both lookups use fixed scene paths under "UI Root".
            UITexture _background = GameObject.Find("UI Root/Background/Background").GetComponent<UITexture>();
            camera = GameObject.Find("UI Root/Camera").GetComponent<Camera>();
            Vector3 _backgroundPosition = _background.transform.localPosition;
            Vector3 _backgroundscaleSize = _background.transform.localScale;
            Vector3 _backgroundLT = new Vector3(_backgroundPosition.x - _background.width * 0.5f * _backgroundscaleSize.x, _backgroundPosition.y - _background.height * 0.5f * _backgroundscaleSize.y, 0);
            Vector3 _backgroundRB = new Vector3(_backgroundPosition.x + _background.width * 0.5f * _backgroundscaleSize.x, _backgroundPosition.y + _background.height * 0.5f * _backgroundscaleSize.y, 0);

            // NGUI gives widget corners as bottom-left, top-left, top-right, bottom-right, so
            // indices 0 and 2 are opposite corners. For example, on a 1920x1080 screen with the
            // background spanning x 240..1680 and the full height, the margins come out as left
            // 240, right 240, top 0 and bottom 0.
            Vector3 _worldLT = _background.worldCorners[0];
            Vector3 _worldLB = _background.worldCorners[2];
            Vector3 _screenLT = camera.WorldToScreenPoint(_worldLT);
            Vector3 _screenRB = camera.WorldToScreenPoint(_worldLB);
            iLeft = (int)_screenLT.x;
            iTop = (int)(Screen.height - _screenRB.y);
            iRight = (int)(Screen.width - _screenRB.x);
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one,
            // where the casts above truncate. 12.7 becomes 13 here, but 12 through a cast.
            iBottom = System.Convert.ToInt32(_screenLT.y);
            // Saved so that each close can remove the exit-button height the openers add to
            // iBottom.
            originalBottom = iBottom;

            Debug.Log("Initialize WebView_Manager");

            // Clearing the reference lets the next opener create a web view instead of returning
            // early.
            if (m_WebViewObject != null)
                m_WebViewObject = null;

            _dontDestroyOnLoad();
        }

        public void Update()
        {
            // Everything here runs only on Android.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (m_WebViewObject == null)
                {
                    return;
                }

                // The page hands its address to the callback passed to WebViewObject.Init, and
                // that callback drives the payment result handling.
                m_WebViewObject.EvaluateJS("if (location) window.Unity.call(location.href);");

                // On Android, Escape is the back key. It steps back through the page history, and
                // when there is none it closes the view like the close button does.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if(m_WebViewObject != null)
                    {
                        if (m_WebViewObject.CanGoBack() == true)
                        {
                            m_WebViewObject.GoBack();

                        }
                        else
                        {
                            Close_Click();
                        }
                    }
                    
                }
            }
        }

        public void Coda_Pay_Run(string _Url)
        {
            // The close panel is loaded from Resources only on the first call and reused
            // afterwards.
            Make_Close();
            Total_CloseButton.SetActive(true);

            SetParent_CloseButton();

            camera = GameObject.Find("UI Root/Camera").GetComponent<Camera>();

            // ExitButton is only assigned inside Make_Close when a GameObject named
            // "_Zenletia.Support.WebView_Manager" exists.
            var _Sprite = ExitButton.GetComponent<UISprite>();
            Vector3 _worldLT = _Sprite.worldCorners[0];
            Vector3 _worldLB = _Sprite.worldCorners[2];
            Vector3 _screenLT = camera.WorldToScreenPoint(_worldLT);
            Vector3 _screenRB = camera.WorldToScreenPoint(_worldLB);

            // Raises the bottom margin by the exit button's on-screen height so the page sits
            // clear of it. This runs on every call, including the early returns below, until a
            // close resets it to originalBottom.
            iBottom += (int)(Mathf.Round(_screenRB.y) - Mathf.Round(_screenLT.y));

            // This check comes after the margin change, so the caller must set m_bCodaPayStart to
            // true before calling.
            if (m_bCodaPayStart == false)
                return;

            // Close_Click hides this loading indicator; Close does not.
            SceneManager.instance.ShowLoading();
            var strUrl = new StringBuilder(_Url);

            if (string.IsNullOrEmpty(strUrl.ToString())) return;

            Debug.Log(strUrl);
            Debug.Log("Length : " + strUrl.Length);

            // Only one web view exists at a time; a call made while one is open returns here
            // without loading the new URL.
            if (m_WebViewObject != null)
                return;

            if (m_WebViewObject == null)
            {
                GameObject go = new GameObject("WebViewObject");
                m_WebViewObject = go.AddComponent<WebViewObject>();

                // The on-screen area of the native view comes from SetMargins below, not from this
                // transform.
                m_WebViewObject.transform.position = new Vector3(0f, -50f, 0f);

                Debug.Log("m_WebViewObject : (Coda_Pay_Run)" + m_WebViewObject);
                m_WebViewObject.Init(
                    cb: (msg) =>
                    {
                        Debug.Log(string.Format("CallFromJS[{0}]", msg));
                        // Blank pages are ignored and do not update Current_Url.
                        if (msg != "about:blank")
                        {
                            Current_Url = msg;

                            if (Pre_Url != Current_Url)
                            {
                                Debug.Log("Current_Url: " + Current_Url);
                                Pre_Url = Current_Url;

                                // Addresses outside the payment prefix are still recorded in
                                // Pre_Url, so they are not processed again.
                                if (!msg.StartsWith(CODAPAYURL, System.StringComparison.OrdinalIgnoreCase))
                                {
                                    return;
                                }

                                msg = msg.Substring(CODAPAYURL.Length);
                                
                                Debug.Log("Substring_Url_Msg : " + msg);

                                if (msg.StartsWith("result"))
                                {
                                    // Drops "result" and the single character after it. For
                                    // example, "result?resultCode=0&orderId=AB12" becomes
                                    // "resultCode=0&orderId=AB12", which then splits into
                                    // "resultCode=0" and "orderId=AB12".
                                    msg = msg.Substring(7);

                                    Debug.Log("SubString_Url_Result_Msg : " + msg);

                                    //orderId & resultCode
                                    char _SpChar = '&';
                                    string[] _SpString = msg.Split(_SpChar);

                                    /*SpString 이상한 곳 찾기위해 삽입*/
                                    for(int i=0; i<_SpString.Length; i++)
                                    {
                                        Debug.Log("_SpString[" + i + "] :" + _SpString[i]);
                                        Debug.Log("_SpString[" + i + "].Length : " + _SpString[i].Length);
                                    }

                                    // Substring(8) removes "orderId" and the one character after
                                    // it, so "orderId=AB12" becomes "AB12". A second part without
                                    // that label is sent unchanged.
                                    if (_SpString.Length >= 2)
                                    {
                                        if (_SpString[1].StartsWith("orderId"))
                                        {
                                            _SpString[1] = _SpString[1].Substring(8);
                                        }
                                    }


                                    Hashtable Product_Result = new Hashtable {
                                        { "txnId"     , SingletonGameobject<WebView_Manager>.instance.txnId },
                                        { "orderId"   , _SpString[1] }
                                    };

                                    Debug.Log("coda!!!!!!!!!!!!!!!!!!!!!!!!!!!");

                                    //성공한 경우 서버에 요청을 보냄
                                    ApiRequest.CodaPay_Result(Product_Result).Call(
                                        (_Result) =>
                                        {
                                            // The handler runs before Close, because Close sets
                                            // CodaPay_Success and CodaPay_Fail to null.
                                            CodaPay_Success(_Result);
                                            Close();
                                            m_bCodaPayStart = false;
                                        },
                                        (_errorType) =>
                                        {
                                            Debug.Log("Fail");
                                            // Invoked before Close for the same reason: Close
                                            // nulls the delegate.
                                            CodaPay_Fail();
                                            Close();
                                            m_bCodaPayStart = false;
                                        }
                                    );
                                }
                                /*Error가 있을 경우 페이지를 종료해 줌*/
                                else if (msg.StartsWith("fail"))
                                {
                                    // The failure path skips the server call and ends the session
                                    // at once.
                                    CodaPay_Fail();
                                    Close();
                                    Debug.Log("Purchase Fail");
                                    m_bCodaPayStart = false;
                                }
                            }
                        }
                    },
                    enableWKWebView: false,
                    wkContentMode: string.Empty);
            }

            // The left, top and right margins come from Init; the bottom one also includes the
            // exit button's height added above.
            m_WebViewObject.SetMargins(iLeft, iTop, iRight, iBottom);
            m_WebViewObject.LoadURL(strUrl.ToString());
            m_WebViewObject.SetVisibility(true);

            PreWebview_Open = true;

            Debug.Log("m_WebViewObject.transform.position : " + m_WebViewObject.transform.position);
        }

        public void Make_Close()
        {
            if(Total_CloseButton == null)
            {
                // Created once and reused by later opens.
                Total_CloseButton = Instantiate(Resources.Load("Prefabs/Webview")) as GameObject;

                Total_CloseButton.transform.localPosition = new Vector3(fCloseButton_X, fCloseButton_Y, 0f);
                Total_CloseButton.transform.localScale = new Vector3(1, 1, 1);
                // A high NGUI panel depth draws the close button above the other panels. Its
                // sorting layer is changed to "Layer7" in SetParent_CloseButton.
                Total_CloseButton.GetComponent<UIPanel>().depth = 2000;
                Total_CloseButton.transform.GetComponent<UIPanel>().sortingLayerName = "Layer3";

                GameObject go = GameObject.Find("_Zenletia.Support.WebView_Manager");
                if (null != go)
                {
                    ExitButton = Total_CloseButton.transform.Find("WebView_Close").gameObject;
                    ExitButton.transform.localPosition = new Vector3(0, 0, 0);
                    ExitButton.transform.localScale = new Vector3(1, 1, 1);
                    // UIButtonMessage sends functionName to target, so a click calls Button_Close
                    // on the GameObject found above.
                    ExitButton.GetComponent<UIButtonMessage>().target = go;
                    ExitButton.GetComponent<UIButtonMessage>().functionName = "Button_Close";

                    // Kept hidden until an opener activates it, and kept across scene loads.
                    Total_CloseButton.SetActive(false);
                    DontDestroyOnLoad(Total_CloseButton);
                }            
            }
        }

        /// <summary>
        /// Opens a page like Coda_Pay_Run, but needs no start flag and does no result handling; its
        /// callback only records address changes.
        /// </summary>
        public void SettingCS(string _strUrl)
        {
            Make_Close();
            Total_CloseButton.SetActive(true);

            SetParent_CloseButton();
            camera = GameObject.Find("UI Root/Camera").GetComponent<Camera>();

            var _Sprite = ExitButton.GetComponent<UISprite>();
            Vector3 _worldLT = _Sprite.worldCorners[0];
            Vector3 _worldLB = _Sprite.worldCorners[2];
            Vector3 _screenLT = camera.WorldToScreenPoint(_worldLT);
            Vector3 _screenRB = camera.WorldToScreenPoint(_worldLB);

            // Same margin growth as in Coda_Pay_Run, undone only by a close.
            iBottom += (int)(Mathf.Round(_screenRB.y) - Mathf.Round(_screenLT.y));

            SceneManager.instance.ShowLoading();
            var strUrl = _strUrl;

            if (string.IsNullOrEmpty(strUrl)) return;
            Debug.Log("StrUrl : " + strUrl);

            // As in Coda_Pay_Run, a view that is already open keeps its page.
            if (m_WebViewObject != null)
                return;

            if (m_WebViewObject == null)
            {
                GameObject go = new GameObject("WebViewObject");
                m_WebViewObject = go.AddComponent<WebViewObject>();

                m_WebViewObject.Init(
                    cb: (msg) =>
                    {
                        if (msg != "about:blank")
                        {
                            Current_Url = msg;

                            if (Current_Url != Pre_Url)
                            {
                                Pre_Url = Current_Url;
                                Debug.Log("Current_Url : " + Current_Url);
                                Debug.Log("Pre_Url : " + Pre_Url);
                            }
                        }
                    },
                    enableWKWebView: false,
                    wkContentMode: string.Empty);
            }

            m_WebViewObject.SetMargins(iLeft, iTop, iRight, iBottom);

            m_WebViewObject.LoadURL(strUrl.ToString());
            m_WebViewObject.SetVisibility(true);

            PreWebview_Open = true;

            Debug.Log("m_WebViewObject.transform.position : " + m_WebViewObject.transform.position);
        }

        private void SetParent_CloseButton()
        {
            // SetParent keeps the world position by default, so local position and scale are reset
            // right after re-parenting.
            Total_CloseButton.transform.SetParent(GameObject.Find("UI Root").transform);

            Total_CloseButton.transform.localPosition = new Vector3(fCloseButton_X, fCloseButton_Y, 0f);
            Total_CloseButton.transform.localScale = new Vector3(1, 1, 1);
            Total_CloseButton.transform.GetComponent<UIPanel>().sortingLayerName = "Layer7";

            ExitButton.transform.localPosition = new Vector3(0, 0, 0);
            ExitButton.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Closing waits until the button's scale tween ends. The handler is added to onFinished
        /// only once.
        /// </summary>
        public void Button_Close()
        {
            EventDelegate.Add(ExitButton.GetComponent<TweenScale>().onFinished, Close_Click);
        }

        public EventDelegate Close_Button()
        {
            // Builds a delegate that NGUI resolves by method name, and which calls Close_Click
            // when fired.
            return new EventDelegate(this, "Close_Click");
        }

        public void Close()
        {
            // Does nothing when no view is open, so calling it after the payment callbacks have
            // closed the view is harmless.
            if (m_WebViewObject != null)
            {
                Total_CloseButton.SetActive(false);
                Debug.Log("Destroy m_WebViewObject!");
                m_WebViewObject.ClearCookies();
                GameObject.Destroy(m_WebViewObject.gameObject);
                // Destroys both the GameObject and the component, then drops the reference so the
                // openers can create a new view.
                GameObject.Destroy(m_WebViewObject);
                m_WebViewObject = null;

                Current_Url = null;
                Pre_Url = null;

                txnId = null;
                Product_Result = null;

                CodaPay_Success = null;
                CodaPay_Fail = null;
                m_bCodaPayStart = false;

                m_CurProduct = null;

                iBottom = originalBottom;

                Debug.Log("Current_Url : " + Current_Url);
                Debug.Log("Pre_Url: " + Pre_Url);
                Debug.Log("m_WebViewObject : " + m_WebViewObject);
            }
        }

        public void Close_Click()
        {
            // Unlike Close, this assumes a view is open, and it also hides the loading indicator
            // that the openers show.
            Total_CloseButton.SetActive(false);
            Debug.Log("Destroy m_WebViewObject!");
            m_WebViewObject.ClearCookies();
            GameObject.Destroy(m_WebViewObject.gameObject);
            GameObject.Destroy(m_WebViewObject);
            m_WebViewObject = null;

            Current_Url = null;
            Pre_Url = null;

            txnId = null;
            Product_Result = null;

            CodaPay_Success = null;
            CodaPay_Fail = null;
            m_bCodaPayStart = false;

            m_CurProduct = null;

            iBottom = originalBottom;

            SceneManager.instance.HideLoading();
        }

        IEnumerator Confirm_Current_Url()
        {
            // Counts elapsed time with Time.deltaTime and, at each 60 seconds, asks the page for
            // its address.
            float _CurrentTime = 0f;

            Start_Coroutine = true;
            while (true)
            {
                if(_CurrentTime >= 60f)
                {
                    Debug.Log("Confirm Current Url!");

                    _CurrentTime = 0f;

                    // The reply carries a "CurrentUrl : " prefix, so the payment callback never
                    // matches it against CODAPAYURL.
                    m_WebViewObject.EvaluateJS("if (location) window.Unity.call('CurrentUrl : ' + location.href);");

                    if(Current_Url != Pre_Url)
                    {
                        Debug.Log("Pre_Url : " + Pre_Url);
                        Debug.Log("Current_Url : " + Current_Url);

                        Pre_Url = Current_Url;
                    }
                }
                _CurrentTime += Time.deltaTime;
            }
        }
    }
}
