using UnityEngine;
using LitJson;
using BestHTTP;

#if UNITY_ANDROID
using Unity.Notifications.Android;
#endif

namespace BestHTTP
{
    public static class ValvadorExtension
    {
        public static long InternetReachabilitySeq { get; private set; }
        public static NetworkReachability InternetReachability { get; private set; }

        public static bool BufferedHeaderWriter = true;
        public static bool TcpNoDelay = false;
        public static bool FixedSslStream = true;
        public static bool StreamingCallback = true;

        static ValvadorExtension()
        {
            InternetReachabilitySeq = 0;
            InternetReachability = NetworkReachability.NotReachable;
            HTTPManager.MaxConnectionPerServer = 8;
        }

        public static void OnUpdate()
        {
            UpdateInternetReachability(Application.internetReachability);
        }

        public static void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                InternetReachabilitySeq += 1;
                InternetReachability = NetworkReachability.NotReachable;
            }
            else
            {
                UpdateInternetReachability();
            }
        }

        public static void OnTimedOut()
        {
            UpdateInternetReachability();
        }

        public static void UpdateInternetReachability()
        {
            InternetReachabilitySeq += 1;
            InternetReachability = Application.internetReachability;
        }

        private static void UpdateInternetReachability(NetworkReachability reachability)
        {
            if (reachability != InternetReachability)
            {
                InternetReachability = reachability;
                InternetReachabilitySeq += 1;
            }
        }

        public static class Caching
        {
            public static bool DisableLibraryFile = true;
            public static bool SafeMethodOnly = true;
            public static bool SkipExistenceCheck = true;
            public static bool CheckCacheHeader = true;

            static Caching()
            {
                HTTPManager.RootCacheFolderProvider = () => { return Application.temporaryCachePath; };
            }
        }

        public static class KeepAlive
        {
            public static bool DisableIfWifi;
            public static bool CheckInternetReachabilitySeq = true;
        }

        public static class WebSocket
        {
            public static bool FixReceive = true;
            public static bool FixClose = true;
        }
    }
}
