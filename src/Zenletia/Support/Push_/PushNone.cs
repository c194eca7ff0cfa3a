/*
 * The IPush used on other platforms. It calls each callback at once, and registration always
 * reports success, so PushService marks itself registered right away.
 */
using System;

namespace Zenletia.Support.Push_
{
    public class PushNone : IPush
    {
        public void Initialize()
        {
            TLog.Log("initialize Psuh: None");
        }

        public void RegisterPush(Action<bool> onEnd)
        {
            if (null != onEnd) {
                onEnd.Invoke(true);
            }
        }

        public void UnregisterPush(Action onEnd)
        {
            if (null != onEnd) {
                onEnd.Invoke();
            }
        }
    }
}
