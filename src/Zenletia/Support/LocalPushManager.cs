/*
 * Schedules and cancels the Android local notifications for hearts and exploration through
 * Notification_Manager. When the app pauses with a user loaded, a heart notification is scheduled,
 * as long as hearts are below the cap, the heart push is switched on and today's quota is not used
 * up. When the app resumes, the pending heart notification is cancelled. Push times are moved out
 * of the 23:00–09:00 window by GetNextPushTime. The on/off setting and the per-day counters live
 * in PlayerPrefs, and the PUSH_* key strings serve both as pref keys and as the type tags that
 * Notification_Manager matches.
 */
namespace Zenletia.Support
{
    using System;
    using UnityEngine;

    public class LocalPushManager : MonoBehaviour
    {
        /// <summary>
        /// These strings are PlayerPrefs keys for the on/off check and also type tags compared
        /// against Notification_Manager's own constants, so the values must stay identical in both
        /// classes.
        /// </summary>
        internal const string PUSH_HEART_KEY = "PUSH_HEART";
        private const string PUSH_SPADE_KEY = "PUSH_SPADE";
        internal const string PUSH_EXPLORE_KEY = "PUSH_EXPLORE";

        /// <summary>
        /// Reschedules only when the converted sendAt lies after the local DateTime.Now; a time in
        /// the past is left alone.
        /// </summary>
        public static void ResetNotification(int pushId, LocalPushInfo pushInfo)
        {
            DateTime time = ZenleTiaUtils.JavaTimeStampToDateTime(pushInfo.sendAt);
            if (time > DateTime.Now)
            {
                CancelNotification(pushId);
                AddNotification(pushId, pushInfo);
            }
        }
        /// <summary>
        /// On Android, forwards heart and explore tags to Notification_Manager, which cancels the
        /// last notification it scheduled for that tag. Other tags, and any other platform, do
        /// nothing.
        /// </summary>
        private static void CancelNotification(int pushId, string _Type = null)
        {
            if (Application.platform == RuntimePlatform.Android && _Type != null)
            {
                switch(_Type)
                {
                    case PUSH_HEART_KEY:
                        SingletonGameobject<Notification_Manager>.instance.CancelNotification(_Type);
                        break;
                    case PUSH_EXPLORE_KEY:
                        SingletonGameobject<Notification_Manager>.instance.CancelNotification(_Type);
                        break;
                }
            }

        }

