// Stand-in for the LINE-like "ZaldaTra" SDK's job register: the response callbacks of requests still waiting for the native side, by transaction id.
using System;
using System.Collections.Generic;

namespace ZaldaTra
{
    public class ZaldaTraJobRegister
    {
        public static readonly ZaldaTraJobRegister Instance = new ZaldaTraJobRegister();

        readonly Dictionary<string, Action<string>> jobs = new Dictionary<string, Action<string>>();

        public void addJob(string transactionId, Action<string> onResponse)
        {
            jobs[transactionId] = onResponse;
        }

        /// <summary>
        /// Removes and answers the job's callback; null when it was deleted or never registered.
        /// </summary>
        public Action<string> takeJob(string transactionId)
        {
            Action<string> job;
            if (jobs.TryGetValue(transactionId, out job))
            {
                jobs.Remove(transactionId);
            }
            return job;
        }

        /// <summary>
        /// Forgets every waiting request: their answers will call nothing back.
        /// </summary>
        public void deleteAllJob()
        {
            jobs.Clear();
        }
    }
}
