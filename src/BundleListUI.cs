/*
 * Lists the extension-less files in a local bundle folder as clickable rows, loads or unloads each
 * bundle or all of them, and shows the loaded count, summed file size, a measured memory delta and
 * the elapsed time. One AssetFileState keys a BundleFileInfo per file name, and one EntityUIList
 * pools the row widgets under the grid. Three toggles, read again on every action, choose whether
 * assets are kept, whether the AssetBundle is unloaded right after loading, and whether every
 * asset is instantiated. A coroutine can load and unload each bundle in turn and log a
 * tab-separated timing table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zenletia.Util.Time;
using Zenletia.Util;
using Zenletia.Support.Bundle;
using UnityEngine.Profiling;

public class BundleListUI : MonoBehaviour
{
    #region class members

    /// <summary>
    /// Pool of row widgets cloned from a hidden template. Create reuses the most recently deleted
    /// row before instantiating a new one, and Delete hides a row and keeps it for reuse instead of
    /// destroying it. Init must run before the first Create, because Create clones uiRef and
    /// parents the clone to parentTm.
    /// </summary>
    private class EntityUIList
    {
        BundleEntityUI uiRef;
        Transform parentTm;
        /// <summary>
        /// Rows currently shown; RefreshEntityUIs walks this list to sync each row's loaded mark.
        /// </summary>
        List<BundleEntityUI> uis = new List<BundleEntityUI>();
        /// <summary>
        /// Hidden rows waiting for reuse, taken from the end of the list.
        /// </summary>
        List<BundleEntityUI> emptyUis = new List<BundleEntityUI>();
        
        public EntityUIList()
        {
        }
        
        public List<BundleEntityUI> UIs { get { return uis; } }

        public void Init(BundleEntityUI uiRef, Transform parentTm)
        {
            this.uiRef = uiRef;
            this.parentTm = parentTm;
            // The template stays hidden so that only its clones appear in the grid.
            uiRef.gameObject.SetActive(false);
        }

        public BundleEntityUI Create()
        {
            BundleEntityUI ui = null;
            
            if (emptyUis.Count > 0)
            {
                ui = emptyUis[emptyUis.Count - 1];
                emptyUis.RemoveAt(emptyUis.Count - 1);
            }
            else
            {
                ui = Instantiate(uiRef);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the grid instead of preserving its world placement.
                ui.transform.SetParent(parentTm, false);
            }
            uis.Add(ui);
            ui.gameObject.SetActive(true);

            return ui;
        }

        public void Delete(BundleEntityUI ui)
        {
            ui.gameObject.SetActive(false);
            uis.Remove(ui);
            emptyUis.Add(ui);
        }
    }
    
    // memory checker
    private class MemoryChecker
    {
        /// <summary>
        /// Start records Profiler.GetTotalAllocatedMemory and Stop returns the change in that
        /// process-wide figure, so it counts every allocation made in between, not only the
        /// bundle's.
        /// </summary>
        uint startTime = 0;

        public MemoryChecker() {}
        
        public void Start()
        {
            startTime = Profiler.GetTotalAllocatedMemory();
        }
        
        public int Stop()
        {
            return (int)(Profiler.GetTotalAllocatedMemory() - startTime);
        }
    }
    
    // bundle data
    private class BundleFileInfo
    {
        /// <summary>
        /// Together these three make up the loaded state: DidLoad is true while any one of them is
        /// set, so a bundle that was unloaded still reads as loaded while its kept assets or its
        /// instances remain.
        /// </summary>
        AssetBundle bundle = null;
        Object[] loadedObjects = null;
        List<Object> createObjects = new List<Object>();
        string fullPath = null;

        public BundleFileInfo(string fileFullPath)
        {
            FileInfo fileInfo = new FileInfo(fileFullPath);
            fullPath = fileFullPath;
            BundleName = fileInfo.Name;
            FileSize = fileInfo.Length;
            // Strips Application.dataPath and its separator, then prefixes "Assets/": with
            // dataPath "/p/Assets", the file "/p/Assets/AssetBundles/ui" becomes
            // "Assets/AssetBundles/ui". The file must lie under dataPath.
            UnityFilePath = "Assets/" + fileFullPath.Remove(0, Application.dataPath.Length + 1);
        }
       
        /// <summary>
        /// The bare file name; AssetFileState uses it as the dictionary key and the row shows it.
        /// </summary>
        public string BundleName { get; private set; }

        public long FileSize { get; private set; }
        /// <summary>
        /// Set only by a successful Load and not reset by Unload; the totals sum it only for
        /// bundles whose DidLoad is true.
        /// </summary>
        public long MemorySize { get; private set; }
        public string UnityFilePath { get; private set; }
        public bool DidLoad { get { return bundle != null || loadedObjects != null || createObjects.Count != 0; } }

        /// <summary>
        /// Returns true without reloading when a bundle is already held, false only when
        /// LoadFromFile fails, and true otherwise. Kept assets go to loadedObjects. Instances are
        /// collected in createObjects, and a GameObject instance is deactivated.
        /// </summary>
        public bool Load(bool needToLoadAllObjects, bool needToUnloadBundle, bool createInstances)
        {
            // 이미 로딩된 에셋
            if (bundle != null)
            {
                Debug.LogWarning("already loaded bundle: " + BundleName);
                return true;
            }

            MemoryChecker checker = new MemoryChecker();
            checker.Start();

            // 에셋 번들 로딩
            bundle = AssetBundle.LoadFromFile(fullPath);

            // 로딩 실패
            if (bundle == null)
            {
                // On failure MemorySize keeps its previous value, and OnEntityClicked leaves the
                // row unmarked.
                return false;
            }

            if (needToLoadAllObjects)
            {
                // load assets into asset bundle
                loadedObjects = bundle.LoadAllAssets();
            }
            
            // create instances
            if (createInstances)
            {
                // Reuses the kept assets when they were loaded above; otherwise it loads them only
                // for instancing, and that local array is dropped after the loop.
                Object[] assets = loadedObjects;
                if (!needToLoadAllObjects)
                {
                    assets = bundle.LoadAllAssets();
                }
                for (int i = 0; i < assets.Length; ++i)
                {
                    Object instance = GameObject.Instantiate(assets[i]);
                    if (instance != null)
                    {
                        createObjects.Add(instance);

                        GameObject instanceObj = instance as GameObject;
                        if (instanceObj != null)
                        {
                            // Copies are deactivated at once, so they hold memory without updating
                            // or rendering.
                            instanceObj.SetActive(false);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("fail to create object: " + assets[i].name);
                    }
                }
                assets = null;
            }

            if (needToUnloadBundle)
            {
                // Unload(true) also destroys the assets loaded from the bundle. It is chosen only
                // when the assets were loaded just for instancing and were not kept. Unload(false)
                // leaves the kept assets in loadedObjects usable.
                bool unloadedLoadedObjects = false;
                if (!needToLoadAllObjects && createInstances)
                {
                    unloadedLoadedObjects = true;
                }
                bundle.Unload(unloadedLoadedObjects);
            }
            
            // The delta covers the file load, the asset load, the instancing and the optional
            // unload together.
            MemorySize = checker.Stop();
            
            return true;
        }

        /// <summary>
        /// Callers pass the load-all toggle, so loadedObjects is cleared only while that toggle is
        /// on. If it was switched off after a load with it on, the array stays and the bundle still
        /// reads as loaded. Instances are destroyed in every case.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (bundle != null)
            {
                bundle.Unload(unloadAllLoadedObjects);
                bundle = null;
            }

            if (unloadAllLoadedObjects && loadedObjects != null)
            {
                loadedObjects = null;
            }

            foreach (Object instance in createObjects)
            {
                Destroy(instance);
            }
            createObjects.Clear();
        }
    }

    /// <summary>
    /// Map from bundle file name to its BundleFileInfo. Lookups by an unknown name log a warning
    /// and do nothing, and each total is computed on every read by scanning all entries whose
    /// DidLoad is true.
    /// </summary>
    private class AssetFileState
    {
        Dictionary<string, BundleFileInfo> fileStates = new Dictionary<string, BundleFileInfo>();

        public AssetFileState()
        {
        }

        public int LoadedCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<string, BundleFileInfo> pair in fileStates)
                {
                    if (pair.Value.DidLoad == true)
                    {
                        ++count;
                    }
                }
                return count;
            }
        }
        
        public long LoadedFileSize
        {
            get
            {
                long size = 0;
                foreach (KeyValuePair<string, BundleFileInfo> pair in fileStates)
                {
                    if (pair.Value.DidLoad == true)
                    {
                        size += pair.Value.FileSize;
                    }
                }
                return size;
            }
        }
        
        public long LoadedMemorySize
        {
            get
            {
                long size = 0;
                foreach (KeyValuePair<string, BundleFileInfo> pair in fileStates)
                {
                    if (pair.Value.DidLoad == true)
                    {
                        size += pair.Value.MemorySize;
                    }
                }
                return size;
            }
        }

        public Dictionary<string, BundleFileInfo> FileStates { get { return fileStates; } }
        
        public void AddFile(string fileFullPath)
        {
            BundleFileInfo fileInfo = new BundleFileInfo(fileFullPath);
            // Dictionary.Add throws when the name is already present, so each file name can be
            // added only once.
            fileStates.Add(fileInfo.BundleName, fileInfo);
        }

        /// <summary>
        /// Returns false for an unknown name as well as for a failed load.
        /// </summary>
        public bool Load(string bundleName, bool loadAllObjects, bool needToUnloadBundle, bool createInstances)
        {
            BundleFileInfo fileInfo = null;
            if (fileStates.TryGetValue(bundleName, out fileInfo) == false)
            {
                Debug.LogWarning("invalid bundle name: " + bundleName);
                return false;
            }
                
            return fileInfo.Load(loadAllObjects, needToUnloadBundle, createInstances);
        }
        
        public void Unload(string bundleName, bool loadAllObjects)
        {
            BundleFileInfo fileInfo = null;
            if (fileStates.TryGetValue(bundleName, out fileInfo) == false)
            {
                Debug.LogWarning("invalid bundle name: " + bundleName);
                return;
            }
            
            fileInfo.Unload(loadAllObjects);
        }
        
        /// <summary>
        /// Bundles that already read as loaded are skipped. Each Load result is ignored, so a file
        /// that fails just stays unloaded.
        /// </summary>
        public void LoadAll(bool loadAllObjects, bool needToUnloadBundle, bool createInstances)
        {
            foreach (KeyValuePair<string, BundleFileInfo> pair in fileStates)
            {
                if (pair.Value.DidLoad == false)
                {
                    pair.Value.Load(loadAllObjects, needToUnloadBundle, createInstances);
                }
            }
        }

        /// <summary>
        /// Every entry is unloaded, including entries never loaded; for those the call only clears
        /// an empty instance list.
        /// </summary>
        public void UnloadAll(bool unloadAllLoadedObjects)
        {
            foreach (KeyValuePair<string, BundleFileInfo> pair in fileStates)
            {
                pair.Value.Unload(unloadAllLoadedObjects);
            }
        }
        
        /// <summary>
        /// An unknown name reads as not loaded.
        /// </summary>
        public bool IsLoaded(string bundleName)
        {
            BundleFileInfo fileInfo = null;
            if (fileStates.TryGetValue(bundleName, out fileInfo) == true)
            {
                return fileInfo.DidLoad;
            }
            return false;
        }
    }
    #endregion
    
    #region inspector members

    /// <summary>
    /// Text labels rewritten by RefreshInfoUI after every scan, click or bulk action.
    /// </summary>
    public UILabel bundleCountUI;
    public UILabel loadFileSizeUI;
    public UILabel memoryUsageUI;
    public UILabel processTimeUI;
    
    /// <summary>
    /// Template row: EntityUIList.Init hides it and then clones it once per bundle.
    /// </summary>
    public BundleEntityUI bundleEntityReferenceUI;

    public UIScrollView scrollUI;
    public UIGrid gridUI;
    
    public UIToggledObjects loadAllAssetsOptionUI;
    public UIToggledObjects unloadBundleOptionUI;
    public UIToggledObjects createInstancesOptionUI;

    #endregion
    
    #region private members

    const string BUNDLE_DIR = "AssetBundles/";

    /// <summary>
    /// Folder scanned for bundles; when it is null or empty, RefreshAssetBundles stops before any
    /// row is built.
    /// </summary>
    string bundlePath = null;
    EntityUIList entityUIList = new EntityUIList();
    AssetFileState fileState = new AssetFileState();

    #endregion
    
    /// <summary>
    /// An option counts as on when the first object toggled by its UIToggledObjects is active in
    /// the hierarchy, so each load or unload uses the toggles' state at that moment.
    /// </summary>
    bool needToLoadAllObjects
    {
        get { return loadAllAssetsOptionUI.activate[0].activeInHierarchy; }
    }
    
    bool needToUnloadBundle
    {
        get { return unloadBundleOptionUI.activate[0].activeInHierarchy; }
    }
    
    bool needToCreateInstances
    {
        get { return createInstancesOptionUI.activate[0].activeInHierarchy; }
    }
    
	// Use this for initialization
	void Start ()
    {
        // The path has to be set before the scan; with an empty path the scan only logs a warning.
        RefreshBundlePath();
        RefreshAssetBundles();
    }

    void RefreshBundlePath()
    {
        bundlePath = BundleFileLoader.LocalDev_AssetBundle_Path;
    }

    void RefreshAssetBundles()
    {
        if (string.IsNullOrEmpty(bundlePath))
        {
            Debug.LogWarning("only run on Android or iOS...");
            return;
        }

        TimeChecker timer = new TimeChecker("init time");
        
        string bundleDir = bundlePath;
        // Only the top level of the folder is listed, not its subfolders.
        var fileNames = Directory.GetFiles(bundleDir);
        foreach (string fileFullPath in fileNames)
        {
            // only search file without extension
            if (string.IsNullOrEmpty(Path.GetExtension(fileFullPath)) == false)
            {
                continue;
            }
            
            fileState.AddFile(fileFullPath);
        }
        
        // Init must run before the first Create. Rows are then created in the dictionary's
        // enumeration order.
        entityUIList.Init(bundleEntityReferenceUI, gridUI.transform);
        
        foreach (KeyValuePair<string, BundleFileInfo> pair in fileState.FileStates)
        {
            BundleEntityUI entityUi = entityUIList.Create();
            // Each row receives the bundle name, its readable file size and the click callback.
            entityUi.Init(pair.Key, UtilFunc.GetReadableSize(pair.Value.FileSize), OnEntityClicked);
        }
        
        // Called after all rows exist, so the scroll view is reset together with its new content.
        scrollUI.ResetPosition();
        
        Debug.Log("BundleListUI stop!");
        // Nothing is loaded yet, so the labels show zero totals together with the scan time.
        RefreshInfoUI(timer.Stop());
    }
    
    /// <summary>
    /// Process time is shown in seconds to at most three decimals, e.g. 1.23456 is shown as
    /// "1.235s".
    /// </summary>
    void RefreshInfoUI(double processTime)
    {
		bundleCountUI.text = string.Format("Loaded count: {0}", fileState.LoadedCount);
		loadFileSizeUI.text = string.Format("Loaded file size: {0}", UtilFunc.GetReadableSize(fileState.LoadedFileSize));
        memoryUsageUI.text = string.Format("Loaded memory size: {0}", UtilFunc.GetReadableSize(fileState.LoadedMemorySize));
        processTimeUI.text = string.Format("Process time: {0:0.###}s", processTime);
    }
    
    /// <summary>
    /// Re-reads each row's loaded state from fileState, because the bulk actions change bundles
    /// without touching rows.
    /// </summary>
    void RefreshEntityUIs()
    {
        foreach (BundleEntityUI ui in entityUIList.UIs)
        {
            ui.SetLoaded(fileState.IsLoaded(ui.BundleName));
        }
    }
    
    void UnloadUnusedAssets()
    {
        // A full collection runs first, so managed references dropped by the unload are gone
        // before Resources.UnloadUnusedAssets looks for unreferenced assets.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// Starts clean through OnUnloadAll. Each bundle is then loaded with the current toggles, with
    /// only the Load call timed, and kept for a frame. It is unloaded, and one frame plus 0.1 s
    /// pass before the next bundle. Rows and labels are not refreshed during the run. The log gets
    /// one line per bundle (name, file size, memory size, load time) and a total line.
    /// </summary>
    IEnumerator StartCheckLoadingTime()
    {
        OnUnloadAll();
        
        yield return null;
        
        StringBuilder sb = new StringBuilder("asset load info>");
        sb.AppendLine();
        sb.AppendLine("name\tfile size\tmemory size\tload time");
        
        double totalLoadTime = 0;
        long totalFileSize = 0;
        long totalMemorySize = 0;
        
		foreach (KeyValuePair<string, BundleFileInfo> pair in fileState.FileStates)
		{
            TimeChecker tc = new TimeChecker("test");
            fileState.Load(pair.Key, needToLoadAllObjects, needToUnloadBundle, needToCreateInstances);
            Debug.Log("BundleListUI stop2");
            double loadTime = tc.Stop(false);
            totalLoadTime += loadTime;
            totalFileSize += pair.Value.FileSize;
            totalMemorySize += pair.Value.MemorySize;
            
            sb.AppendFormat("{0}\t{1}\t{2}\t{3}", pair.Key, UtilFunc.GetReadableSize(pair.Value.FileSize), UtilFunc.GetReadableSize(pair.Value.MemorySize), loadTime);
            sb.AppendLine();

            // One frame passes with the bundle loaded before it is unloaded.
            yield return null;

            fileState.Unload(pair.Key, needToLoadAllObjects);
            
            yield return null;
            yield return new WaitForSeconds(0.1f);
		}
        
        sb.AppendLine();
        sb.AppendFormat("total\t{0}\t{1}\t{2}", UtilFunc.GetReadableSize(totalFileSize), UtilFunc.GetReadableSize(totalMemorySize), totalLoadTime);
        sb.AppendLine();
        
        Debug.Log(sb.ToString());
    }
    
    #region UI event handler

    /// <summary>
    /// A loaded bundle is unloaded and followed by GC and UnloadUnusedAssets, so the time shown
    /// includes that cleanup. An unloaded bundle is loaded with the current toggles, and its row is
    /// marked only on success. The labels refresh either way.
    /// </summary>
    void OnEntityClicked(BundleEntityUI ui)
    {
        TimeChecker timer = new TimeChecker("load(unload) all time");
        
        if (fileState.IsLoaded(ui.BundleName))
        {
            fileState.Unload(ui.BundleName, needToLoadAllObjects);
            ui.SetLoaded(false);
            UnloadUnusedAssets();
        }
        else
        {
            if (fileState.Load(ui.BundleName, needToLoadAllObjects, needToUnloadBundle, needToCreateInstances))
            {
                ui.SetLoaded(true);
            }
        }

        Debug.Log("BundleListUI stop3");
        RefreshInfoUI(timer.Stop());
    }
    
    /// <summary>
    /// Loads every bundle not yet loaded, then resyncs all rows, because LoadAll does not touch
    /// them.
    /// </summary>
    public void OnLoadAll()
    {
        TimeChecker timer = new TimeChecker("load all time");
        
        fileState.LoadAll(needToLoadAllObjects, needToUnloadBundle, needToCreateInstances);
        RefreshEntityUIs();
        
        Debug.Log("BundleListUI stop");
        RefreshInfoUI(timer.Stop());
    }
    
    /// <summary>
    /// Also run at the start of the timing coroutine, so each measurement starts with nothing
    /// loaded.
    /// </summary>
    public void OnUnloadAll()
    {
        TimeChecker timer = new TimeChecker("unload all time");
        
        fileState.UnloadAll(needToLoadAllObjects);
        UnloadUnusedAssets();
        RefreshEntityUIs();

        Debug.Log("BundleListUI stop5");
        RefreshInfoUI(timer.Stop());
    }

    public void OnCheckLoadTime()
    {
        // The timing pass spans many frames, so this returns before the report is logged.
        StartCoroutine(StartCheckLoadingTime());
    }

    #endregion
}
