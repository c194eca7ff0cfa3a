/*
 * Sets up OneSignal push when Init is called. It starts the SDK with an app id and registers a
 * static handler for opened notifications, whose body is empty. It shows notifications while the
 * app is in focus and keeps this object across scene loads.
 */
using UnityEngine;
using OneSignalPush.MiniJSON;

namespace Zenletia.Support
{
    public class OnesignalManager : SingletonGameobject<OnesignalManager>
    {
        static OneSignal.NotificationOpened backup;

        public OnesignalManager()
        {
        }

        public void Init()
        {
            Debug.Log("OnsignalManager Init");

            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();


            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            DontDestroyOnLoad(this);
        }

        // Gets called when the player opens the notification.
        private static void HandleNotificationOpened(OSNotificationOpenedResult _Result)
        {
        }
    }
}
