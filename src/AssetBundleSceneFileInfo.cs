/*
 * Holds per-scene bundle settings in a serialized list. On the first query, CheckInit indexes that
 * list by scene name into a dictionary, and each lookup reads from that index. Unknown scenes give
 * false or null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーンの依存ファイル情報
/// </summary>
public class AssetBundleSceneFileInfo : MonoBehaviour
{
    public List<DependencyFiles> sceneInfos;

    /// <summary>
    /// Built only once, so entries added to sceneInfos after the first lookup are never found.
    /// </summary>
    Dictionary<string, DependencyFiles> sceneFinder;

    void CheckInit()
    {
        if (sceneFinder == null)
        {
            sceneFinder = new Dictionary<string, DependencyFiles>();
            sceneInfos.ForEach(i =>
            {
                // Dictionary.Add throws if two entries share a sceneName.
                sceneFinder.Add(i.sceneName, i);
            });
        }
    }

    //ロード完了後にアンロードしない
    public bool DonotUnloadBundles(string sceneName){
        CheckInit();

        DependencyFiles info = null;
        if (sceneFinder.TryGetValue(sceneName, out info))
        {
            return info.doNotUnloadBundles;
        }
        return false;
    }

    //前のシーンでプリロードする
    public bool NeedToLoadOnPrev(string sceneName)
    {
        CheckInit();
        DependencyFiles info = null;
        if (sceneFinder.TryGetValue(sceneName, out info))
        {
            return info.prevLoad;
        }
        return false;
    }

    public List<string> FindSceneBundleFileList(string sceneName){
        CheckInit();

        DependencyFiles info = null;
        if (sceneFinder.TryGetValue(sceneName, out info)) {
            // Returns the entry's own list, so changes made by the caller alter the stored
            // settings.
            return info.bundleNames;
        }
        // Unknown scenes yield null rather than an empty list, so callers must check for null.
        return null;
    }

    [System.Serializable]
    public class DependencyFiles
    {
        // シーン名
        public string sceneName;

        //ロード完了後にアンロードしない
        public bool doNotUnloadBundles;

        // 前のシーンでプリロードする
        public bool prevLoad;

        // 依存アセットバンドルのリスト
        public List<string> bundleNames;
    }
}
