/*
 * Loads the objects listed in preloadPrefabInfos from asset bundles, one at a time in a coroutine,
 * and keeps them in a dictionary keyed by "bundle/object" so that FindObject can hand them out
 * without loading again. Preload starts the work and calls onEnd once the last entry is stored.
 * Before then, or when usePool is false, FindObject returns null. Start subscribes to the
 * AssetBundleManager unload event. When a bundle is unloaded, each cached object from that bundle
 * is destroyed and removed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using Zenletia.Util.Time;
using Zenletia.Support;
using Object = UnityEngine.Object;

public class ResourcePool : MonoBehaviour
{
    [Serializable]
    public class PoolInfo
    {
        public GameObject prefab;
        [ReadOnly]
        public string assetBundleName;
        [ReadOnly]
        public string objectName;
    }

    /// <summary>
    /// The same bundle and object pair is loaded only once; a later duplicate is skipped by the key
    /// check in StartToPreload.
    /// </summary>
    public List<PoolInfo> preloadPrefabInfos;

    public bool usePool = true;

    /// <summary>
    /// Stays null until Preload runs with usePool set, which is why FindObject and the unload
    /// handler test for null.
    /// </summary>
    Dictionary<string, Object> createdObjects;
    System.Text.StringBuilder tempSb = new System.Text.StringBuilder();

    // Use this for initialization
    void Start ()
    {
        AssetBundleManager.instance.onLoadAssetBundleFile+= OnLoadAssetBundleFile;
        AssetBundleManager.instance.onUnloadAssetBundleFile+= OnUnloadAssetBundleFile;
    }

    public void Preload(Action onEnd)
    {
        if (usePool == false)
        {
            if (null != onEnd) onEnd();
            return;
        }

        // A new dictionary replaces any earlier one, so a second Preload loads every entry again.
        createdObjects = new Dictionary<string, Object>();
        StartCoroutine(StartToPreload(onEnd));
    }

    IEnumerator StartToPreload(Action onEnd)
    {
        TimeChecker tc = new TimeChecker("preload");

        TLog.Log("start to preload resources.");

        foreach (var info in preloadPrefabInfos)
        {
            var objKey = GetResourcePath(info.assetBundleName, info.objectName);

            if (createdObjects.ContainsKey(objKey))
            {
                continue;
            }

            TLog.LogFormat("  load resource: {0}/{1}", info.assetBundleName, info.objectName);

            // The load callback sets this flag and the loop polls it once per frame, so loads run
            // in list order. A duplicate key is therefore already stored before it is checked. If
            // the callback never fires, onEnd is never called.
            bool fileLoadDone = false;
            AssetBundleManager.instance.LoadFileAsync<Object>(info.assetBundleName, info.objectName,
                (o)=>
                {
                    createdObjects.Add(objKey, o);
                    fileLoadDone = true;
                });

            while (!fileLoadDone)
            {
                yield return null;
            }
        }

        Debug.Log("ResourcePool stop");

        TLog.LogFormat("resource pool preload time: {0:00}s",tc.Stop().ToString());

        if (null != onEnd) onEnd();
    }

    public Object FindObject(string assetBundleName, string objectName)
    {
        Object obj = null;
        if (createdObjects != null)
        {
            createdObjects.TryGetValue(GetResourcePath(assetBundleName, objectName), out obj);
        }

        return obj;
    }

    /// <summary>
    /// The shared builder is cleared on each call; for example, "ui" and "Button" give "ui/Button".
    /// </summary>
    string GetResourcePath(string assetBundleName, string objectName)
    {
        tempSb.Length = 0;
        return tempSb.AppendFormat ("{0}/{1}", assetBundleName, objectName).ToString();
    }

    void OnLoadAssetBundleFile(string bundleName)
    {
    }

    void OnUnloadAssetBundleFile(string bundleName)
    {
        if (createdObjects == null)
        {
            return;
        }

        foreach (var info in preloadPrefabInfos)
        {
            if (info.assetBundleName.Equals(bundleName) == false)
            {
                continue;
            }

            var objKey = GetResourcePath(info.assetBundleName, info.objectName);
            Object o = null; 
            if (createdObjects.TryGetValue(objKey, out o))
            {
                Destroy(o);

                createdObjects.Remove(objKey);

                TLog.Log("ResourcePool> remove object: ", objKey);
            }
        }
    }
}
