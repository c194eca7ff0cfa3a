// Stand-in for the LINE-like "ZaldaTra" SDK's engine bridge: callNative answers each request in a later frame as the native side would, signing in as ZaldaTraAccount names.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace ZaldaTra
{
    public class ZaldaTraBehavior : MonoBehaviour
    {
        public static string gGameObjectName = "ZaldaTraBehavior";

        public Action<string> onGameStart;
        public Action<string> onGameRestart;
        public Action<string> onGameExit;
        public Action<string> onInAppBillingResult;
        public Action<string> reverseCallbackFromCore;
        public Action<string> onNoticeResult;

        /// <summary>
        /// Answers waiting for the next frame.
        /// </summary>
        readonly List<Action> answers = new List<Action>();

        /// <summary>
        /// Hands the request to the native side; answers 0 (accepted). Its answer comes in a later frame.
        /// </summary>
        public int callNative(Action<string> onResponse, ZaldaTraRequestDataModel request)
        {
            ZaldaTraJobRegister.Instance.addJob(request.transactionId, onResponse);

            switch (request.serviceId)
            {
                case "login":
                case "loginWithoutView":
                case "leadLineLogin":
                    bool signedIn = !string.IsNullOrEmpty(ZaldaTraAccount.UserId);
                    ZaldaTraCommand command = request.serviceId == "leadLineLogin" ? ZaldaTraCommand.ZALDATRA_LISTENER_COMMAND_LEAD_LINE_LOGIN : ZaldaTraCommand.ZALDATRA_LISTENER_COMMAND_LOGIN;
                    string answer = signedIn
                        ? Answer(request, command, ZaldaTraStatus.ZALDATRA_LISTENER_STAT_SUCCESS, LoginInfo())
                        : Answer(request, command, ZaldaTraStatus.ZALDATRA_LISTENER_STAT_LOGIN_CANCEL, new Dictionary<string, object>());
                    Queue(request.transactionId, answer, signedIn ? (Action<string>)(a => Call(onGameStart, a)) : a => Call(onGameRestart, a));
                    break;

                case "init":
                    Dictionary<string, object> info = new Dictionary<string, object>
                    {
                        { "appId", ReadAppId(request.request) },
                        { "countryCode", "US" },
                        { "languageCode", "en" },
                        { "phase", "RELEASE" }
                    };
                    Queue(request.transactionId, Answer(request, ZaldaTraCommand.ZALDATRA_LISTENER_COMMAND_INIT, ZaldaTraStatus.ZALDATRA_LISTENER_STAT_SUCCESS, info), null);
                    break;

                case "deleteAuthInfo":
                    Queue(request.transactionId, Answer(request, ZaldaTraCommand.ZALDATRA_LISTENER_COMMAND_DEL_AUTH_INFO, ZaldaTraStatus.ZALDATRA_LISTENER_STAT_SUCCESS, new Dictionary<string, object>()), null);
                    break;

                case "showBoardWithTermId":
                case "setLANLanguageCode":
                    // The board is a page of the service; none is shown here.
                    Queue(request.transactionId, Answer(request, ZaldaTraCommand.ZALDATRA_LISTENER_COMMAND_LAN, ZaldaTraStatus.ZALDATRA_LISTENER_STAT_SUCCESS, new Dictionary<string, object>()), null);
                    break;

                default:
                    // addListener, setUILanguage and other settings are taken as they are.
                    Queue(request.transactionId, Answer(request, ZaldaTraCommand.ZALDATRA_LISTENER_COMMAND_INIT, ZaldaTraStatus.ZALDATRA_LISTENER_STAT_SUCCESS, new Dictionary<string, object>()), null);
                    break;
            }
            return (int)ZaldaTraStatus.ZALDATRA_LISTENER_STAT_SUCCESS;
        }

        void Update()
        {
            if (answers.Count == 0)
            {
                return;
            }
            Action[] due = answers.ToArray();
            answers.Clear();
            foreach (Action answer in due)
            {
                answer();
            }
        }

        /// <summary>
        /// In a later frame, hands the answer to the request's job, then to the listener.
        /// </summary>
        void Queue(string transactionId, string answer, Action<string> listener)
        {
            answers.Add(() =>
            {
                Action<string> job = ZaldaTraJobRegister.Instance.takeJob(transactionId);
                if (job != null)
                {
                    job(answer);
                }
                if (listener != null)
                {
                    listener(answer);
                }
            });
        }

        static void Call(Action<string> listener, string answer)
        {
            if (listener != null)
            {
                listener(answer);
            }
        }

        static string Answer(ZaldaTraRequestDataModel request, ZaldaTraCommand command, ZaldaTraStatus status, Dictionary<string, object> rstMsg)
        {
            return JsonMapper.ToJson(new Dictionary<string, object>
            {
                { "status", (int)status },
                { "command", (int)command },
                { "transactionId", request.transactionId },
                { "serviceId", request.serviceId },
                { "RstMsg", rstMsg }
            });
        }

        static Dictionary<string, object> LoginInfo()
        {
            return new Dictionary<string, object>
            {
                { "authType", ZaldaTraAccount.Guest ? "GUEST" : "LINE" },
                { "accessToken", ZaldaTraAccount.AccessToken },
                { "verifyToken", ZaldaTraAccount.AccessToken },
                { "loginType", ZaldaTraAccount.Guest ? "GUEST" : "LINE" },
                { "appInfo", new Dictionary<string, object> { { "appVersion", string.Empty }, { "marketAppLink", string.Empty }, { "marketBrowserLink", string.Empty } } },
                { "serverAddress", new Dictionary<string, object> { { "GAMESERVER_ADDRESS", ZaldaTraAccount.GameServerHost } } },
                { "profile", new Dictionary<string, object>
                    {
                        { "mid", ZaldaTraAccount.UserId },
                        { "displayName", ZaldaTraAccount.DisplayName },
                        { "pictureUrl", string.Empty },
                        { "statusMessage", string.Empty }
                    }
                }
            };
        }

        static string ReadAppId(string requestJson)
        {
            if (string.IsNullOrEmpty(requestJson))
            {
                return string.Empty;
            }
            JsonData data = JsonMapper.ToObject(requestJson);
            return data.IsObject && data.ContainsKey("appId") ? (string)data["appId"] : string.Empty;
        }
    }
}
