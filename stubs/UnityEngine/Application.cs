// Stand-in for the engine's Application: the game's platform (Android), data folders the Player sets, quit and URLs.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        static string root = Path.Combine(Path.GetTempPath(), "player-data");

        // Where the engine's data folders lie (the Player sets it before the game starts).
        public static void SetDataFolder(string folder)
        {
            root = folder;
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(temporaryCachePath);
            PlayerPrefs.Reload();
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void OnLog(string condition, string stackTrace, LogType type) { if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type); }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        // Laid out as the editor's: the data folder is the project's Assets (the persistent one lies under it).
        public static string persistentDataPath { get { return Path.Combine(dataPath, "persistent"); } }
        public static string temporaryCachePath { get { return Path.Combine(root, "cache"); } }
        public static string dataPath { get { return Path.Combine(root, "Assets"); } }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Set once the game asks to quit; the Player stops its frames then.
        public static bool quitRequested { get; private set; }

        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            quitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        internal static void Reset() { quitRequested = false; }
    }
}
