using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia
{
    /// <summary>
    /// Game-time timers: NewTimer calls its action once after the given seconds (scaled time)
    /// and returns a handle (1 and up) with which the timer can be lengthened or cancelled.
    /// Timers tick on a runner object that lives across scenes.
    /// </summary>
    public class TimerEvent : Singleton<TimerEvent>
    {
        private class Timer
        {
            public float remain;
            public Action action;
        }

        private class Runner : MonoBehaviour
        {
            public TimerEvent owner;

            private void Update()
            {
                owner.Tick(Time.deltaTime);
            }
        }

        private Dictionary<int, Timer> timers = new Dictionary<int, Timer>();
        private int lastHandle;
        private Runner runner;

        public void Initialize()
        {
            // The runner is made once per TimerEvent. A destroyed runner compares equal to null in
            // Unity, so a new one is made.
            if (runner != null)
                return;
            GameObject go = new GameObject("TimerEvent");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
            runner.owner = this;
        }

        public int NewTimer(float seconds, Action action)
        {
            Initialize();
            // Handles start at 1 and only grow, so 0 is never a live handle and a removed handle
            // is never handed out again.
            int handle = ++lastHandle;
            // Zero or negative seconds are due on the next Tick. A handle already in the
            // dictionary would throw, but the counter only grows.
            timers.Add(handle, new Timer { remain = seconds, action = action });
            return handle;
        }

        public void AddTime(int handle, float seconds)
        {
            Timer timer;
            if (timers.TryGetValue(handle, out timer))
                timer.remain += seconds;
        }

        public void RemoveTimer(int handle)
        {
            timers.Remove(handle);
        }

        private void Tick(float deltaTime)
        {
            if (timers.Count == 0)
                return;

            // Due handles are collected first because the dictionary cannot lose entries while it
            // is being enumerated.
            List<int> due = null;
            foreach (KeyValuePair<int, Timer> pair in timers)
            {
                pair.Value.remain -= deltaTime;
                if (pair.Value.remain <= 0f)
                {
                    if (due == null)
                        due = new List<int>();
                    due.Add(pair.Key);
                }
            }
            if (due == null)
                return;

            foreach (int handle in due)
            {
                Timer timer;
                // An action run earlier in this loop may have removed this timer through
                // RemoveTimer.
                if (!timers.TryGetValue(handle, out timer))
                    continue;
                // The timer is removed before its action runs, so the action can start new timers
                // and AddTime on its own handle finds nothing.
                timers.Remove(handle);
                if (timer.action != null)
                    timer.action();
            }
        }
    }
}
