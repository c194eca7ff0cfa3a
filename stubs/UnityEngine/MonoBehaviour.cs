// Stand-in for the engine's MonoBehaviour: scripts whose messages the engine calls by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;

        internal void ResetLifecycle()
        {
            awoken = false;
            onEnabled = false;
            started = false;
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return StartCoroutineNamed(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Lifecycle.FindMessage(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            return StartCoroutineNamed(routine, methodName);
        }

        Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineLoop.AddCoroutine(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }

        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

        // ---- invoke ----

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }

    // Calls scripts' messages by reflection and keeps their Awake/OnEnable/OnDisable/OnDestroy in step with the objects.
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> plain = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new Dictionary<(Type, string, Type), MethodInfo>();

        // A parameterless method of that name, declared on the type or a base (any access), as the engine finds it.
        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (plain.TryGetValue((type, name), out m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(Flags))
                    if (candidate.Name == name && candidate.GetParameters().Length == 0 && !candidate.IsGenericMethodDefinition) { m = candidate; break; }
                if (m != null) break;
            }
            plain[(type, name)] = m;
            return m;
        }

        // A method for SendMessage: no parameter, or one that takes the value.
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            MethodInfo m;
            var key = (type, name, value == null ? null : value.GetType());
            if (!messages.TryGetValue(key, out m)) messages[key] = m = SearchMessage(type, name, value);
            return m;
        }

        static MethodInfo SearchMessage(Type type, string name, object value)
        {
            MethodInfo noArg = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(Flags))
                {
                    if (candidate.Name != name || candidate.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = candidate.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return candidate;
                    if (ps.Length == 0 && noArg == null) noArg = candidate;
                }
            }
            return noArg;
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
                return null;
            }
            IEnumerator routine = result as IEnumerator;
            // Here any message that returns an IEnumerator is started as a coroutine. Unity does
            // this only for some messages, such as Start, and Awake cannot be a coroutine there.
            if (routine != null && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return result;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m != null) Invoke(mb, m, null);
        }

        // Tells whether the script has the message.
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, arg);
            if (m != null) Invoke(mb, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
            return m != null;
        }

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) go.everActive = true;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) RefreshOne(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            GameObject go = mb.gameObject;
            bool active = go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                if (!Wake(mb)) return;
                active = go.activeInHierarchy;
            }
            bool should = active && mb.enabledRaw && mb.awoken;
            if (should == mb.onEnabled) return;
            mb.onEnabled = should;
            if (should)
            {
                Call(mb, "OnEnable");
            }
            else
            {
                Call(mb, "OnDisable");
                if (!go.activeInHierarchy) mb.StopAllCoroutines();
            }
        }

        // Awake, once; tells whether the script is still there to go on with.
        internal static bool Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return true;
            if (EngineLoop.holdAwake) return false;
            mb.awoken = true;
            EngineLoop.Register(mb);
            Call(mb, "Awake");
            return !mb.destroyed;
        }

        internal static void Destroying(MonoBehaviour mb)
        {
            if (mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
            if (mb.awoken) Call(mb, "OnDestroy");
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            EngineLoop.Unregister(mb);
        }
    }
}
