// Stand-in for the Facebook SDK: sign-in answers for the user that FacebookAccount names (the session kept on the device, in PlayerPrefs, as the SDK keeps it), and the Graph API answers that user's friend list.
using System;
using System.Collections.Generic;
using LitJson;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    /// <summary>
    /// The account the stand-in signs in as: set by the Player or a test, else read from the
    /// environment (FB_USER_ID, FB_ACCESS_TOKEN, FB_FRIENDS as "id:name,id:name").
    /// An empty UserId makes a sign-in answer cancelled.
    /// </summary>
    public static class FacebookAccount
    {
        public static string UserId = Environment.GetEnvironmentVariable("FB_USER_ID") ?? string.Empty;
        public static string TokenString = Environment.GetEnvironmentVariable("FB_ACCESS_TOKEN") ?? string.Empty;
        public static List<KeyValuePair<string, string>> Friends = ParseFriends(Environment.GetEnvironmentVariable("FB_FRIENDS"));

        /// <summary>
        /// The form of each post made to the user's feed, oldest first.
        /// </summary>
        public static readonly List<IDictionary<string, string>> FeedPosts = new List<IDictionary<string, string>>();

        static List<KeyValuePair<string, string>> ParseFriends(string text)
        {
            List<KeyValuePair<string, string>> friends = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(text))
            {
                foreach (string item in text.Split(','))
                {
                    string[] parts = item.Split(new[] { ':' }, 2);
                    friends.Add(new KeyValuePair<string, string>(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim()));
                }
            }
            return friends;
        }
    }

    public class AccessToken
    {
        // The SDK keeps the session on the device, so a later start of the app is signed in already.
        const string KeptUserId = "com.facebook.AccessToken.userId";
        const string KeptToken = "com.facebook.AccessToken.token";

        public static AccessToken CurrentAccessToken
        {
            get
            {
                string userId = UnityEngine.PlayerPrefs.GetString(KeptUserId);
                return userId.Length == 0 ? null : new AccessToken(UnityEngine.PlayerPrefs.GetString(KeptToken), userId);
            }
            internal set
            {
                if (value == null)
                {
                    UnityEngine.PlayerPrefs.DeleteKey(KeptUserId);
                    UnityEngine.PlayerPrefs.DeleteKey(KeptToken);
                }
                else
                {
                    UnityEngine.PlayerPrefs.SetString(KeptUserId, value.UserId);
                    UnityEngine.PlayerPrefs.SetString(KeptToken, value.TokenString);
                }
                UnityEngine.PlayerPrefs.Save();
            }
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Apps activated (a count of ActivateApp calls).
        /// </summary>
        public static int ActivateCount { get; private set; }

        /// <summary>
        /// The callback runs before Init returns here; in the SDK it may come later, once the SDK
        /// has loaded.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            ActivateCount++;
        }

        /// <summary>
        /// This works without Init here, while the SDK throws until FB.Init has been called. The
        /// permissions are ignored and no dialog is shown, unlike the SDK, which asks the user.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result = new Result();
            if (string.IsNullOrEmpty(FacebookAccount.UserId))
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(FacebookAccount.TokenString, FacebookAccount.UserId);
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.ResultDictionary = new Dictionary<string, object>
                {
                    { "user_id", FacebookAccount.UserId },
                    { "access_token", FacebookAccount.TokenString }
                };
                result.RawResult = JsonMapper.ToJson(result.ResultDictionary);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Answers "/me/friends" from FacebookAccount and keeps a POST to "/me/feed"; other
        /// queries answer an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = new Result();
            string path = query.Split('?')[0].TrimEnd('/');
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (path == "/me/friends")
            {
                List<object> data = new List<object>();
                foreach (KeyValuePair<string, string> friend in FacebookAccount.Friends)
                {
                    data.Add(new Dictionary<string, object> { { "id", friend.Key }, { "name", friend.Value } });
                }
                result.ResultList = data;
                result.ResultDictionary = new Dictionary<string, object>
                {
                    { "data", data },
                    { "summary", new Dictionary<string, object> { { "total_count", data.Count } } }
                };
            }
            else if (path == "/me/feed" && method == HttpMethod.POST)
            {
                FacebookAccount.FeedPosts.Add(new Dictionary<string, string>(formData ?? new Dictionary<string, string>()));
                result.ResultDictionary = new Dictionary<string, object> { { "id", FacebookAccount.UserId + "_" + FacebookAccount.FeedPosts.Count } };
            }
            else
            {
                result.Error = "Unknown path components: " + query;
            }
            result.RawResult = result.Error == null ? JsonMapper.ToJson(result.ResultDictionary) : "{\"error\":{\"message\":" + JsonMapper.ToJson(result.Error) + "}}";
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// The request is "sent" to the given ids; it answers with a request id and those ids.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The message, filters, exclusions, limit, data and title are ignored and no dialog is
            // shown, unlike the SDK, which shows a request dialog.
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else
            {
                List<string> recipients = to == null ? new List<string>() : new List<string>(to);
                result.ResultDictionary = new Dictionary<string, object> { { "request", (++requestCount).ToString() }, { "to", string.Join(",", recipients) } };
                result.RawResult = JsonMapper.ToJson(result.ResultDictionary);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        static int requestCount;

        class Result : ILoginResult, IGraphResult, IAppRequestResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string RawResult { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public AccessToken AccessToken { get; set; }
            public IList<object> ResultList { get; set; }
        }
    }
}

namespace Facebook.Unity.Settings
{
    public class FacebookSettings
    {
        public static int SelectedAppIndex { get; set; }
    }
}
