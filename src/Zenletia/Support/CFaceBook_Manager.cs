using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Support
{
    /// <summary>
    /// The game's Facebook side: sign-in (whose token and user id the game server login sends),
    /// the friend list, the app requests that carry hearts, keys, comeback and catch-up messages to
    /// a friend, and the timeline shares of a rank up. A request or share that Facebook accepts is
    /// then claimed on the game server; the screens set the parameters (the *_Ht tables, the
    /// friend) and their callbacks here before calling FBAppRequest or FBShare.
    /// </summary>
    public class CFaceBook_Manager : SingletonGameobject<CFaceBook_Manager>
    {
        public enum REQUEST_TYPE
        {
            HEART,
            HEART_SEND,
            HEART_REQUEST,
            HEART_RE_SEND,
            REQUEST_KEY,
            CATCH_FRIEND,
            COMEBACK_TOFRIEND,
            INVITE
        }

        public enum SHARE_TYPE
        {
            RANK_UP,
            GLOBAL_TOP
        }

        /// <summary>
        /// user_friends is what lets "/me/friends" return the friend list.
        /// </summary>
        private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

        #region sign-in
        public string m_AccessToken;
        public string m_UserId;
        /// <summary>The intro logo has been shown once; later intros skip it.</summary>
        public bool m_LogoComplete;

        public Action AutoLogged;
        public Action IntroObject_CheckLocale;
        public Action IntroObject_PrepareFacebookLogin;
        public Action OnFaceBookLogin_Success;
        public Action OnFaceBookLogOut_Fail;
        public Action GotoWorld;
        #endregion

        /// <summary>The player's Facebook friends (id as mid, name), from the last friend query.</summary>
        public List<LineUser> m_Friends = new List<LineUser>();

        /// <summary>"True"/"False" as last told for the friend shown; empty when not known.</summary>
        public string EnableHeartSend;
        public string EnableHeartRequest;

        /// <summary>Result screens shown since the last interstitial, and how many make one.</summary>
        public int m_Advertising_Num = 1;
        public string m_Advertising_Count = "5";

        #region request parameters and callbacks
        public GameFriend SendFriend;
        public Hashtable m_SendHeart_Ht;
        public Action<Action, Result> SendSuccess;
        public Action SendSuccess_ButtonSetting;
        public Action<ApiErrorType> SendFailed;
        public Action SendCancelled_ButtonSetting;

        public GameFriendProfile RequestFriend;
        public Hashtable m_RequestHeart_Ht;
        public Action<Action, Result> RequestSuccess;
        public Action RequestSuccess_ButtonSetting;
        public Action<ApiErrorType> RequestFailed;
        public Action RequestCancelled_ButtonSetting;

        public Hashtable m_Request_Key_Ht;
        public Action<Action, Result> Request_Key_Success;
        public Action Request_Key_Success_ButtonSetting;
        public Action<ApiErrorType> Request_Key_Failed;
        public Action Request_Key_Cancelled_ButtonSetting;

        public Post m_Re_SendPost;
        public bool m_isReceiveClicked;
        public Action<Result> Re_Send_Request_Success;
        public Action<ApiErrorType> Re_Send_Request_Failed;
        public Action Re_Send_Request_Cancelled;

        public string m_Caught_Friends_Name;
        public Hashtable m_Caught_Request_Ht;
        public Action Caught_Friends;

        public LineFriend m_Request_Comeback_Friend;
        public Hashtable m_Request_Comeback_Ht;
        public string Request_Comeback_Msg;
        public Action Request_Comeback_Success;

        public LineUser m_Invite_Friend;
        public Action<Result> Invite_Success;
        public Action Invite_Cancelled;

        public Hashtable m_ShareRankUp_Ht;
        public Action OnShareRankUp;
        public Hashtable m_ShareGlobal_TopRank_Ht;
        public Action OnShareGlobal_TopRank;
        #endregion

        private void Awake()
        {
            // The intro's login button finds this object by this name.
            gameObject.name = "_" + GetType().FullName;
            _dontDestroyOnLoad();
        }

        public void Initialize()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                return;
            }
            // ActivateApp waits for OnInitComplete, since the SDK has to be initialized first.
            FB.Init(OnInitComplete);
        }

        private void OnInitComplete()
        {
            FB.ActivateApp();
        }

        #region sign-in
        /// <summary>
        /// Signs in with Facebook, then takes the intro through its SNS login; a cancelled or
        /// failed sign-in reports a login failure.
        /// </summary>
        public void FBLogin()
        {
            FB.LogInWithReadPermissions(READ_PERMISSIONS, OnLoginResult);
        }

        private void OnLoginResult(ILoginResult result)
        {
            // Each of these counts as a failed sign-in; the AccessToken check also keeps the two
            // lines below from dereferencing null.
            if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
            {
                TLog.LogWarning("CFaceBook_Manager> login failed: ", result != null ? result.RawResult : "null");
                Fire(OnFaceBookLogOut_Fail);
                return;
            }

            // Token and user id are stored before SNS login runs, since the server login sends
            // them.
            m_AccessToken = result.AccessToken.TokenString;
            m_UserId = result.AccessToken.UserId;
            // The friend query is not awaited; m_Friends can still be empty or stale while the SNS
            // login runs.
            FB.API("/me/friends", HttpMethod.GET, InGame_FriendsCallBack);

            Fire(IntroObject_CheckLocale);
            Fire(IntroObject_PrepareFacebookLogin);

            SingletonGameobject<SNS>.instance.Login(false, success =>
            {
                if (success)
                    Fire(OnFaceBookLogin_Success);
                else
                    Fire(OnFaceBookLogOut_Fail);
            });
        }

        public void FBLogOut()
        {
            // Local sign-in state is cleared even when Facebook was not logged in.
            if (FB.IsLoggedIn)
                FB.LogOut();
            Reset_LoginInfo();
        }

        public void Reset_LoginInfo()
        {
            m_AccessToken = null;
            m_UserId = null;
            m_Friends.Clear();
        }

        /// <summary>
        /// Keeps the friend list of a "/me/friends" answer.
        /// </summary>
        public void InGame_FriendsCallBack(IGraphResult result)
        {
            // A failed query keeps the previous friend list.
            if (result == null || !string.IsNullOrEmpty(result.Error) || result.ResultList == null)
            {
                TLog.LogWarning("CFaceBook_Manager> friends query failed: ", result != null ? result.Error : "null");
                return;
            }

            m_Friends.Clear();
            foreach (object item in result.ResultList)
            {
                IDictionary<string, object> friend = item as IDictionary<string, object>;
                // Entries without an id are skipped; a missing name falls back to the id.
                if (friend == null || !friend.ContainsKey("id"))
                    continue;
                LineUser user = new LineUser();
                user.mid = friend["id"].ToString();
                user.displayName = friend.ContainsKey("name") ? friend["name"].ToString() : user.mid;
                m_Friends.Add(user);
            }
        }
        #endregion

        #region app requests
        /// <summary>
        /// Sends the app request of the given kind to the friend the caller set, and on Facebook's
        /// answer claims it on the game server; a cancelled request calls the kind's cancel
        /// callback.
        /// </summary>
        public void FBAppRequest(REQUEST_TYPE type)
        {
            switch (type)
            {
                case REQUEST_TYPE.HEART:
                case REQUEST_TYPE.HEART_SEND:
                    // The server call reads m_SendHeart_Ht and the callbacks when Facebook
                    // answers, not now, so a screen that changes them while the dialog is open
                    // changes what is claimed and who is told. The cancel callback, though, is the
                    // one set at this call.
                    AppRequest(type, ScriptLocalization.Get("Text.Facebook.Request.SendHeart"), SendFriend != null ? SendFriend.mid : null,
                        () => ApiRequest.SendHeart(m_SendHeart_Ht).Call(r => Complete(SendSuccess, SendSuccess_ButtonSetting, r), e => Fire(SendFailed, e)),
                        SendCancelled_ButtonSetting);
                    break;

                case REQUEST_TYPE.HEART_REQUEST:
                    AppRequest(type, ScriptLocalization.Get("Text.Facebook.Request.RequestHeart"), ReceiverOf(m_RequestHeart_Ht),
                        () => ApiRequest.RequestHeart(m_RequestHeart_Ht).Call(r => Complete(RequestSuccess, RequestSuccess_ButtonSetting, r), e => Fire(RequestFailed, e)),
                        RequestCancelled_ButtonSetting);
                    break;

                case REQUEST_TYPE.REQUEST_KEY:
                    AppRequest(type, ScriptLocalization.Get("Text.Facebook.Request.RequestKey"), ReceiverOf(m_Request_Key_Ht),
                        () => ApiRequest.RequestKey(m_Request_Key_Ht).Call(r => Complete(Request_Key_Success, Request_Key_Success_ButtonSetting, r), e => Fire(Request_Key_Failed, e)),
                        Request_Key_Cancelled_ButtonSetting);
                    break;

                case REQUEST_TYPE.HEART_RE_SEND:
                    Post post = m_Re_SendPost;
                    Hashtable recv = new Hashtable();
                    // A missing post still sends the key, with a null postId.
                    recv.Add("postId", post != null ? post.postId : null);
                    AppRequest(type, ScriptLocalization.Get("Text.Facebook.Request.SendHeart"), post != null && post.sender != null ? post.sender.mid : null,
                        () => ApiRequest.RecvPost(recv).Call(
                            r =>
                            {
                                // m_isReceiveClicked goes back to false on success, server failure
                                // and cancel alike.
                                m_isReceiveClicked = false;
                                if (Re_Send_Request_Success != null) Re_Send_Request_Success(r);
                            },
                            e =>
                            {
                                m_isReceiveClicked = false;
                                Fire(Re_Send_Request_Failed, e);
                            }),
                        () =>
                        {
                            m_isReceiveClicked = false;
                            Fire(Re_Send_Request_Cancelled);
                        });
                    break;

                case REQUEST_TYPE.CATCH_FRIEND:
                    // No recipient is given, so the player picks in the dialog; there is no cancel
                    // callback, and only a server success reaches the screen.
                    AppRequest(type, string.Format(ScriptLocalization.Get("Text.Facebook.Request.CatchFriend"), m_Caught_Friends_Name), null,
                        () => ApiRequest.ShareCompanion(m_Caught_Request_Ht).Call(r => Fire(Caught_Friends)),
                        null);
                    break;

                case REQUEST_TYPE.INVITE:
                    // Unlike the other kinds, this table is built here from m_Invite_Friend; only
                    // its receiverMid is set.
                    Hashtable invite = new Hashtable();
                    invite.Add("receiverMid", m_Invite_Friend != null ? m_Invite_Friend.mid : null);
                    AppRequest(type, ScriptLocalization.Get("Text.Facebook.Request.Invite"), ReceiverOf(invite),
                        () => ApiRequest.InviteFriend(invite).Call(
                            r =>
                            {
                                if (Invite_Success != null) Invite_Success(r);
                            },
                            e => Fire(Invite_Cancelled)),
                        Invite_Cancelled);
                    break;

                case REQUEST_TYPE.COMEBACK_TOFRIEND:
                    AppRequest(type, Request_Comeback_Msg, m_Request_Comeback_Friend != null ? m_Request_Comeback_Friend.mid : null,
                        () => ApiRequest.ComebackRequest(m_Request_Comeback_Ht).Call(r => Fire(Request_Comeback_Success)),
                        null);
                    break;
            }
        }

        private void AppRequest(REQUEST_TYPE type, string message, string friendId, Action onSent, Action onCancelled)
        {
            // With no friend id the recipient list is null and the request dialog lets the player
            // choose.
            string[] to = string.IsNullOrEmpty(friendId) ? null : new[] { friendId };
            // The kind's enum name goes out as the request's data, so renaming a REQUEST_TYPE
            // member changes what friends receive.
            FB.AppRequest(message, to, null, null, null, type.ToString(), string.Empty, result =>
            {
                // A null answer, a cancel and an error all end here: nothing is claimed on the
                // server, and a kind without a cancel callback gets no call.
                if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error))
                {
                    TLog.LogWarning("CFaceBook_Manager> app request not sent: ", type.ToString());
                    Fire(onCancelled);
                    return;
                }

                // Tracking runs only for accepted requests; m_UserId is null if sign-in never
                // completed.
                SingletonGameobject<Appsflyer_Manager>.instance.Tracking_Facebook_Request(m_UserId, type);
                onSent();
            });
        }

        /// <summary>
        /// A null table, or a missing or null receiverMid, gives null, which leaves the choice to
        /// the dialog.
        /// </summary>
        private static string ReceiverOf(Hashtable ht)
        {
            return ht != null && ht["receiverMid"] != null ? ht["receiverMid"].ToString() : null;
        }

        /// <summary>
        /// A missing button setting becomes a no-op, so a success handler can call it without a
        /// null check.
        /// </summary>
        private static void Complete(Action<Action, Result> success, Action buttonSetting, Result result)
        {
            if (success != null)
                success(buttonSetting ?? (() => { }), result);
        }
        #endregion

        #region shares
        /// <summary>
        /// Posts the rank-up (or top rank) of the stage on the player's timeline and claims its
        /// reward. The caller sets the claim's table right after this call, so the post goes out
        /// on the next frame.
        /// </summary>
        public void FBShare(SHARE_TYPE type, int stageNum, int rank, int score)
        {
            StartCoroutine(Share(type, stageNum, rank));
        }

        private IEnumerator Share(SHARE_TYPE type, int stageNum, int rank)
        {
            // The caller sets the claim's table only after FBShare returns, so this one-frame wait
            // has to stay ahead of the post.
            yield return null;

            // Every type other than RANK_UP uses the global-top text.
            string key = type == SHARE_TYPE.RANK_UP ? "Text.Facebook.Share.RankUp" : "Text.Facebook.Share.GlobalTop";
            Dictionary<string, string> form = new Dictionary<string, string>();
            // The text's {0} is the stage number and {1} the rank.
            form.Add("message", string.Format(ScriptLocalization.Get(key), stageNum, rank));

            FB.API("/me/feed", HttpMethod.POST, result =>
            {
                // A failed post claims nothing, and no share callback fires.
                if (result == null || !string.IsNullOrEmpty(result.Error))
                {
                    TLog.LogWarning("CFaceBook_Manager> share failed: ", result != null ? result.Error : "null");
                    return;
                }

                if (type == SHARE_TYPE.RANK_UP)
                    ApiRequest.ShareRankUp(m_ShareRankUp_Ht).Call(r => Fire(OnShareRankUp));
                else
                    ApiRequest.ShareGlobalTopRank(m_ShareGlobal_TopRank_Ht).Call(r => Fire(OnShareGlobal_TopRank));
            }, form);
        }
        #endregion

        private static void Fire(Action action)
        {
            if (action != null)
                action();
        }

        private static void Fire(Action<ApiErrorType> action, ApiErrorType errorType)
        {
            if (action != null)
                action(errorType);
        }
    }
}
