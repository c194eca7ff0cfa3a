// Stand-in for the mobile-notifications package: channels and scheduled notifications are kept (a log line each); nothing is shown.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None = 0,
        Low = 2,
        Default = 3,
        High = 4
    }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string SmallIcon { get; set; }
        public DateTime FireTime { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        static readonly Dictionary<string, AndroidNotificationChannel> channels = new Dictionary<string, AndroidNotificationChannel>();
        static readonly SortedDictionary<int, KeyValuePair<string, AndroidNotification>> scheduled = new SortedDictionary<int, KeyValuePair<string, AndroidNotification>>();
        static int lastId;

        /// <summary>
        /// The notifications kept (not cancelled), by id, with their channel.
        /// </summary>
        public static IReadOnlyDictionary<int, KeyValuePair<string, AndroidNotification>> Scheduled { get { return scheduled; } }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            channels[channel.Id] = channel;
        }

        /// <summary>
        /// Keeps the notification for its channel and answers its id (1, 2, ...).
        /// </summary>
        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id = ++lastId;
            scheduled[id] = new KeyValuePair<string, AndroidNotification>(channelId, notification);
            UnityEngine.Debug.Log("[Notifications] #" + id + " on " + channelId + " at " + notification.FireTime.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture) + ": " + notification.Text);
            return id;
        }

        public static void CancelNotification(int id)
        {
            if (scheduled.Remove(id)) UnityEngine.Debug.Log("[Notifications] #" + id + " cancelled");
        }
    }
}
