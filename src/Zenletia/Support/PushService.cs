using System;
using UnityEngine;
using Zenletia.Support.Push_;

namespace Zenletia.Support
{
    public class PushService : SingletonGameobject<PushService>
    {
        /// <summary>
        /// Used without a null check by both methods, so it must be set before either is called.
        /// </summary>
        IPush push;      // there can only be at most 1 push service in play, so
        // we keep the active one here
        bool didRegister;

        void Awake()
        {
            // The device's push is LINE's, as SNS signs in with LINE there; elsewhere none.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                push = new PushLine();
            else
                push = new PushNone();
            push.Initialize();
        }

        /// <summary>
        /// After one successful registration, later calls answer true without asking the service
        /// again.
        /// </summary>
        public void RegisterPush(Action<bool> onEnd)
        {
            if (didRegister)
            {
                if (null != onEnd)
                {
                    onEnd(didRegister);
                }
            }
            else
            {
                push.RegisterPush((bool success) =>
                {
                    // A failure leaves didRegister false, so the next call tries again.
                    didRegister = success;
                    if (null != onEnd)
                    {
                        onEnd(success);
                    }
                });
            }
        }

        public void UnregisterPush(Action onEnd)
        {
            // Cleared before the service answers, so the next register call goes to the service.
            didRegister = false;
            push.UnregisterPush(onEnd);
        }
    }
}
