// Stand-in for BestHTTP's main-thread pump: a hidden object whose Update runs the callbacks that requests and websockets queued.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> callbacks = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator instance;

        /// <summary>
        /// Called on the main thread (by Send/Open), so the pump object is made there on first use.
        /// </summary>
        internal static void CheckInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        /// <summary>
        /// Any thread may queue; the callback runs in a later frame on the main thread.
        /// </summary>
        internal static void Enqueue(Action callback)
        {
            callbacks.Enqueue(callback);
        }

        void Update()
        {
            ValvadorExtension.OnUpdate();

            // Only what was queued before this frame's drain started runs now.
            int count = callbacks.Count;
            Action callback;
            while (count-- > 0 && callbacks.TryDequeue(out callback))
            {
                try
                {
                    callback();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        // The engine is reset: what was queued for it is dropped.
        void OnDestroy()
        {
            Action dropped;
            while (callbacks.TryDequeue(out dropped))
            {
            }
        }

        void OnApplicationPause(bool pause)
        {
            ValvadorExtension.OnApplicationPause(pause);
        }
    }
}
