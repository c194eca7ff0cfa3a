// Stand-in for the Growthy analytics SDK: keeps its started state, login user and the events queued (a log line each) and flushed; nothing is sent.
using System.Collections.Generic;

namespace Growthy
{
    public class Growthy
    {
        public enum UserLoginType
        {
            PLAY_LINE = 1,
            QUICK = 2
        }

        static bool started;

        public static string LoginUserId { get; private set; }
        public static int LoginType { get; private set; }

        /// <summary>
        /// Events tracked and not yet flushed, as (category, data).
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> PendingEvents = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Events that a flush has handed on, oldest first.
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> FlushedEvents = new List<KeyValuePair<string, string>>();

        public static void initialize(string appId, string phase)
        {
        }

        public static bool isStarted()
        {
            return started;
        }

        public static void start()
        {
            started = true;
        }

        public static void stop()
        {
            started = false;
        }

        public static void setLoginUser(string userId, int loginType)
        {
            LoginUserId = userId;
            LoginType = loginType;
        }

        public static void trackSequentialEvent(string seqValue, string seqName)
        {
            PendingEvents.Add(new KeyValuePair<string, string>(seqName, seqValue));
            UnityEngine.Debug.Log("[Growthy] event " + seqName + " " + seqValue);
        }

        public static void trackCustomEvent(string json, string category)
        {
            PendingEvents.Add(new KeyValuePair<string, string>(category, json));
            UnityEngine.Debug.Log("[Growthy] event " + category + " " + json);
        }

        public static void flushAllEvents()
        {
            FlushedEvents.AddRange(PendingEvents);
            PendingEvents.Clear();
        }

        public static void flushCustomEvents()
        {
            flushAllEvents();
        }
    }
}
