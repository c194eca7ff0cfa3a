/*
 * Registers the two Android notification channels "Heart" and "Explore" and schedules or cancels
 * notifications on them by type tag. SendNotification keeps the identifier returned for each tag
 * in an instance field, and CancelNotification cancels by that stored identifier. Each field is
 * overwritten on every send, so only the latest notification of a type can be cancelled. A value
 * of 0 means nothing has been sent since this object was created, and the cancel is then skipped.
 */
using System;
using UnityEngine;
using Unity.Notifications.Android;

namespace Zenletia.Support {
    public class Notification_Manager : SingletonGameobject<Notification_Manager>
    {
        private int Heart_Send_Identifier = 0;
        private int Heart_ReSend_Identifier = 0;
        private int Explore_Send_Identifier = 0;
        private int Explore_ReSend_Identifier = 0;

        /// <summary>
        /// These must equal LocalPushManager's keys, because the tags are compared by value.
        /// </summary>
        private const string PUSH_HEART_KEY = "PUSH_HEART";
        private const string PUSH_EXPLORE_KEY = "PUSH_EXPLORE";
    
        public void SettingChannel() {

            // The channel Ids must match the channel names passed to SendNotification below, or
            // sends target a channel that was never registered.
            AndroidNotificationChannel HeartChannel = new AndroidNotificationChannel()
            {
                Id = "Heart",
                Name = "Heart_Channel",
                Importance = Importance.High,
                Description = "If the heart is full, a notice comes",
            };
        
            AndroidNotificationChannel ExploreChannel = new AndroidNotificationChannel()
            {
                Id = "Explore",
                Name = "Explore_Channel",
                Importance = Importance.High,
                Description = "if the explore is completed, a notice comes",
            };
        
            AndroidNotificationCenter.RegisterNotificationChannel(HeartChannel);
            AndroidNotificationCenter.RegisterNotificationChannel(ExploreChannel);
        
        }

    public void SendNotification(string _Text, DateTime _DateTime,string _Type) {
            Debug.Log("SendNotification Start!");
        
            var notification = new AndroidNotification();
            notification.Title = "PuzzleZENLETIA";
            notification.Text = _Text;
            notification.SmallIcon = "icon_Myanmar";
            notification.FireTime = _DateTime;
        
            // A tag that matches neither constant schedules nothing.
            if (_Type == PUSH_HEART_KEY)
                Heart_Send_Identifier = AndroidNotificationCenter.SendNotification(notification, "Heart");
            else if(_Type == PUSH_EXPLORE_KEY)
                Explore_Send_Identifier = AndroidNotificationCenter.SendNotification(notification, "Explore");
        
        }

        public void CancelNotification(string _Type)
        {
            switch(_Type)
            {
                case PUSH_HEART_KEY:
                    // Skipped when no heart notification has been sent by this instance.
                    if (Heart_Send_Identifier != 0) {
                        AndroidNotificationCenter.CancelNotification(Heart_Send_Identifier);
                    }
                    break;
                case PUSH_EXPLORE_KEY:
                    if(Explore_Send_Identifier != 0) {
                        AndroidNotificationCenter.CancelNotification(Explore_Send_Identifier);
                    }
                    break;
            }
        }
    }
}
