/*
 * Loads a Unity AssetBundle from a file path and serves typed assets out of it. Load or LoadAsync
 * must succeed before assets can be requested: they set assetBundle, rename it when a name is
 * given, and create the prefabs cache. LoadAsset looks the name up in that cache first and loads
 * from the bundle on a miss, while LoadAssetAsync always goes to the bundle through a coroutine.
 * Both pass the result through ConvertObject, so a prefab can be returned as one of its
 * components. Unload releases the bundle and, by default, destroys the cached assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Util;
using Zenletia.Util.Time;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenletia.Support.Bundle
{
    /// <summary>
    /// 에셋번들로 만들어진 에셋을 로드하는 클래스
    /// </summary>
    class AssetFile
    {
        /// <summary>
        /// 에셋번들에 들어있는 에셋
        /// </summary>
        Dictionary<string, Object> prefabs;

        /// <summary>
        /// 로드된 에셋 번들 오브젝트
        /// </summary>
        public AssetBundle assetBundle { get; private set; }
        /// <summary>
        /// 에셋번들 이름
        /// </summary>
        public string name
        {
            get
            {
                // Gives an empty string before any load and after Unload.
                return assetBundle != null ? assetBundle.name : string.Empty;
            }
        }

        public AssetFile()
        {
        }

        /// <summary>
        /// 에셋번들 로딩, 에셋번들 로딩에 실패했다면 false 리턴
        /// </summary>
        public bool Load(string bundlePath, string bundleName)
        {
            assetBundle = AssetBundle.LoadFromFile(bundlePath);
            if (assetBundle == null)
            {
                return false;
            }

            // A null or empty bundleName keeps the name the bundle already has.
            if (!String.IsNullOrEmpty(bundleName))
            {
                assetBundle.name = bundleName;
            }

            // The cache is created only after a successful load, so each loaded bundle starts with
            // an empty cache.
            prefabs = new Dictionary<string, Object>();
            return true;
        }

        /// <summary>
        /// 에셋번들 비동기 로딩, 로딩이 끝나면 onEnd 콜백 호출
        /// </summary>
        public void LoadAsync(MonoBehaviour monoBehaviour, string bundlePath, string bundleName,Action onEnd)
        {
            // The coroutine runs on the passed MonoBehaviour, so it stops if that object is
            // destroyed or deactivated before loading ends.
            monoBehaviour.StartCoroutine(StartToLoadAsync(bundlePath, bundleName,onEnd));
        }

        private IEnumerator StartToLoadAsync(string bundlePath, string bundleName, Action onEnd)
        {
            AssetBundleCreateRequest bundleReq = AssetBundle.LoadFromFileAsync(bundlePath);
            yield return bundleReq;

            assetBundle = bundleReq.assetBundle;
            if (assetBundle != null)
            {
                if (!String.IsNullOrEmpty(bundleName))
                {
                    assetBundle.name = bundleName;
                }

                prefabs = new Dictionary<string, Object>();
            }
            else
            {
                TLog.LogWarning("fail to load asset bundle: ", bundlePath);
            }

            // onEnd runs on failure as well as success; the callback has to check assetBundle to
            // tell the two apart.
            if (onEnd != null)
            {
                onEnd();
            }
        }

        /// <summary>
        /// 로드된 오브젝트를 T 타입으로 변환함.
        /// 변환할수 없다면 널 리턴
        /// </summary>
        T ConvertObject<T>(Object obj) where T : Object
        {
            if (obj == null)
            {
                return null;
            }

            // A direct cast covers assets whose stored type already is T, such as a Texture2D
            // requested as Texture2D.
            T asset = obj as T;
            if (asset != null)
            {
                return asset;
            }

            // Otherwise a GameObject prefab can stand in for one of its components: asking for
            // component type T returns that component from the prefab root, or null if the root
            // lacks it.
            GameObject prefab = obj as GameObject;
            if (prefab != null)
            {
                Component component = prefab.GetComponent(typeof(T));
                if (component != null)
                {
                    return component as T;
                }
            }

            return null;
        }

        /// <summary>
        /// 에셋번들 안에 있는 에셋을 로드함.
        /// 에셋을 load할수 없다면 널 리턴
        /// </summary>
        /// <param name="objectName"></param>
        public T LoadAsset<T>(string objectName) where T : UnityEngine.Object
        {
            if (assetBundle == null)
            {
                TLog.LogWarning("asset bundle must be load.");
                return null;
            }

            Object findObject = null;
            // The cache key is only the asset name, so an object cached by one call is reused for
            // a later call with a different T, and only ConvertObject decides whether it fits.
            if (prefabs.ContainsKey(objectName))
            {
                findObject = prefabs[objectName];
            }
            else
            {
                TimeChecker timeChecker = new TimeChecker(objectName + " resource load time", 0.1f, 1f);

                // The typed load runs first. If it finds nothing, the untyped load fetches the
                // object by name whatever its type and leaves the check to ConvertObject. A miss
                // in both returns null without caching, so later requests for that name query the
                // bundle again.
                findObject = assetBundle.LoadAsset(objectName, typeof(T));
                if (findObject == null)
                {
                    findObject = assetBundle.LoadAsset(objectName);
                    if (findObject == null)
                    {
                        return null; 
                    }
                }

                // The object is cached even if the conversion below fails, so later calls reuse
                // it.
                prefabs.Add(objectName, findObject);

                timeChecker.Stop(true);
            }

            Object sourceObj = findObject;
            T convertObject = ConvertObject<T>(sourceObj);
            if (convertObject == null)
            {
                TLog.LogWarningFormat(
                    "asset bundle type converting fail. bundle: {0}, file: {1}",
                    assetBundle.name, objectName);
            }

            return convertObject; 
        }

        /// <summary>
        /// 에셋번들 안에 있는 에셋을 비동기적으로 로드함.
        /// onEnd 콜백으로 로드된 에셋을 반환. 에셋을 load할수 없다면 널을 반환
        /// </summary>
        public void LoadAssetAsync<T>(MonoBehaviour monoBehaviour, string objectName, Action<T> onEnd, Type type = null) where T : UnityEngine.Object
        {
            if (assetBundle == null)
            {
                TLog.LogWarning("asset bundle must be load.");
                onEnd(null);
                return;
            }

            // The asynchronous path neither reads nor fills the prefabs cache, and requests only
            // the given type (else T) with no untyped fallback.
            monoBehaviour.StartCoroutine(
                StartToLoadAssetAsync<T>(objectName, type,
                (Object obj) =>
                {
                    T convertObject = ConvertObject<T>(obj);
                    if (convertObject == null)
                    {
                        TLog.LogWarningFormat(
                            "asset bundle type converting fail. bundle: {0}, file: {1}",
                            assetBundle.name, objectName);
                    }
                    onEnd(convertObject);
                }));
        }

        private IEnumerator StartToLoadAssetAsync<T>(string objectName, Type type, Action<Object> onEnd)
        {
            // An explicit type replaces T for the bundle request; ConvertObject can then turn, for
            // example, a loaded GameObject into component T.
            AssetBundleRequest findObject = assetBundle.LoadAssetAsync(objectName, type ?? typeof(T));
            yield return findObject;

            onEnd(findObject.asset);
        }

        /// <summary>
        /// 에셋번들에 들어있는 에셋을 모두 삭제
        /// </summary>
        void DestroyPrefabs()
        {
            if (prefabs != null)
            {
                foreach (KeyValuePair<string, Object> pair in prefabs)
                {
                    // The second argument lets DestroyImmediate destroy asset objects, which Unity
                    // otherwise refuses to do.
                    Object.DestroyImmediate(pair.Value, true);
                }
                prefabs.Clear();
            }
        }

        /// <summary>
        /// 에셋번들 언로드
        /// unloadAllLoadedObjects를 true로 하면 DestroyPrefabs 를 호출하여
        /// 모든 에셋을 직접 언로드 한다.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects = true)
        {
            if (assetBundle == null)
            {
                return;
            }

            // With false, the cached objects stay alive and stay in prefabs, and the bundle's
            // Unload(false) also leaves loaded objects in memory.
            if (unloadAllLoadedObjects)
            {
                DestroyPrefabs();
            }

            assetBundle.Unload(unloadAllLoadedObjects);
            // Clearing the reference makes name return empty, and makes LoadAsset and
            // LoadAssetAsync warn that the bundle must be loaded.
            assetBundle = null;
        }
    }
}
