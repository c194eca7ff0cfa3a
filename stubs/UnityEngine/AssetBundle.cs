// Stand-in for the engine's asset bundle: a bundle file on disk whose assets (the missing art) load as blank placeholders named after them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly HashSet<string> loadedPaths = new HashSet<string>();

        readonly string path;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        AssetBundle(string path)
        {
            this.path = path;
            name = Path.GetFileName(path);
        }

        // Null when the file is missing or the same file is already loaded, as the engine answers; a relative
        // path ("Assets/...") lies in the project folder, the one that holds the data folder, as in the editor.
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path, Path.GetDirectoryName(Application.dataPath));
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (!loadedPaths.Add(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return new AssetBundle(full);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.assetBundle = LoadFromFile(path);
            request.Complete();
            return request;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        // One object per asset name and kind, made on first load as a blank placeholder of the asked type;
        // a prefab asked for as one of its components answers that component.
        public Object LoadAsset(string name, Type type)
        {
            // A text asset with real data ships with the game under Resources/BUNDLE/NAME.
            string shipped = Path.GetFileNameWithoutExtension(path) + "/" + Path.GetFileNameWithoutExtension(name);
            if (type == typeof(Object) && Resources.HasText(shipped)) type = typeof(TextAsset);
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string key = prefab ? name : name + "|" + type.FullName;
            Object asset;
            if (!assets.TryGetValue(key, out asset) || asset == null)
            {
                string assetName = Path.GetFileNameWithoutExtension(name);
                if (type == typeof(TextAsset)) asset = Resources.Load(shipped, type);
                else asset = prefab ? Placeholder.MakeAsset(assetName) : Placeholder.BlankAsset(type, assetName);
                if (asset == null) return null;
                assets[key] = asset;
            }
            if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.asset = LoadAsset(name, type);
            request.Complete();
            return request;
        }

        // The assets loaded from it so far (the bundle's own listing is not read).
        public Object[] LoadAllAssets()
        {
            return new List<Object>(assets.Values).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in assets.Values) DestroyImmediate(asset, true);
            assets.Clear();
            loadedPaths.Remove(path);
            DestroyImmediate(this, true);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
