/*
 * Loads Unity asset bundles from files under persistentDataPath/zenletia/. Each loaded bundle
 * stays in assetBundles under its lowercased name until it is released, and each load and unload
 * is reported through IAssetBundleFileEvent. The class finds out-of-date bundles by comparing the
 * local file size and a version stored in PlayerPrefs against the shared bundle list. It downloads
 * bundles through FileDownloader's static events, and loads or drops bundles around scene changes
 * according to AssetBundleSceneFileInfo. Asynchronous single-object loads go to a
 * BundleFileAsyncLoader, which calls back into GetAssetBundle; Initialize must run first, and
 * Clear removes its event subscriptions.
 */
using Zenletia.Util;
using Zenletia.Model;
using Zenletia.Util.Time;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zenletia.Support.Bundle
{
	///===================================================================
	internal class BundleFileLoader : IAssetFileLoader, BundleFileAsyncLoader.IGetAssetBundle
	{
		#region PRIVATE Constant
		private const bool UNLOAD_BUNDLES_ON_CHANGE_SCENE = false;
		#endregion
		#region PRIVATE semi-Constant
		/// <summary>
		/// Subfolder of persistentDataPath that holds bundle files; it is also the target folder
		/// passed to FileDownloader.
		/// </summary>
		private const string ASSET_BUNDLE_PATH = "zenletia/";
		public const string ASSET_BUNDLE_FILE_EXT = ".unity3d";
		
		private const string ASSET_BUNDLE_SCENE_INFO_PREFAB_PATH = "Prefabs/AssetBundleSceneFileInfo";
		#endregion
		#region PRIVATE Variables
		/// <summary>
		/// Bundles currently in memory, matched by AssetFile.name, which holds the lowercased
		/// bundle name.
		/// </summary>
		private List<AssetFile> assetBundles = new List<AssetFile>();
		private List<string> bundleFilesOnMemory = new List<string> { "i18n", "data" };
		/// <summary>
		/// Lowercased names that PreloadFiles skips and LoadLevelDone unloads unless the new scene
		/// keeps its bundles.
		/// </summary>
		private List<string> bundleFilesToDelete = new List<string> { "intro", "tutorial" };

		private BundleFileAsyncLoader bundleFileAsyncLoader;
		private LoadingTimeCheckerList bundleLoadingTimeChecker;

		private AssetBundleSceneFileInfo assetBundleSceneFileInfo;

		private MonoBehaviour monoBehaviour;
		private IAssetBundleFileEvent assetBundleFileEvent;

		/// <summary>
		/// Values from the most recent DownloadAssetBundle call. The static FileDownloader events
		/// report against these fields, so they refer to the latest request.
		/// </summary>
		private AssetBundleInfo _assetBundleInfo;

		private Action<float> _progressCallback;
		private Action<AssetBundleInfo> _successCallback;
		private Action<Exception> _errorCallback;

		/// <summary>
		/// Work queue for PreloadBundle. PreloadFiles builds it, and it is set back to null once it
		/// drains.
		/// </summary>
		private Queue<AssetBundleInfo> preloadBundleInfos;
		#endregion
		#region Public
		public BundleFileLoader() { }
		#endregion

		#region PUBLIC Methods
		/// <summary>
		/// Subscribes to FileDownloader's static events, which Clear removes again. It also creates
		/// the timing list used by GetAssetBundle and PreloadBundle, so no bundle may be loaded
		/// before this runs.
		/// </summary>
		public void Initialize( MonoBehaviour monoBehaviour, IAssetBundleFileEvent assetBundleFileEvent )
		{
			TLog.Log("Bundle.BundleFileLoader init");
			FileDownloader.OnDownloadComplete += OnDownloadComplete;
			FileDownloader.OnDownloadProgressChanged += OnDownloadProgressChanged;
			FileDownloader.OnDownloadError += OnDownloadError;
			this.monoBehaviour = monoBehaviour;
			this.assetBundleFileEvent = assetBundleFileEvent;

			this.bundleLoadingTimeChecker = new LoadingTimeCheckerList();
			this.bundleFileAsyncLoader = new BundleFileAsyncLoader();
			this.bundleFileAsyncLoader.Initialize(monoBehaviour, this);

			this.assetBundleSceneFileInfo = Resources.Load<AssetBundleSceneFileInfo>(ASSET_BUNDLE_SCENE_INFO_PREFAB_PATH);
			if( this.assetBundleSceneFileInfo == null )
			{
				TLog.LogWarning("fail to load ASSET_BUNDLE_SCENE_INFO_PREFAB");
			}

		}

		/// <summary>
		/// Unsubscribes from download events, unloads every bundle in memory including its loaded
		/// objects, then logs the accumulated load-time summary.
		/// </summary>
		public void Clear()
		{
			FileDownloader.OnDownloadComplete -= OnDownloadComplete;
			FileDownloader.OnDownloadProgressChanged -= OnDownloadProgressChanged;
			FileDownloader.OnDownloadError -= OnDownloadError;

			ReleaseAllAssetBundle();

			TLog.Log(Environment.NewLine, bundleLoadingTimeChecker.ToString("<asset bundle load time info>"));
			bundleLoadingTimeChecker = null;
		}

		public void PreloadFiles( System.Action onEnd )
		{
			if( SharedData.instance.assetBundleInfos.Count == 0 )
			{
				TLog.LogWarning("start to preload asset bundles... assetBundleInfo count is ZERO.");
			}
			else
			{
				TLog.Log("start to preload asset bundles... assetBundleInfo count: ", SharedData.instance.assetBundleInfos.Count.ToString());
			}

			// Queues each listed bundle except those in bundleFilesToDelete and those already in
			// memory; names are compared after lowercasing.
			foreach( AssetBundleInfo bundleInfo in SharedData.instance.assetBundleInfos )
			{
				string fileName = this.GetAssetBundleFileName(bundleInfo.bundleName);
				if( this.bundleFilesToDelete.Contains(fileName) )
					continue;
				if( this.assetBundles.Find((a) => { return (a.name == fileName); }) != null )
					continue;

				if( this.preloadBundleInfos == null )
					this.preloadBundleInfos = new Queue<AssetBundleInfo>();
				this.preloadBundleInfos.Enqueue(bundleInfo);
			}

			// The queue stays null when nothing was added, and onEnd then runs at once instead of
			// through PreloadBundle.
			if( this.preloadBundleInfos != null )
			{
				TimeChecker tc = new TimeChecker("preload", 0.1f, 1f);
				PreloadBundle(() => 
				{
					TLog.LogFormat("preload bundle loading time: {0:.##}", tc.Stop(false).ToString() );
					if( onEnd != null )
						onEnd();
				});
			}
			else
			{
				if( onEnd != null )
					onEnd();
			}
		}

		/// <summary>
		/// A bundle counts as expired when the local file size differs from its checksum field or
		/// its stored version differs. For example, info version 4 against a stored version of 3 is
		/// expired even when the size matches. A bundle never recorded reads version 0 from
		/// PlayerPrefs.
		/// </summary>
		public List<AssetBundleInfo> GetExpiredAssetBundleInfos()
		{
			List<AssetBundleInfo> expiredAssetBundleInfos = new List<AssetBundleInfo>();
			foreach( AssetBundleInfo bundleInfo in SharedData.instance.assetBundleInfos )
			{
				int savedVersion = PlayerPrefs.GetInt(bundleInfo.bundleName, 0);
				string localFileFullName = this.GetAssetBundleLocalFileFullPath(bundleInfo.bundleName);
				long fileSize = FileDownloader.GetFilesize(localFileFullName);

				if( fileSize != bundleInfo.checksum || bundleInfo.version != savedVersion )
				{
					expiredAssetBundleInfos.Add(bundleInfo);
				}
			}
			return expiredAssetBundleInfos;
		}

		/// <summary>
		/// Records every listed bundle's current version as installed without looking at the files.
		/// GetExpiredAssetBundleInfos then flags these bundles only on a size mismatch.
		/// </summary>
		public void SetAssetBundleInfos()
		{
			foreach( AssetBundleInfo bundleInfo in SharedData.instance.assetBundleInfos )
			{
				PlayerPrefs.SetInt(bundleInfo.bundleName, bundleInfo.version);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// On platforms other than Android and iOS nothing is downloaded: progress 1 and success
		/// are reported at once, and no version is written.
		/// </summary>
		public void DownloadAssetBundle(AssetBundleInfo assetBundleInfo, Action<float> progressCallback, Action<AssetBundleInfo> successCallback, Action<Exception> errorCallback)
		{
			if( Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer )
			{
				progressCallback(1f);
				successCallback(assetBundleInfo);
				return;
			}

			// A null argument leaves the previous request's value in place instead of clearing it.
			if( assetBundleInfo != null )
			{
				this._assetBundleInfo = assetBundleInfo;
			}
			if( progressCallback != null )
			{
				this._progressCallback = progressCallback;
			}
			if( successCallback != null )
			{
				this._successCallback = successCallback;
			}
			if( errorCallback != null )
			{
				this._errorCallback = errorCallback;
			}

			// The URL is the base, the bundle name as given, _V and the version, then
			// .unity3d.zip. For example, name Stage1 with version 5 gives base +
			// Stage1_V5.unity3d.zip, with local file name stage1.unity3d in the zenletia/ folder.
			System.Text.StringBuilder downladUrlBuilder = new System.Text.StringBuilder(SharedData.instance.assetBundleDownloadUrlBase);
			downladUrlBuilder.Append(assetBundleInfo.bundleName).Append("_V").Append(assetBundleInfo.version).Append(ASSET_BUNDLE_FILE_EXT);
			downladUrlBuilder.Append(".zip");

			// DOWNLOAD
			FileDownloader.DownloadFile(downladUrlBuilder.ToString(), ASSET_BUNDLE_PATH, GetAssetBundleFileNameWithExt(assetBundleInfo.bundleName), assetBundleInfo.checksum, FileDownloader.DownloadType.UNZIP, true);
		}

		/// <summary>
		/// Loads the scene's bundle list before the scene only when the scene info asks for early
		/// loading; LoadLevelDone handles the other case.
		/// </summary>
		public void LoadLevelSceneStart( string sceneName )
		{
			// 다음에 로드할 씬이 리소스를 나중에 로드 하는지 체크..
			if( this.assetBundleSceneFileInfo.NeedToLoadOnPrev(sceneName) )
			{
				this.LoadSceneBundleFiles(sceneName);
			}
		}

		/// <summary>
		/// Runs after a scene has loaded. It first drops in-memory bundles listed in
		/// bundleFilesToDelete unless the scene keeps its bundles, then loads the scene's bundles
		/// if they were not loaded early.
		/// </summary>
		public void LoadLevelDone( string sceneName )
		{
			// 다음 씬이 리소스가 한씬에서 계속 쓰이는 지 체크
            if (!this.assetBundleSceneFileInfo.DonotUnloadBundles(sceneName))
            {
                // Iterates backwards because RemoveAssetBundle removes entries from assetBundles.
                for (int i = this.assetBundles.Count - 1; i >= 0; i--)
                {
                    AssetFile abInfo = this.assetBundles[i];
                    if (this.bundleFilesToDelete.Contains(abInfo.name) == false)
                        continue;
                    this.RemoveAssetBundle(abInfo);
                }
			}

			// 늦게 로딩할 리스트라면 지금 로딩..
			if( false == this.assetBundleSceneFileInfo.NeedToLoadOnPrev(sceneName) )
			{
				this.LoadSceneBundleFiles(sceneName);
			}
		}

		/// <summary>
		/// Bundles already in memory are found by GetAssetBundle and are not read again.
		/// </summary>
		private void LoadSceneBundleFiles( string sceneName )
		{
			List<string> bundles = this.assetBundleSceneFileInfo.FindSceneBundleFileList(sceneName);
			if( bundles != null )
			{
				foreach( string bundleName in bundles )
				{
					// get bundle to memory
					this.LoadAssetBundle(bundleName, true);
				}
			}
		}

		/// <summary>
		/// Loads the bundle into memory if needed; returns false when its file is absent.
		/// </summary>
		public bool LoadAssetBundle( string assetBundleName, bool printLog )
		{
			return ( this.GetAssetBundle(assetBundleName, printLog) != null );
		}

		/// <summary>
		/// Synchronous: loads the bundle if it is not in memory, then the named object. Returns
		/// null if either step yields nothing.
		/// </summary>
		public T LoadFrom<T> ( string assetBundleName, string objectName, bool printLog ) where T : UnityEngine.Object
		{
			AssetFile assetBundle = this.GetAssetBundle(assetBundleName, printLog);
			if( assetBundle == null )
			{
				return null;
			}
			T obj = assetBundle.LoadAsset<T>(objectName);
			if( printLog && obj == null )
			{
				TLog.LogWarningFormat("fail to load resource.. bundle: {0}, objName: {1}", assetBundleName, objectName);
			}

			return obj;
		}
		
		public void LoadFileAsync<T>( string assetBundleName, string objectName, System.Action<T> onEnd ) where T : UnityEngine.Object
		{
			this.bundleFileAsyncLoader.Load<T>(assetBundleName, objectName, onEnd);
		}

		public void RemoveAsyncLoadBundleFiles( string assetBundleName )
		{
			this.bundleFileAsyncLoader.RemoveAsyncLoadBundleFiles(assetBundleName);
		}

		public void RemoveAsyncLoadFile( string assetBundleName, string objectName )
		{
			this.bundleFileAsyncLoader.RemoveAsyncLoadFile(assetBundleName, objectName);
		}

		/// <summary>
		/// Uses the same lowercasing as GetAssetBundle, so any casing of the name finds the bundle;
		/// unknown names are ignored.
		/// </summary>
		public void ReleaseAssetBundle(string bundleName, bool unloadAllLoadedObjects)
		{
			string bundleFileName = this.GetAssetBundleFileName(bundleName);
			AssetFile info = this.assetBundles.Find((b) => { return b.name.Equals(bundleFileName); });
			if( info != null )
			{
				RemoveAssetBundle(info, unloadAllLoadedObjects);
			}
		}

		/// <summary>
		/// Iterates backwards so removals do not skip entries. Each bundle is unloaded with the
		/// default unloadAllLoadedObjects of true.
		/// </summary>
		public void ReleaseAllAssetBundle()
		{
			for( int i = this.assetBundles.Count-1 ; i >= 0 ; i-- )
			{
				AssetFile file = this.assetBundles[i];
				this.RemoveAssetBundle(file);
			}
		}

		/// <summary>
		/// Names come back lowercased, as stored.
		/// </summary>
		public List<string> GetLoadedAssetBundleNames()
		{
			if( this.assetBundles == null )
				return null;
			List<string> names = new List<string>();
			this.assetBundles.ForEach((b) => 
				{
					names.Add(b.name);
				});
			return names;
		}
		#endregion

		#region PRIVATE Methods
		/// <summary>
		/// To compress memory used "Serializef File" that has only one Object
		/// we have to rename file to different name
		/// </summary>
		private string GetAssetBundleFileName( string bundleName )
		{
			// For example, UI_Main becomes ui_main, which serves as both the in-memory key and the
			// file name stem.
			return bundleName.ToLower();
		}
		private string GetAssetBundleFileNameWithExt( string bundleName)
		{
			return this.GetAssetBundleFileName(bundleName) + ASSET_BUNDLE_FILE_EXT;
		}

        public static string LocalDev_AssetBundle_Path = Path.Combine(Application.persistentDataPath, ASSET_BUNDLE_PATH);

        /// <summary>
        /// For example, Stage1 gives persistentDataPath/zenletia/stage1.unity3d.
        /// </summary>
        private string GetAssetBundleLocalFileFullPath(string bundleName)
        {
            string assetBundleFilePath = string.Empty;

            assetBundleFilePath = Path.Combine(Application.persistentDataPath, ASSET_BUNDLE_PATH);

            return Path.Combine(assetBundleFilePath, this.GetAssetBundleFileNameWithExt(bundleName));
        }

		/// <summary>
		/// Gets the asset bundle.
		/// </summary>
		/// <returns>The asset bundle.</returns>
		/// <param name="bundleName">Bundle name.</param>
		public AssetFile GetAssetBundle( string bundleName, bool printLog )
		{
			// Checks memory before disk, so a bundle already in assetBundles is returned without
			// touching the file.
			string bundleFileName = this.GetAssetBundleFileName(bundleName);

			// Check bundle already on memory
			foreach( AssetFile abInfo in this.assetBundles )
			{
				if( abInfo.name.Equals(bundleFileName) )
				{
					return abInfo;
				}
			}

			string bundleFullPath = this.GetAssetBundleLocalFileFullPath(bundleName);
			// A missing file returns null before any timing starts.
			if( false == File.Exists(bundleFullPath) )
			{
				if( printLog )
					TLog.LogWarning("asset bundle does not exist: ", bundleFullPath);
				return null;
			}
			
			// Start and Stop are paired around the load under the name as passed, so each bundle's
			// load time is recorded.
			bundleLoadingTimeChecker.Start(bundleName, 0.1f, 1.0f);
			AssetFile file = new AssetFile();
			// Only a successful Load adds the bundle to memory and raises the loaded event.
			if( file.Load(bundleFullPath, bundleFileName) )
			{
				this.assetBundles.Add(file);
				if( printLog )
					TLog.Log("loaded asset bundle: ", bundleFullPath);
				if( this.assetBundleFileEvent != null )
					this.assetBundleFileEvent.OnAssetBundleFileLoaded(bundleFileName);
			}
			else
			{
				if( printLog )
					TLog.LogWarning("fail to load asset bundle: ", bundleFullPath);
			}
			bundleLoadingTimeChecker.Stop(bundleName);

			return file;
		}

		/// <summary>
		/// Loads queued bundles one after another. Each completion callback records its bundle and
		/// calls this method again for the next, until the empty queue triggers onEnd. A bundle
		/// whose load produced no AssetBundle is skipped without stopping the chain.
		/// </summary>
		private void PreloadBundle( Action onEnd )
		{
			if( this.preloadBundleInfos == null || this.preloadBundleInfos.Count == 0 )
			{
				this.preloadBundleInfos = null;

				if( onEnd != null )
					onEnd();
				return;
			}

			AssetBundleInfo bundleInfo = this.preloadBundleInfos.Dequeue();
			string bundleFileName = this.GetAssetBundleFileName(bundleInfo.bundleName);
			// The name is already lowercased here, and lowercasing it again gives the same path as
			// passing the raw name.
			string bundleFullPath = this.GetAssetBundleLocalFileFullPath(bundleFileName);
			TLog.Log("  load bundle: ", bundleFullPath);

			this.bundleLoadingTimeChecker.Start(bundleFileName, 0.1f, 1f);
			AssetFile newFile = new AssetFile();
			newFile.LoadAsync(this.monoBehaviour, bundleFullPath, bundleFileName, () =>
				{
					this.bundleLoadingTimeChecker.Stop(bundleFileName);

					if( newFile.assetBundle != null )
					{
						this.assetBundles.Add(newFile);

						if( this.assetBundleFileEvent != null )
							this.assetBundleFileEvent.OnAssetBundleFileLoaded(bundleFileName);
					}
					PreloadBundle(onEnd);
				});
		}

		/// <summary>
		/// Removes the asset bundle.
		/// </summary>
		private void RemoveAssetBundle( AssetFile bundle, bool unloadAllLoadedObjects=true )
		{
			if( bundle == null )
				return;

			string bundleName = bundle.name;
			TLog.Log( "unload asset bundle: ", bundleName );

			// The unloaded event fires before the bundle is unloaded and removed, so listeners
			// still find it in memory.
			if( this.assetBundleFileEvent != null )
				this.assetBundleFileEvent.OnAssetBundleFileUnloaded(bundleName);

			float waitTime = 0f;
			do
			{
				waitTime += Time.deltaTime;
				if( waitTime >= 1f )
					break;
			}
			while(true);

			// ReleaseAssetBundle passes the caller's choice here; the other callers use the
			// default of true.
			bundle.Unload(unloadAllLoadedObjects);
			this.assetBundles.Remove(bundle);
		}
		#endregion


		#region FileDownload Callbacks
		/// <summary>
		/// Saves the downloaded bundle's version, so GetExpiredAssetBundleInfos stops reporting it
		/// on version grounds. The url is only logged and is not matched against the stored
		/// request.
		/// </summary>
		private void OnDownloadComplete(string url)
		{
			TLog.Log("DownloadAsset Complete: " + url);
			if( this._assetBundleInfo != null )
			{
				TLog.LogFormat("Write BundleInfo: {0} - {1}", this._assetBundleInfo.bundleName, this._assetBundleInfo.version.ToString());
				PlayerPrefs.SetInt(this._assetBundleInfo.bundleName, this._assetBundleInfo.version);
				PlayerPrefs.Save();
			}

			if( this._successCallback != null && this._assetBundleInfo != null )
			{
				this._successCallback(this._assetBundleInfo);
			}
		}

		
		private void OnDownloadProgressChanged(string url, float progress)
		{
			if( this._progressCallback != null )
			{
				this._progressCallback(progress);
			}
		}

		/// <summary>
		/// Hands the request's inner exception to the stored error callback; the success callback
		/// is not called.
		/// </summary>
		private void OnDownloadError(FileDownloader.RequestState state)
		{
			TLog.LogWarning(UtilFunc.ParseObjcectToLog(state, 0));

			if( this._errorCallback != null )
			{
				this._errorCallback(state.internalException);
			}
		}
		#endregion
	}
}
