/*
 * Drives a native SNS bridge for login, logout, unregistering, terms and notice screens, and
 * purchase results. Initialize creates a persistent GameObject holding a ZaldaTraBehavior, maps
 * its native callbacks to the handlers here, and sends "addListener"; once that answers, it sends
 * "init". Outgoing requests go through CallLineRequest, which packs a service id, a transaction id
 * and a JSON payload for callNative. Replies come back as JSON strings that GetResponseModel
 * parses. Login, Logout and LeadToLogin share didLogout, leadToLogin and onLoginResult with
 * OnLoginSuccess and OnLoginFail, which decide whether to fire the stored callback or return to
 * the Intro scene. Initialize must run first, since every request needs lineUnityBehavior.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZaldaTra;
using Zenletia.Model;
using Zenletia.Util;
using UnityEngine;
using UnityJson;

namespace Zenletia.Support.SNS_
{
	public class SNSLine : ISNS
	{
		public SNSLine()
		{
		}

		/// <summary>
		/// Set to None by Initialize, Logout and a failed login, to Logining by LeadToLogin, and to
		/// Logined by OnLoginSuccess.
		/// </summary>
		public SnsState SnsState { get; private set; }

		/// <summary>
		/// Built from the profile in a successful login reply; Logout and Unregister set it back to
		/// null.
		/// </summary>
		public UserInfo UserInfo { get; private set; }

		/// <summary>
		/// AddLineObject must run before AddEventListener, because the listener writes its handlers
		/// into the ZaldaTraBehavior that AddLineObject creates. InitLine, and so onEnd, runs only
		/// after the native side answers the addListener request.
		/// </summary>
		public virtual void Initialize(ISNSEvent snsEvent, GameObject snsObj, Action<bool, string, string> onEnd)
		{
			TLog.Logger.Log(new string[]
			{
				"initialize SNS: Line"
			});
			this.AddLineObject(snsObj);
			this.SnsState = SnsState.None;
			this.snsEvent = snsEvent;
			Debug.Log("zzzzzzzzzzzzzzzzzzzz");
			this.AddEventListener(delegate
			{
				this.InitLine(onEnd);
			});
			Debug.Log("qqqqqqqqqqqqqqqqqqqqqqqqq");
		}

		public virtual void Login(bool autoLogin, Action<bool> onResult)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> login"
			});
			SingletonGameobject<LocalInfo>.instance.ResetLoginInfo();

            {
                string serviceId;
                // The silent "loginWithoutView" service is used only for an auto login by an
                // already authorised user who has not logged out since. didLogout is set by Logout
                // and cleared only by OnLoginSuccess, so after a logout the full "login" service
                // is used until a login succeeds.
                if (autoLogin && ZenleTiaUtils.IsAuthUser() && !this.didLogout)
                {
                    serviceId = "loginWithoutView";
                }
                else
                {
                    serviceId = "login";
                }

                // OnLoginSuccess and OnLoginFail fire this same stored callback and then clear it.
                this.onLoginResult = onResult;

                Debug.Log(onLoginResult);
                this.LoginRequest(serviceId);
                Debug.Log("페이스북로그인 끝");
                onLoginResult(true);
            }

        }

		/// <summary>
		/// Clears local and Facebook manager login state, then sets didLogout. With that flag set,
		/// the next Login asks for the full login view and a later login-failure callback sends the
		/// player back to the Intro scene.
		/// </summary>
		public void Logout(Action<bool> onResult)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> logout"
			});
			SingletonGameobject<LocalInfo>.instance.ResetLoginInfo();
            {
                SingletonGameobject<CFaceBook_Manager>.instance.Reset_LoginInfo();
                SingletonGameobject<CFaceBook_Manager>.instance.FBLogOut();

                this.didLogout = true;
                this.SnsState = SnsState.None;
                this.UserInfo = null;

                ZaldaTra.ZaldaTraJobRegister.Instance.deleteAllJob();
                StringBuilder stringBuilder = new StringBuilder();
                JsonWriter jsonWriter = new JsonWriter(stringBuilder);
                jsonWriter.WriteObjectStart();
                jsonWriter.WritePropertyName("isLine");
                jsonWriter.Write(true);
                jsonWriter.WriteObjectEnd();
            }

        }

        /// <summary>
        /// Drops the cached profile, then asks the native side to delete its stored auth info with
        /// a {"isLine":true} payload. onResult gets true whenever a response arrives, whatever that
        /// response says, and is skipped when null.
        /// </summary>
        public void Unregister(Action<bool> onResult)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> unregister"
			});
			this.UserInfo = null;
			StringBuilder stringBuilder = new StringBuilder();
			JsonWriter jsonWriter = new JsonWriter(stringBuilder);
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("isLine");
			jsonWriter.Write(true);
			jsonWriter.WriteObjectEnd();
			this.CallLineRequest("deleteAuthInfo", stringBuilder.ToString(), delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> DeleteAuth(): " + aParam
				});
				if (onResult != null)
				{
					onResult(true);
				}
			}, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Sets leadToLogin so that the next OnLoginSuccess goes to the Intro scene instead of
		/// firing onLoginResult; OnLoginFail clears the flag again. The "leadLineLogin" reply is
		/// only logged, so the outcome arrives through the onGameStart or onGameRestart callbacks.
		/// </summary>
		public virtual void LeadToLogin()
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> lead to login"
			});
			this.leadToLogin = true;
			this.SnsState = SnsState.Logining;
			ZaldaTra.ZaldaTraJobRegister.Instance.deleteAllJob();
			this.CallLineRequest("leadLineLogin", string.Empty, delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> LeadLineLogin():" + aParam
				});
			}, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Opens the help page in the in-game web view, with the Facebook manager's user id as the
		/// u query value and the heartbeat api_key as ts.
		/// </summary>
		public virtual void ShowSNSHelp()
		{
			SingletonGameobject<WebView_Manager>.instance.SettingCS("https://cs.example/htmls/help/11/4/help.html?co=4&pr=11&u=" + SingletonGameobject<CFaceBook_Manager>.instance.m_UserId + "&ts=" + SingletonGameobject<CHeartBeat_Manager>.instance.m_HBRequestItem.api_key);
		}

		/// <summary>
		/// Opens the notice list in the in-game web view; ShowNotice opens the same page in the
		/// external browser.
		/// </summary>
		public virtual void ShowSNSNotice()
		{
			TLog.Logger.Log(new string[]
			{
				"CS notice"
			});
			SingletonGameobject<WebView_Manager>.instance.SettingCS("https://cs.example/htmls/notice/list.html?pr=11&co=4");
		}

		public virtual void ShowSNSJagumTerms()
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> show terms sikin"
			});
			// Both terms screens send the same "showBoardWithTermId" service and differ only in
			// termId and localized title. documentId stays empty and the reply is only logged.
			ZaldaTraLanModel zaldatraLanModel = new ZaldaTraLanModel();
			zaldatraLanModel.category = "terms";
			zaldatraLanModel.termId = "LGPSH_sikin";
			zaldatraLanModel.documentId = string.Empty;
			zaldatraLanModel.title = ScriptLocalization.Get("Text.Line.JagumTerms.Title");
			this.CallLineRequest("showBoardWithTermId", zaldatraLanModel.ToJson(), delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> ShowLineJagumTerms(): " + aParam
				});
			}, string.Empty, string.Empty, string.Empty);
		}

		public virtual void ShowSNSTeukjungTerms()
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> show terms ebiz_tules"
			});
			ZaldaTraLanModel zaldatraLanModel = new ZaldaTraLanModel();
			zaldatraLanModel.category = "terms";
			zaldatraLanModel.termId = "LGAPP_ebiz_rules";
			zaldatraLanModel.documentId = string.Empty;
			zaldatraLanModel.title = ScriptLocalization.Get("Text.Line.TeukjungTerms.Title");
			this.CallLineRequest("showBoardWithTermId", zaldatraLanModel.ToJson(), delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> ShowLineTeukjungTerms(): " + aParam
				});
			}, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Only logs; no request is sent.
		/// </summary>
		public virtual void ShowSNSGachaProbabilityTable()
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> ShowSNSGachaProbability!!!!"
			});
		}

		/// <summary>
		/// Delegates to the virtual RequestAggregatedInfo, so a subclass that overrides that method
		/// changes what verification does.
		/// </summary>
		public virtual void VerifyLine()
		{
			this.RequestAggregatedInfo();
		}

		/// <summary>
		/// Destroys any bridge object left from an earlier call first, so repeated initialization
		/// leaves a single ZaldaTraBehavior. DontDestroyOnLoad keeps the object, and the callbacks
		/// wired to it, alive across scene loads such as the switch to Intro after login.
		/// </summary>
		protected void AddLineObject(GameObject snsObj)
		{
			if (this.lineObj != null)
			{
				UnityEngine.Object.Destroy(this.lineObj);
				this.lineObj = null;
			}
			this.lineObj = new GameObject(ZaldaTraBehavior.gGameObjectName);
			UnityEngine.Object.DontDestroyOnLoad(this.lineObj);
			this.lineUnityBehavior = this.lineObj.AddComponent<ZaldaTraBehavior>();
		}

		/// <summary>
		/// Maps each native callback to a handler; onGameStart is treated as login success and
		/// onGameRestart as login failure. Handlers are assigned with =, so they replace any
		/// earlier ones. onEnd runs when the "addListener" reply arrives, not when this method
		/// returns.
		/// </summary>
		protected void AddEventListener(Action onEnd)
		{
			this.lineUnityBehavior.onGameStart = new Action<string>(this.OnLoginSuccess);
			this.lineUnityBehavior.onGameRestart = new Action<string>(this.OnLoginFail);
			this.lineUnityBehavior.onGameExit = new Action<string>(this.OnGameExit);
			this.lineUnityBehavior.onInAppBillingResult = new Action<string>(this.OnInAppBillingResult);
			this.lineUnityBehavior.reverseCallbackFromCore = new Action<string>(this.OnReverseCallbackFromCore);
			this.lineUnityBehavior.onNoticeResult = new Action<string>(this.OnNoticeResult);
			this.CallLineRequest("addListener", string.Empty, delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> AddListener:" + aParam
				});
				if (onEnd != null)
				{
					onEnd();
				}
			}, string.Empty, string.Empty, string.Empty);
		}

		protected virtual void InitLine(Action<bool, string, string> onEnd)
		{
			// Only the second value is used, so the connection timeout sent is 10000.
			int val = 10;
			val = 10000;
			Debug.Log("InitLine Start");

			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("appId", "YOUR_APP_ID");
				dictionary.Add("configKey", "YOUR_CONFIG_KEY");
				dictionary.Add("connectionTimeout", val);
				dictionary.Add("gcmProjectNumber", "YOUR_GCM_PROJECT_NUMBER");
				this.CallLineRequest("init", UtilFunc.MakeJsonString(dictionary), delegate (string aParam)
				{
					TLog.Logger.Log(new string[]
					{
		"SNS> Init:" + aParam
					});
					ZaldaTraResponseModel responseModel = this.GetResponseModel(aParam);
					LineSystemInfoResultMessage lineSystemInfoResultMessage = JsonMapper.ToObject<LineSystemInfoResultMessage>(responseModel.RstMsg.ToString());
					// The phase from RstMsg becomes the heartbeat env whatever the status.
					SingletonGameobject<CHeartBeat_Manager>.instance.m_HBRequestItem.env = lineSystemInfoResultMessage.phase;
					// Only status 0 calls onEnd, with region "US" and language "en", and then sets
					// the UI language; any other status leaves onEnd uncalled.
					if (responseModel.status == 0)
					{
						onEnd(true, "US", "en");
						this.SetUILanguage("en");
					}
					Debug.Log("InitLine close");
				}, string.Empty, string.Empty, string.Empty);
            }
        }

		/// <summary>
		/// Deletes pending jobs and builds a {"isLine":true} payload for "loginWithoutView" only;
		/// every other service id maps to an empty payload.
		/// </summary>
		private void LoginRequest(string serviceId)
		{
			ZaldaTra.ZaldaTraJobRegister.Instance.deleteAllJob();
			StringBuilder stringBuilder = new StringBuilder();
			JsonWriter jsonWriter = new JsonWriter(stringBuilder);
			if (serviceId == "loginWithoutView")
			{
				jsonWriter.WriteObjectStart();
				jsonWriter.WritePropertyName("isLine");
				jsonWriter.Write(true);
				jsonWriter.WriteObjectEnd();
			}
			string workingString = (serviceId != "loginWithoutView") ? string.Empty : stringBuilder.ToString();
		}

		/// <summary>
		/// Wraps the code as {"languageCode": code} for the "setLANLanguageCode" service; the reply
		/// is only logged.
		/// </summary>
		private void SetLanguageCode(string languageCode)
		{
			StringBuilder stringBuilder = new StringBuilder();
			JsonWriter jsonWriter = new JsonWriter(stringBuilder);
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("languageCode");
			jsonWriter.Write(languageCode);
			jsonWriter.WriteObjectEnd();
			this.CallLineRequest("setLANLanguageCode", stringBuilder.ToString(), delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> SetLANLanguage(): " + aParam
				});
			}, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Maps a language code to the numeric languageType sent to setUILanguage: "en" is 1, "ja"
		/// is 3 and "zh" is 7. For example, "ja" sends {"languageType":3}. TryGetValue writes 0 on
		/// a miss, so an unlisted code such as "fr" sends {"languageType":0}.
		/// </summary>
		private void SetUILanguage(string languageCode)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			dictionary.Add("en", 1);
			dictionary.Add("ja", 3);
			dictionary.Add("zh", 7);
			int value = 0;
			dictionary.TryGetValue(languageCode, out value);
			StringBuilder stringBuilder = new StringBuilder();
			JsonWriter jsonWriter = new JsonWriter(stringBuilder);
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("languageType");
			jsonWriter.Write(value);
			jsonWriter.WriteObjectEnd();
			this.CallLineRequest("setUILanguage", stringBuilder.ToString(), delegate(string aParam)
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> SetUILanguage(): " + aParam
				});
			}, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Clears pending jobs and assembles the verify query: a random txid, start 1, display 20,
		/// all content and the Facebook manager's user id. It then fires
		/// CallResponseReverseCallbackFromCore on the SNS singleton's event at once.
		/// OnReverseCallbackFromCore calls this method again when a getAggregatedInfo reply has
		/// status 1.
		/// </summary>
		protected virtual void RequestAggregatedInfo()
		{
			ZaldaTra.ZaldaTraJobRegister.Instance.deleteAllJob();
			string randNumString = ZenleTiaUtils.GetRandNumString(100000000);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("txid", randNumString);
			dictionary.Add("start", 1);
			dictionary.Add("display", 20);
			dictionary.Add("factor", 1);
			dictionary.Add("contentId", "@all");
			dictionary.Add("userId", SingletonGameobject<CFaceBook_Manager>.instance.m_UserId);
			dictionary.Add("aggregateCommandOption", "verify");
			UtilFunc.MakeJsonString(dictionary);
			SingletonGameobject<SNS>.instance.snsEvent.CallResponseReverseCallbackFromCore();
		}

		/// <summary>
		/// Opens the notice list in the device's external browser; OnNoticeResult calls it.
		/// </summary>
		private void ShowNotice()
		{
			Application.OpenURL("https://cs.example/htmls/notice/list.html?pr=11&co=4");
		}

		/// <summary>
		/// An empty transactionId is replaced with a random numeric string from
		/// GetRandNumString(100000000), so each request gets its own id unless the caller supplies
		/// one. Every call in this class passes an empty ShopId, so the model goes to callNative
		/// once and the bridge is left to call onResponse.
		/// </summary>
		public void CallLineRequest(string serviceId, string requestString, Action<string> onResponse, string ShopId = "", string transactionId = "", string lineChannelId = "")
		{
			if (string.IsNullOrEmpty(transactionId))
			{
				transactionId = ZenleTiaUtils.GetRandNumString(100000000);
			}
			ZaldaTraRequestDataModel zaldatraRequestDataModel = new ZaldaTraRequestDataModel();
			zaldatraRequestDataModel.serviceId = serviceId;
			zaldatraRequestDataModel.transactionId = transactionId;
			zaldatraRequestDataModel.request = requestString;
			zaldatraRequestDataModel.lineChannelId = lineChannelId;
			if (!string.IsNullOrEmpty(ShopId))
			{
				string json = JsonMapper.ToJson(this.lineUnityBehavior.callNative(onResponse, zaldatraRequestDataModel));
				this.lineUnityBehavior.callNative(onResponse, zaldatraRequestDataModel);
				onResponse(json);
			}
			else
			{
				this.lineUnityBehavior.callNative(onResponse, zaldatraRequestDataModel);
			}
		}

		/// <summary>
		/// Reads status, command, transactionId, serviceId and the RstMsg JSON node from the reply,
		/// in that order. If one conversion throws, the error is logged and the model is still
		/// returned; the failing field and every later one keep the values a new
		/// ZaldaTraResponseModel starts with.
		/// </summary>
		public ZaldaTra.ZaldaTraResponseModel GetResponseModel(string aParam)
		{
			ZaldaTraJSONUtil zaldatrajsonutil = new ZaldaTraJSONUtil();
			zaldatrajsonutil.jsonString = aParam;
			zaldatrajsonutil.makeReader();
			Debug.Log("ResonseModel : " + zaldatrajsonutil.jsonString);
			ZaldaTraResponseModel zaldatraResponseModel = new ZaldaTraResponseModel();
			try
			{
				zaldatraResponseModel.status = Convert.ToInt32(zaldatrajsonutil.GetVal("status"));
				Debug.Log("status : " + zaldatraResponseModel.status);
				zaldatraResponseModel.command = Convert.ToInt16(zaldatrajsonutil.GetVal("command"));
				Debug.Log("command : " + zaldatraResponseModel.command);
				zaldatraResponseModel.transactionId = zaldatrajsonutil.GetVal("transactionId");
				Debug.Log("transactionId : " + zaldatraResponseModel.transactionId);
				zaldatraResponseModel.serviceId = zaldatrajsonutil.GetVal("serviceId");
				Debug.Log("serviceId : " + zaldatraResponseModel.serviceId);
				zaldatraResponseModel.RstMsg = zaldatrajsonutil.GetValJsonNode("RstMsg");
				Debug.Log("RstMsg : " + zaldatraResponseModel.RstMsg);
			}
			catch (Exception exception)
			{
				TLog.Logger.LogError(new string[]
				{
					"SNS> GetResponseModel exception\n" + exception.ToString()
				});
			}
			return zaldatraResponseModel;
		}

		/// <summary>
		/// Handles the native onGameStart callback. The reply's RstMsg sets the game server host,
		/// the guest flag (authType "GUEST"), the tokens, the market link and UserInfo, and
		/// didLogout is cleared. If LeadToLogin started this login, the player goes to the Intro
		/// scene instead of onLoginResult being fired. In both cases the stored callback is
		/// cleared, so this handler fires it at most once.
		/// </summary>
		private void OnLoginSuccess(string aParam)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> onGameStart:" + aParam
			});
			this.SnsState = SnsState.Logined;
			ZaldaTraResponseModel responseModel = this.GetResponseModel(aParam);
			LineAppInfoResultContainer lineAppInfoResultContainer = JsonMapper.ToObject<LineAppInfoResultContainer>(responseModel.RstMsg.ToString());
			SharedData.instance.gameServerHost = lineAppInfoResultContainer.serverInfoContainer.gameServerIP;
			bool flag2 = lineAppInfoResultContainer.authType == "GUEST";
			SingletonGameobject<LocalInfo>.instance.SetLoginInfo(flag2, lineAppInfoResultContainer.accessToken, lineAppInfoResultContainer.verifyToken, lineAppInfoResultContainer.appInfoContainer.marketAppLink);
			LineAppProfileInfo lineAppProfileInfo = null;
			lineAppProfileInfo = lineAppInfoResultContainer.profile;
			this.UserInfo = new UserInfo(lineAppProfileInfo.mid, lineAppProfileInfo.displayName, lineAppProfileInfo.pictureUrl, lineAppProfileInfo.statusMessage, false);
			this.didLogout = false;
			if (this.leadToLogin)
			{
				this.leadToLogin = false;
				SceneManager.instance.GoToScene("Intro", null);
			}
			else if (this.onLoginResult != null)
			{
				this.onLoginResult(true);
			}
			this.onLoginResult = null;
		}

		/// <summary>
		/// Handles onGameRestart. After a Logout the player goes to the Intro scene; otherwise the
		/// pending login callback gets false. Both the callback and leadToLogin are cleared, so a
		/// later success does not act on an old request.
		/// </summary>
		private void OnLoginFail(string aParam)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> onGameRestart:" + aParam
			});
			this.SnsState = SnsState.None;
			if (this.didLogout)
			{
				SceneManager.instance.GoToScene("Intro", null);
			}
			else if (this.onLoginResult != null)
			{
				this.onLoginResult(false);
			}
			this.onLoginResult = null;
			this.leadToLogin = false;
		}

		/// <summary>
		/// Forwards the native exit callback to the ISNSEvent passed to Initialize.
		/// </summary>
		private void OnGameExit(string aParam)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> onGameExit:" + aParam
			});
			this.snsEvent.CallGameExit();
		}

		private void OnInAppBillingResult(string aParam)
		{
			// An empty reply is logged and dropped without raising any event.
			if (string.IsNullOrEmpty(aParam))
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> onInAppBillingResult empty paramter."
				});
				return;
			}
			TLog.Logger.Log(new string[]
			{
				"SNS> onInAppBillingResult:" + aParam
			});
			bool isSuccess = true;
			string returnMessage = string.Empty;
			ZaldaTraResponseModel responseModel = this.GetResponseModel(aParam);
			try
			{
				// A missing "code" counts as 0, which means success. Any other code, for example
				// "3", makes the purchase fail and carries RstMsg's "msg" as returnMessage. A
				// non-numeric code, or any other exception while reading, also marks failure, with
				// an empty message.
				int num = (responseModel.RstMsg["code"] == null) ? 0 : Convert.ToInt32((string)responseModel.RstMsg["code"]);
				isSuccess = (num == 0);
				if (!isSuccess)
				{
					returnMessage = (string)responseModel.RstMsg["msg"];
				}
			}
			catch
			{
				isSuccess = false;
			}
			IAP.PurchaseResultInfo purchaseResultInfo = new IAP.PurchaseResultInfo();
			purchaseResultInfo.returnMessage = returnMessage;
			// Subscribers hear the result before IAP.SuccessPurchase runs on success.
			this.snsEvent.CallInAppBillingResult(isSuccess, purchaseResultInfo);
			if (isSuccess)
			{
				SingletonGameobject<IAP>.instance.SuccessPurchase();
			}
		}

		private void OnReverseCallbackFromCore(string aParam)
		{
			if (string.IsNullOrEmpty(aParam))
			{
				TLog.Logger.Log(new string[]
				{
					"SNS> reverseCallbackFromCore empty paramter."
				});
				return;
			}
			TLog.Logger.Log(new string[]
			{
				"SNS> reverseCallbackFromCore: " + aParam
			});
			ZaldaTraResponseModel responseModel = this.GetResponseModel(aParam);
			// Only getAggregatedInfo replies are handled. Status 0 fires
			// CallResponseReverseCallbackFromCore and status 1 sends RequestAggregatedInfo again;
			// any other status or service is ignored.
			if (responseModel.serviceId == "getAggregatedInfo")
			{
				if (responseModel.status == 0)
				{
					this.snsEvent.CallResponseReverseCallbackFromCore();
				}
				else if (responseModel.status == 1)
				{
					this.RequestAggregatedInfo();
				}
			}
		}

		/// <summary>
		/// Answers the native notice callback by opening the external notice page.
		/// </summary>
		private void OnNoticeResult(string aParam)
		{
			TLog.Logger.Log(new string[]
			{
				"SNS> onNoticeResult: " + aParam
			});
			this.ShowNotice();
		}

		/// <summary>
		/// Event sink set by Initialize; the native exit, billing and aggregated-info callbacks are
		/// forwarded to it.
		/// </summary>
		protected ISNSEvent snsEvent;

		protected ZaldaTraBehavior lineUnityBehavior;

		private SNSLineGrowthy lineGrowthy;

		/// <summary>
		/// Bridge object owned by this instance; AddLineObject destroys the previous one before
		/// creating another.
		/// </summary>
		private GameObject lineObj;

		/// <summary>
		/// True from Logout until the next successful login. While set, Login uses the full login
		/// view and a failed login sends the player to Intro.
		/// </summary>
		private bool didLogout;

		/// <summary>
		/// Set by LeadToLogin; cleared by either login callback.
		/// </summary>
		private bool leadToLogin;

		/// <summary>
		/// Callback stored by Login, then fired and cleared by OnLoginSuccess or OnLoginFail.
		/// </summary>
		private Action<bool> onLoginResult;
	}
}
