/*
 * The IPush that PushService picks on Android and iPhone. It logs on Initialize, and its
 * RegisterPush never calls onEnd, so PushService's didRegister stays false.
 */
using Zenletia.Support;
using System;

namespace Zenletia.Support.Push_
{
    public class PushLine : IPush
    {
        public void Initialize()
        {
            TLog.Log("initialize Push: Line");
        }

        public void RegisterPush(Action<bool> onEnd)
        {
        }

        public void UnregisterPush(Action onEnd)
        {
            if (null != onEnd)
            {
                onEnd.Invoke();
            }
        }
    }
}
