// Stand-in for the AppsFlyer attribution SDK: keeps its settings and the events the game tracks (a log line each); nothing is sent.
using System.Collections.Generic;

public class AppsFlyer
{
    public static string AppID { get; private set; }
    public static string DevKey { get; private set; }
    public static bool IsDebug { get; private set; }

    /// <summary>
    /// Every tracked event, oldest first.
    /// </summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppID(string appID)
    {
        AppID = appID;
    }

    public static void init(string devKey, string callbackObjectName)
    {
        DevKey = devKey;
    }

    public static void setIsDebug(bool isDebug)
    {
        IsDebug = isDebug;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues)));
        UnityEngine.Debug.Log("[AppsFlyer] event " + eventName + " " + string.Join(", ", eventValues));
    }
}
