/*
 * Base for steps that may end later: Run stores one end callback and calls OnRun, whose subclass
 * code must eventually call End or CallEnd.
 */
using System;

namespace Zenletia.Support
{
    public abstract class Task
    {
        Action<bool, Task> onEnd;

        public virtual void Run(Action<bool, Task> onEnd = null)
        {
            this.onEnd = onEnd;
            OnRun();
        }
        protected abstract void OnRun();

        public virtual void CancelRun(bool callEvent = false)
        {
            OnCancelRun();
            if (callEvent)
            {
                CallEnd(false);
            }
            this.onEnd = null;
        }
        protected abstract void OnCancelRun();

        protected void End(bool success)
        {
            CallEnd(success);
        }

        protected void CallEnd(bool success)
        {
            if (this.onEnd != null)
            {
                this.onEnd(success, this);
            }
            // Clearing the callback makes every later CallEnd a no-op until the next Run, so each
            // run reports at most once.
            this.onEnd = null;
        }
    }
}
