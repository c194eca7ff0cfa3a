/*
 * Carries app, server and profile data: the result container holds auth strings and three nested
 * objects, each also readable under a Container-suffixed alias that returns the same instance.
 * Android server data is stored in address properties such as GAMESERVER_ADDRESS, and lowercase
 * read-only aliases expose it under the names that LineAppServerInfoForIOS uses for its own
 * settable properties, so readers can use one set of names for both. Profile display names are
 * built by User.ConverDisplayName.
 */
namespace Zenletia.Model
{
    public class LineAppInfo
    {
        public string appVersion { get; set; }
        public string marketAppLink { get; set; }
        public string marketBrowserLink { get; set; }
    }

    public class LineAppInfoResultContainer
    {
        public string authType { get; set; }
        public string verifyToken { get; set; }
        public string accessToken { get; set; }
        public string loginType { get; set; }

        public LineAppInfo appInfo { get; set; }
        /// <summary>
        /// Alias with no storage of its own: it returns whatever appInfo holds, including null, and
        /// the two aliases below follow the same pattern.
        /// </summary>
        public LineAppInfo appInfoContainer { get { return appInfo; } }

        public LineAppServerInfoForAndroid serverAddress { get; set; }
        public LineAppServerInfoForAndroid serverInfoContainer { get { return serverAddress; } }

        public LineAppProfileInfo profile { get; set; }
        public LineAppProfileInfo profileContainer { get { return profile; } }
    }

    public class LineAppProfileInfo
    {
        public string mid { get; set; }
        public string displayName { get; set; }
        public string displayNickName { get; set; }
        public string pictureUrl { get; set; }
        public string statusMessage { get; set; }


        /// <summary>
        /// Passes this profile's mid, displayName and displayNickName to User.ConverDisplayName,
        /// with isRankingName forwarded unchanged.
        /// </summary>
        public string GetDisplayName(bool isRankingName)
        {
            return User.ConverDisplayName(mid, displayName, displayNickName, isRankingName);
        }
    }

    public class LineAppServerInfoForAndroid
    {
        public string GAMESERVER_ADDRESS { get; set; }
        public string GUESTAUTHSERVER_ADDRESS { get; set; }
        public string LGTermsUrl { get; set; }
        public string CDNSERVER_ADDRESS { get; set; }
        public string BILLINGWSERVER_ADDRESS { get; set; }
        public string HTTPS_SERVER_ADDRESS { get; set; }
        public string SCCSERVER_ADDRESS { get; set; }
        public string LGPROXYSERVER_ADDRESS { get; set; }
        public string PUSH_SERVER_ADDRESS { get; set; }

        /// <summary>
        /// Each lowercase getter returns one stored property, e.g. termsUrl returns LGTermsUrl and
        /// cdnServer returns CDNSERVER_ADDRESS; pushServer has no counterpart in the iOS class.
        /// </summary>
        public string gameServerIP { get { return GAMESERVER_ADDRESS; } }
        public string guestAuthServer { get { return GUESTAUTHSERVER_ADDRESS; } }
        public string termsUrl { get { return LGTermsUrl; } }
        public string cdnServer { get { return CDNSERVER_ADDRESS; } }
        public string billingGWServer { get { return BILLINGWSERVER_ADDRESS; } }
        public string httpsServer { get { return HTTPS_SERVER_ADDRESS; } }
        public string sccServer { get { return SCCSERVER_ADDRESS; } }
        public string proxyServer { get { return LGPROXYSERVER_ADDRESS; } }
        public string pushServer { get { return PUSH_SERVER_ADDRESS; } }
    }

    /// <summary>
    /// Stores the values directly under the lowercase names and has no push server entry, unlike
    /// the Android class.
    /// </summary>
    public class LineAppServerInfoForIOS
    {
        public string gameServerIP { get; set; }
        public string guestAuthServer { get; set; }
        public string termsUrl { get; set; }
        public string cdnServer { get; set; }
        public string billingGWServer { get; set; }
        public string httpsServer { get; set; }
        public string sccServer { get; set; }
        public string proxyServer { get; set; }
    }
}
