// Stand-in for the engine's GameObject: components, active state, tags, lookup and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool dontDestroyOnLoad;
        internal bool isPlaceholder;
        internal int placeholderDepth;
        // Whether the object has been active in the hierarchy (a designer's components woke then).
        internal bool everActive;
        internal bool isAsset;
        Transform transformRef;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool wake)
        {
            this.name = name;
            tag = "Untagged";
            transformRef = new Transform();
            transformRef.Attach(this);
            live.Add(this);
            EngineLoop.NoteCreated(this);
        }

        internal static List<GameObject> AllLive() { return new List<GameObject>(live); }

        public Transform transform { get { return transformRef; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted; Unity rejects a tag that is not defined.
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Any int is kept; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return activeSelfRaw; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfRaw) return false;
                Transform p = transformRef.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            Lifecycle.Refresh(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (!req.m_Type0.IsAbstract && GetComponentNoCreate(req.m_Type0) == null) AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            if (isPlaceholder) Placeholder.FillFields(c, this);
            Lifecycle.Refresh(this);
            return c;
        }

        internal Component GetComponentNoCreate(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = GetComponentNoCreate(type);
            // On a placeholder object a missing component is made on lookup; Unity's GetComponent
            // only returns null.
            if (c == null && isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !Placeholder.NotMadeOnLookup.Contains(type))
            {
                c = AddComponent(type);
                // A designer's component woke when its object first became active, though the object is inactive now.
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && everActive) Lifecycle.Wake(mb);
            }
            return c;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)GetComponentNoCreate(typeof(T));
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed) result.Add((T)(object)c);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = FindInChildren(this, type, includeInactive);
            if (found == null && isPlaceholder) found = GetComponent(type);
            return found;
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return null;
            Component c = go.GetComponentNoCreate(type);
            if (c != null) return c;
            foreach (Transform child in go.transform.children)
            {
                c = FindInChildren(child.gameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) result.Add((T)(object)c);
            return result.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(this, type, includeInactive, result);
            return result.ToArray();
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c) && !c.destroyed) result.Add(c);
            foreach (Transform child in go.transform.children)
                CollectInChildren(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T), false); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && t.gameObject != this) continue;
                Component c = t.gameObject.GetComponentNoCreate(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- lookup ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in live)
            {
                if (go.destroyed || go.name != first || !go.activeInHierarchy) continue;
                if (rooted && go.transform.parent != null) continue;
                if (rest == null) return go;
                Transform t = go.transform.FindNoCreate(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Any string matches, so an unknown tag gives an empty array; Unity throws UnityException
        /// when the tag is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in live)
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) result.Add(go);
            return result.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method on every script of this object that defines it; messages reach active objects only.
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && Lifecycle.Call(mb, methodName, value)) received = true;
            }
            return received;
        }

        // ---- destroy ----

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            activeSelfRaw = false;
            if (wasActive) Lifecycle.Refresh(this);
            foreach (Transform child in transformRef.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
                c.DestroyComponent();
            Transform parent = transformRef.parent;
            if (parent != null) parent.children.Remove(transformRef);
            live.Remove(this);
            destroyed = true;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
