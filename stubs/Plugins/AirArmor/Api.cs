// Stand-in for the anti-tamper SDK's engine API: it keeps the listener and user id, and every check reports a clean device.
using UnityEngine;

namespace ArmorSdk.Unity
{
    public enum EAirCallbackType
    {
        AIR_CALLBACK_NONE = 0,
        AIR_CALLBACK_FAILED_CALLING,
        AIR_CALLBACK_DETECTED_SUSPICIOUS_TOOL,
        AIR_CALLBACK_DETECTED_ROOTING,
        AIR_CALLBACK_REPACKAGED_SUSPICIOUS_APP
    }

    public interface IAirCallbackListener
    {
        void OnCallback(EAirCallbackType type, int id, string msg);
    }

    public class Api : MonoBehaviour
    {
        static IAirCallbackListener listener;

        public static string UserId { get; private set; }

        protected static void AirInitialize(IAirCallbackListener callback, int userAuthType)
        {
            listener = callback;
        }

        protected static void AirSetUserId(string userId)
        {
            UserId = userId;
        }

        /// <summary>
        /// Answers the check with id at once: nothing detected.
        /// </summary>
        protected static void AirCheck(int id, int option)
        {
            if (listener != null)
            {
                listener.OnCallback(EAirCallbackType.AIR_CALLBACK_NONE, id, string.Empty);
            }
        }
    }
}