        /// <summary>
        /// On Android, converts sendAt to a DateTime and schedules the body under the given tag.
        /// Unknown tags schedule nothing.
        /// </summary>
        private static void AddNotification(int pushId, LocalPushInfo pushInfo, string _Type = null)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                DateTime pushTime = new DateTime();
                if (_Type != null)
                {
                    switch (_Type)
                    {
                        case PUSH_HEART_KEY:
                            pushTime = ZenleTiaUtils.JavaTimeStampToDateTime(pushInfo.sendAt);
                            SingletonGameobject<Notification_Manager>.instance.SendNotification(pushInfo.body, pushTime, _Type);

                            break;
                        case PUSH_EXPLORE_KEY:
                            pushTime = ZenleTiaUtils.JavaTimeStampToDateTime(pushInfo.sendAt);

                            SingletonGameobject<Notification_Manager>.instance.SendNotification(pushInfo.body, pushTime, _Type);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// A false isPause means the app is resuming, so only the pending heart notification is
        /// cancelled. On pause, scheduling needs a loaded user because the heart counts are read
        /// from it.
        /// </summary>
        public static void UpdateLocalNotification(bool isPause)
        {
            if (!isPause)
            {
                CancelHeartNotification(PUSH_HEART_KEY);

                return;
            }

            if (SingletonGameobject<LocalInfo>.instance.User == null)
            {
                return;
            }

            UpdateHeartNotification();
        }

        private static void UpdateHeartNotification()
        {
            // The heart cap is 7 with heartExtended and 5 otherwise. For example, totalHeart 5
            // stops here without the extension but continues with it.
            int maxHeart = SingletonGameobject<LocalInfo>.instance.User.heartExtended ? 7 : 5;
            if (SingletonGameobject<LocalInfo>.instance.User.totalHeart >= maxHeart)
            {
                return;
            }

            if (!IsOnNotification(PUSH_HEART_KEY))
            {
                return;
            }
            // IsSendablePushToday uses up one unit of the day's quota whenever it returns true, so
            // it comes after the enable check; a disabled push then uses none.
            if (!IsSendablePushToday(TODAY_SENDED_HEART_PUSH_COUNT))
            {
                return;
            }

            // Notification_Manager keeps only the latest identifier per tag, so the old
            // notification is cancelled before the new one replaces that identifier.
            CancelHeartNotification(PUSH_HEART_KEY);

            // sendAt is now plus NEXT_PUSH_HOUR, adjusted for quiet hours. At 20:30 the raw time
            // is 01:30, which moves to 09:00 that morning; at 14:00 it stays 19:00.
            LocalPushInfo heartPushInfo = new LocalPushInfo
            {
                body = ScriptLocalization.Get("Text.LocalPushMessageHeart"),
                sendAt = ZenleTiaUtils.DateTimeToJavaTimestamp(GetNextPushTime(DateTime.Now.AddHours(NEXT_PUSH_HOUR)))
            };
            Debug.Log("sendAt : " + heartPushInfo.sendAt);
            AddNotification(PUSH_ID_HEART, heartPushInfo, PUSH_HEART_KEY);
        }



        private static void UpdateSpadeNotification()
        {

        }



        /// <summary>
        /// Unlike hearts, there is no resource check; the time comes from the latest explore time
        /// in SharedData and is pushed out of quiet hours.
        /// </summary>
        public static void UpdateExploreNotification()
        {
            if (!IsOnNotification(PUSH_EXPLORE_KEY))
            {
                return;
            }

            if (!IsSendablePushToday(TODAY_SENDED_EXPLORE_PUSH_COUNT))
            {
                return;
            }

            CancelExploreNotification();

            LocalPushInfo explorePushInfo = new LocalPushInfo
            {
                body = ScriptLocalization.Get("Text.LocalPushMessageExplore"),
                sendAt = ZenleTiaUtils.DateTimeToJavaTimestamp(GetNextPushTime(ZenleTiaUtils.JavaTimeStampToDateTime(SharedData.instance.exploreInfo.GetLatestExploreTime())))
            };

            AddNotification(PUSH_ID_EXPLORE, explorePushInfo, PUSH_EXPLORE_KEY);
        }

        /// <summary>
        /// An unset or empty pref counts as on; otherwise only "true" in any letter case does, so
        /// "False" or "0" turns the push off.
        /// </summary>
        internal static bool IsOnNotification(string key)
        {
            string isOn = PlayerPrefs.GetString(key);

            return string.IsNullOrEmpty(isOn) || isOn.ToLower() == "true";
        }

        /// <summary>
        /// The counter is stored as "yyyy.MM.dd_count" and defaults to today with 0. With today's
        /// date and count 3, it writes today with 4 and returns true. A stored earlier date resets
        /// the count, so today with 1 is written. At PUSH_MAX_COUNT (10) it returns false and
        /// writes nothing.
        /// </summary>
        private static bool IsSendablePushToday(string pushName)
        {
            string today = DateTime.Now.ToString("yyyy.MM.dd");
            string pushData = PlayerPrefs.GetString(pushName, today + "_0");
            string[] pushDatas = pushData.Split(new string[] { "_" }, StringSplitOptions.None);
            // Needs a "_" and a number after it; a malformed stored value throws here.
            int count = Convert.ToInt32(pushDatas[1]);
            if (!pushDatas[0].Equals(today))
            {
                count = 0;
            }
            if (pushDatas[0].Equals(today) && count == PUSH_MAX_COUNT)
            {
                return false;
            }

            count++;
            PlayerPrefs.SetString(pushName, today + "_" + count.ToString());

            return true;
        }

        /// <summary>
        /// Hours 23 and 0–8 map to 09:00, and hour 23 first moves forward a day. So 23:40 becomes
        /// 09:00 the next day, 03:15 becomes 09:00 the same day, and 14:00 is returned as is.
        /// </summary>
        private static DateTime GetNextPushTime(DateTime maybeNextPushTime)
        {
            DateTime result;
            if (maybeNextPushTime.Hour >= 23 || maybeNextPushTime.Hour < 9)
            {
                if (maybeNextPushTime.Hour >= 23)
                {
                    maybeNextPushTime = maybeNextPushTime.AddDays(1);
                }
                result = new DateTime(maybeNextPushTime.Year, maybeNextPushTime.Month, maybeNextPushTime.Day, 9, 0, 0);
            }
            else
            {
                result = maybeNextPushTime;
            }

            return result;
        }


        /// <summary>
        /// Passes the tag on only when one is given; CancelNotification acts on Android only when
        /// it receives a tag.
        /// </summary>
        private static void CancelHeartNotification(string _Type = null)
        {
            if (_Type != null)
            {
                CancelNotification(PUSH_ID_HEART, _Type);
            }
            else
            {
                CancelNotification(PUSH_ID_HEART);
            }
        }

        private static void CancelSpadeNotification()
        {
            CancelNotification(PUSH_ID_SPADE);
        }

        private static void CancelExploreNotification()
        {
            CancelNotification(PUSH_ID_EXPLORE, PUSH_EXPLORE_KEY);
        }


        /// <summary>
        /// Numeric ids passed through the cancel and add helpers; the actual cancellation goes by
        /// type tag.
        /// </summary>
        private static int PUSH_ID_HEART = 100;
        private static int PUSH_ID_SPADE = 101;
        private static int PUSH_ID_EXPLORE = 102;

        /// <summary>
        /// PlayerPrefs keys holding each push type's per-day counter read by IsSendablePushToday.
        /// </summary>
        private static string TODAY_SENDED_HEART_PUSH_COUNT = "todaySendedHeartPushCount";
        private static string TODAY_SENDED_SPADE_PUSH_COUNT = "todaySendedSpadePushCount";
        private static string TODAY_SENDED_EXPLORE_PUSH_COUNT = "todaySendedExplorePushCount";

        /// <summary>
        /// The per-day limit on scheduling passes for each counter.
        /// </summary>
        private static int PUSH_MAX_COUNT = 10;

        /// <summary>
        /// Hours added to the current time before the heart push time is adjusted.
        /// </summary>
        private static int NEXT_PUSH_HOUR = 5;

        /// <summary>
        /// Only body and sendAt are read here; sendAt is converted with
        /// ZenleTiaUtils.JavaTimeStampToDateTime.
        /// </summary>
        public class LocalPushInfo
        {
            public string alert;
            public string title;
            public string body;
            public long sendAt;
        }
    }
}
