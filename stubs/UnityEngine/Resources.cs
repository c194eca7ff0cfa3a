// Stand-in for the engine's Resources: blank placeholders named after the path; text assets from data files shipped under src/Resources/.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string folder;

        // The folder of the data files (src/Resources); found upwards from the program unless the Player sets it.
        public static string Folder
        {
            get
            {
                if (folder == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    {
                        string candidate = Path.Combine(d.FullName, "src", "Resources");
                        if (Directory.Exists(Path.Combine(d.FullName, "src"))) { folder = candidate; break; }
                    }
                    if (folder == null) folder = Path.Combine(AppContext.BaseDirectory, "Resources");
                }
                return folder;
            }
            set { folder = value; }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// A path with nothing behind it still gives a blank asset or an empty text asset here,
        /// where Unity returns null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return o;
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset)) o = LoadText(path, name);
            else if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) o = PrefabAt(path, name);
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance)) o = PrefabAt(path, name).GetComponent(systemTypeInstance);
            else o = Placeholder.BlankAsset(systemTypeInstance, name);
            loaded[key] = o;
            return o;
        }

        static GameObject PrefabAt(string path, string name)
        {
            Object o;
            string key = "prefab:" + path;
            if (loaded.TryGetValue(key, out o) && o) return (GameObject)o;
            GameObject go = Placeholder.MakeAsset(name);
            loaded[key] = go;
            return go;
        }

        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", "" };

        static TextAsset LoadText(string path, string name)
        {
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(Folder, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            return new TextAsset("") { name = name };
        }

        // Whether a data file ships at the path (a text asset that isn't blank).
        public static bool HasText(string path)
        {
            foreach (string ext in TextExtensions)
                if (File.Exists(Path.Combine(Folder, path + ext))) return true;
            return false;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This completes at once and unloads nothing.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public byte[] bytes { get { return data; } }

        public override string ToString() { return text; }
    }
}
