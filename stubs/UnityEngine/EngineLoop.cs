// Stand-in for the engine's player loop: the host calls Frame once per simulated frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
            public bool cancelled;
        }

        class TimedDestroy
        {
            public Object target;
            public float at;
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<TimedDestroy> timedDestroys = new List<TimedDestroy>();
        static readonly List<GameObject> createdWhileHeld = new List<GameObject>();
        internal static bool holdAwake;
        static readonly List<Task> background = new List<Task>();
        const int BackgroundWaitMilliseconds = 10000;

        // Called by frame-bound parts of the engine (animators, input) at the start of each frame.
        internal static event Action<float> BeforeFrame;

        // Runs one frame of deltaTime seconds (unscaled).
        public static void Frame(float deltaTime)
        {
            AwaitBackground();
            Time.Advance(deltaTime);
            if (BeforeFrame != null) BeforeFrame(Time.deltaTime);
            SceneManagement.SceneManager.ProcessPending();

            // No FixedUpdate or physics step here; Unity runs those before Update.
            RunStarts();
            CallAll("Update");
            RunInvokes();
            StepCoroutines(CoroutinePhase.Update);
            CallAll("LateUpdate");
            ProcessDestroys();
            // Called once per frame here; Unity calls OnGUI at least twice a frame, for the layout
            // and repaint events.
            CallAll("OnGUI");
            StepCoroutines(CoroutinePhase.EndOfFrame);
            ProcessDestroys();
        }

        // Work outside the frame (a web request) that the next frame waits for, so that simulated time
        // does not run ahead of it and a run repeats whatever the machine's speed.
        public static void Track(Task work)
        {
            lock (background) background.Add(work);
        }

        static void AwaitBackground()
        {
            Task[] pending;
            lock (background)
            {
                pending = background.ToArray();
                background.Clear();
            }
            if (pending.Length == 0) return;
            try
            {
                // After ten seconds the frame goes on without the work; Unity never waits for
                // requests.
                Task.WaitAll(pending, BackgroundWaitMilliseconds);
            }
            catch (AggregateException)
            {
                // A failed request reports itself through its own object.
            }
        }

        // Sends OnApplicationQuit to every script and saves PlayerPrefs, as the engine does on exit.
        public static void Quit()
        {
            // Unlike a Unity exit, no OnDisable or OnDestroy follows, and objects stay live until
            // Reset.
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // Sends a message (OnApplicationPause, OnApplicationFocus, OnLevelWasLoaded, ...) to every awake script.
        public static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.onEnabled) continue;
                if (arg == null) Lifecycle.Call(mb, message);
                else Lifecycle.Call(mb, message, arg);
            }
        }

        // Destroys every object and forgets all state: a fresh engine (for tests in one process).
        public static void Reset()
        {
            // A request still in flight answers the engine that is going, not the next one.
            AwaitBackground();
            // OnDestroy may make objects (a singleton looked up once more): those go too.
            for (int pass = 0; pass < 3 && GameObject.AllLive().Count > 0; pass++)
                foreach (GameObject go in GameObject.AllLive())
                    if (go.transform.parent == null) go.DestroyNow();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Application.Reset();
            Input.Reset();
        }

        // Objects built between HoldAwake and ReleaseAwake wake together afterwards (a scene's load).
        internal static void HoldAwake()
        {
            holdAwake = true;
            createdWhileHeld.Clear();
        }

        internal static void ReleaseAwake()
        {
            holdAwake = false;
            GameObject[] made = createdWhileHeld.ToArray();
            createdWhileHeld.Clear();
            foreach (GameObject go in made)
                if (!go.destroyed && go.transform.parent == null) Lifecycle.Refresh(go);
        }

        internal static void NoteCreated(GameObject go)
        {
            if (holdAwake) createdWhileHeld.Add(go);
        }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static void Unregister(MonoBehaviour mb) { behaviours.Remove(mb); }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !mb.onEnabled || mb.destroyed) continue;
                mb.started = true;
                Lifecycle.Call(mb, "Start");
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started || !mb.onEnabled || mb.destroyed) continue;
                MethodInfo m = Lifecycle.Find(mb.GetType(), message);
                if (m != null) Lifecycle.Invoke(mb, m, null);
            }
        }

        // ---- coroutines ----

        internal static void AddCoroutine(Coroutine c) { coroutines.Add(c); }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && match(c)) c.Stop();
        }

        static void StepCoroutines(CoroutinePhase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.IsReady(phase)) c.Step();
            coroutines.RemoveAll(c => c.finished);
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || Time.time < e.at) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0f) e.at += e.repeat;
                else e.cancelled = true;
                if (!e.owner.gameObject.activeInHierarchy) continue;
                MethodInfo m = Lifecycle.Find(e.owner.GetType(), e.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Lifecycle.Invoke(e.owner, m, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj) { destroyQueue.Add(obj); }

        internal static void DestroyLater(Object obj, float t)
        {
            timedDestroys.Add(new TimedDestroy { target = obj, at = Time.time + t });
        }

        static void ProcessDestroys()
        {
            foreach (TimedDestroy d in timedDestroys.ToArray())
            {
                if (Time.time < d.at) continue;
                timedDestroys.Remove(d);
                Object.Destroy(d.target);
            }
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                    if (!o.destroyed) o.DestroyNow();
            }
        }
    }
}
