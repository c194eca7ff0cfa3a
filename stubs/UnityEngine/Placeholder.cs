// Stand-in for missing art and layout: a blank GameObject that makes, on first lookup, the children and components asked of it.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholder
    {
        const int MaxDepth = 4;

        // A blank object in the scene standing for what a designer made (a scene's content).
        public static GameObject Make(string name)
        {
            GameObject go = new GameObject(name);
            go.isPlaceholder = true;
            return go;
        }

        // The Player's part: what a designer put into a prefab (by its name) that the code relies on, such as
        // the number of parts in an array; it fills the blank prefab when it loads.
        public static readonly System.Collections.Generic.Dictionary<string, Action<GameObject>> PrefabContents =
            new System.Collections.Generic.Dictionary<string, Action<GameObject>>();

        // The Player's part: component types a designer's object does not hold of itself (the code adds them, as a
        // factory adds a layer's kind), so a lookup on a blank object answers none instead of making one.
        public static readonly System.Collections.Generic.HashSet<Type> NotMadeOnLookup = new System.Collections.Generic.HashSet<Type>();

        // The same for the prefabs PrefabContents does not name (a rule over their names).
        public static Action<GameObject> OtherPrefabContents;

        // A blank prefab: not in the scene (no messages, not found) until instantiated.
        public static GameObject MakeAsset(string name)
        {
            GameObject go = new GameObject(name);
            go.isPlaceholder = true;
            go.isAsset = true;
            Action<GameObject> contents;
            if (PrefabContents.TryGetValue(name, out contents)) contents(go);
            else if (OtherPrefabContents != null) OtherPrefabContents(go);
            return go;
        }

        public static bool IsPlaceholder(GameObject go) { return go != null && go.isPlaceholder; }

        // A child on a path the code names: at its parent's depth, which counts only the chain of references that
        // the fields' blanks make (a child for a field is one deeper); it was there, active, whenever its parent was.
        internal static Transform MakeChild(Transform parent, string name)
        {
            GameObject child = new GameObject(name);
            child.isPlaceholder = true;
            child.placeholderDepth = parent.gameObject.placeholderDepth;
            child.everActive = parent.gameObject.everActive;
            child.layer = parent.gameObject.layer;
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        // What the engine would have deserialized: blank objects for the references, empty collections.
        internal static void FillFields(Component c, GameObject go)
        {
            Fill(c, c.GetType(), go, go.placeholderDepth);
        }

        static void Fill(object target, Type type, GameObject go, int depth)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.GetValue(target) != null) continue;
                    object value = Blank(f, go, depth);
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static object Blank(FieldInfo f, GameObject go, int depth)
        {
            Type ft = f.FieldType;
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(ft);
            if (ft == typeof(string)) return "";
            if (depth >= MaxDepth || f.IsDefined(typeof(HideInInspector), true)) return null;
            if (ft == typeof(GameObject)) return FieldChild(go, f.Name, depth).gameObject;
            if (ft == typeof(Transform)) return FieldChild(go, f.Name, depth);
            if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) return FieldChild(go, f.Name, depth).gameObject.GetComponent(ft);
            if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)
                && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object inner = Activator.CreateInstance(ft, true);
                Fill(inner, ft, go, depth + 1);
                return inner;
            }
            return null;
        }

        static Transform FieldChild(GameObject go, string name, int depth)
        {
            Transform child = MakeChild(go.transform, name);
            child.gameObject.placeholderDepth = depth + 1;
            return child;
        }

        // A blank asset of a type that isn't a GameObject or component (a texture, a clip): its plain constructor.
        internal static Object BlankAsset(Type type, string name)
        {
            if (type.IsAbstract)
            {
                foreach (Type t in typeof(Object).Assembly.GetTypes())
                    if (type.IsAssignableFrom(t) && !t.IsAbstract) { type = t; break; }
                if (type.IsAbstract) return null;
            }
            Object o = null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                o = (Object)Activator.CreateInstance(type, true);
            else
            {
                foreach (ConstructorInfo ctor in type.GetConstructors())
                {
                    ParameterInfo[] ps = ctor.GetParameters();
                    if (ps.Length == 0 || Array.Exists(ps, p => p.ParameterType != typeof(int))) continue;
                    object[] args = new object[ps.Length];
                    for (int i = 0; i < args.Length; i++) args[i] = 2;
                    o = (Object)ctor.Invoke(args);
                    break;
                }
            }
            if (o != null) o.name = name;
            return o;
        }
    }
}
