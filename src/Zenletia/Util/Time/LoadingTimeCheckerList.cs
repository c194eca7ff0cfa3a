using System;
using System.Collections.Generic;
using System.Text;

namespace Zenletia.Util.Time
{
    /// <summary>
    /// Times several named loads; ToString lists each finished one.
    /// </summary>
    public class LoadingTimeCheckerList
    {
        private Dictionary<string, TimeChecker> running = new Dictionary<string, TimeChecker>();
        private List<TimeChecker> finished = new List<TimeChecker>();

        public void Start(string name, float warningTime, float errorTime)
        {
            // Starting a name that is already running replaces the old checker, which is dropped
            // without ever being listed.
            running[name] = new TimeChecker(name, warningTime, errorTime);
        }

        public void Stop(string name)
        {
            TimeChecker checker;
            // Stopping a name that isn't running, or was stopped already, does nothing.
            if (!running.TryGetValue(name, out checker))
                return;
            running.Remove(name);
            checker.Stop(true);
            finished.Add(checker);
        }

        public string ToString(string title)
        {
            StringBuilder sb = new StringBuilder(title);
            // Finished loads are listed in the order they were stopped, not the order they were
            // started.
            foreach (TimeChecker checker in finished)
                sb.Append(Environment.NewLine).Append(checker.ToString());
            return sb.ToString();
        }
    }
}
