/*
 * Fronts the asset bundle system as a single persistent Unity component. Initialize creates a
 * BundleFileLoader and two pool objects. Most bundle calls are then forwarded to that loader
 * through the IAssetFileLoader field. Object lookups ask the ResourcePool first and fall back to
 * the loader only when the pool has nothing. The loader reports bundle loads and unloads back
 * through IAssetBundleFileEvent, and this class re-raises them through its two public Action
 * fields. Initialize must run before the forwarding methods, because all of them except the two
 * scene hooks use the loader without a null check.
 */
using System;
using System.Collections.Generic;
using Zenletia;
using Zenletia.Support;
using Zenletia.Support.Bundle;
using Zenletia.Model;
using UnityEngine;

///===================================================================
public class AssetBundleManager : MonoBehaviour, IAssetBundleFileEvent
{
	#region PUBLIC Events
	/// <summary>
	/// Raised with the lowercased bundle file name each time the loader adds a bundle to memory;
	/// invoked from OnAssetBundleFileLoaded.
	/// </summary>
	public Action<string> onLoadAssetBundleFile;
	/// <summary>
	/// Raised with the lowercased bundle name just before the loader unloads that bundle.
	/// </summary>
	public Action<string> onUnloadAssetBundleFile;
	#endregion

	#region PRIVATE Constant
	/// <summary>
	/// Objects path in Asset/Resources.
	/// </summary>
	private const string OBJECT_NAME = "_AssetBundleManager";
	private const string OBJECT_POOL_PREFAB_PATH = "Prefabs/ResourcePool";
	private const string GAMEOBJECT_POOLPREFAB_PATH = "Prefabs/GameObjectPool";
	#endregion
	#region PUBLIC Const & ReadOnly
	public static string LocalDev_AssetBundleFileDirectory { get { return BundleFileLoader.LocalDev_AssetBundle_Path; } }

	public static string AssetBundleFileExt { get { return BundleFileLoader.ASSET_BUNDLE_FILE_EXT; } }
	#endregion

	#region PRIVATE Variables
	/// <summary>
	/// Backing field for the instance property. Awake claims it for the first component to wake,
	/// and OnDestroy clears it.
	/// </summary>
	private static AssetBundleManager _instance;

	private IAssetFileLoader assetLoader;
	private ResourcePool resourcePool;

	#endregion

	#region MonoBehaviour Methodes
	/// <summary>
	/// Only the first AssetBundleManager to wake becomes the singleton, but every one is kept
	/// across scene loads.
	/// </summary>
	private void Awake()
	{
		if( _instance == null )
		{
			_instance = this;
		}

		GameObject.DontDestroyOnLoad(this);
	}
	private void OnDestroy()
	{
		if( assetLoader != null )
		{
			this.assetLoader.Clear();
			this.assetLoader = null;
		}
		_instance = null;
	}
	#endregion

	/// <summary>
	/// When false, PreloadFiles skips both bundle and pool preloading and calls onEnd at once.
	/// </summary>
	private readonly bool PreloadAssetBundles = true;

	/// <summary>
	/// These two scene hooks do nothing until Initialize has created the loader. The loader decides
	/// from its scene info whether a scene's bundles load before or after the scene.
	/// </summary>
	public void LoadLevelSceneStart( string sceneName )
	{
		if( this.assetLoader != null )
		{
			this.assetLoader.LoadLevelSceneStart(sceneName);
		}
	}

	public void LoadLevelDone( string sceneName )
	{
		if( this.assetLoader != null )
		{
			this.assetLoader.LoadLevelDone(sceneName);
		}
	}

	#region Singleton
	/// <summary>
	/// Gets the singleton instance.
	/// </summary>
	public static AssetBundleManager instance
	{
		get
		{
			// Resolves the singleton lazily: an existing component in the scene is reused,
			// otherwise a new GameObject named _AssetBundleManager is created with this component
			// added.
			if( _instance == null )
			{
				_instance = GameObject.FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;
				if( _instance == null )
				{
					GameObject go = new GameObject(OBJECT_NAME);
					_instance = go.AddComponent<AssetBundleManager>();
				}
			}

			return _instance;
		}
	}
	#endregion

	#region Initializer
	/// <summary>
	/// Creates the loader and passes itself both as the MonoBehaviour that runs coroutines and as
	/// the event sink. It then instantiates the ResourcePool and GameObjectPool prefabs from
	/// Resources, logging a warning instead of stopping if either check fails.
	/// </summary>
	public void Initialize()
	{
		Debug.Log( "AssetBundleManager init." );
		assetLoader = new BundleFileLoader();
		Debug.Log("Unity가 아닐수도 LocalDev일수도 DOWNLOAD_TEST일 수도 있다");
		assetLoader.Initialize(this, this);

		// object pools
		resourcePool = Instantiate(Resources.Load<ResourcePool>(OBJECT_POOL_PREFAB_PATH));
		if( resourcePool == null )
		{
			TLog.LogWarning("fail to create resource pool object.. ", OBJECT_POOL_PREFAB_PATH);
		}

		GameObject objGameObjectPool = Instantiate(Resources.Load(GAMEOBJECT_POOLPREFAB_PATH)) as GameObject;
		if( objGameObjectPool == null || GameObjectPool.instance == null )
		{
			TLog.LogWarning("fail to create object pool object.. ", GAMEOBJECT_POOLPREFAB_PATH);
		}
	}

	/// <summary>
	/// Chains the two preload stages: bundles first, then the resource pool, then onEnd. With no
	/// pool, onEnd follows the bundle stage directly.
	/// </summary>
	public void PreloadFiles( Action onEnd )
	{
		if( this.PreloadAssetBundles )
		{
			this.assetLoader.PreloadFiles(() =>
				{
					if( this.resourcePool != null )
					{
						this.resourcePool.Preload(onEnd);
					}
					else
					{
						onEnd();
					}
				});
		}
		else
		{
			onEnd();
		}
	}
	#endregion


	#region PUBLIC Methods - Bundles File Loading
	/// <summary>
	/// Runs synchronously. The callback only receives the loader's return value, and a null
	/// callback discards it.
	/// </summary>
	public void GetExpiredAssetBundleInfos( Action<List<AssetBundleInfo>> callback )
	{
		List<AssetBundleInfo> result = this.assetLoader.GetExpiredAssetBundleInfos();
		if( callback != null )
		{
			callback(result);
		}
	}

	public void SetAssetBundleInfos()
	{
		this.assetLoader.SetAssetBundleInfos();
	}

	public void DownloadAssetBundle(AssetBundleInfo assetBundleInfo, Action<float> progressCallback, Action<AssetBundleInfo> successCallback, Action<Exception> errorCallback)
	{
		this.assetLoader.DownloadAssetBundle(assetBundleInfo, progressCallback, successCallback, errorCallback);
	}

	public bool LoadAssetBundle ( string assetBundleName, bool printLog=true )
	{
		return this.assetLoader.LoadAssetBundle(assetBundleName, printLog);
	}

	/// <summary>
	/// Each name goes to ReleaseAssetBundle with unloadAllLoadedObjects left at its default of
	/// false.
	/// </summary>
	public void UnloadBundles( List<string> bundleNames )
	{
		foreach( string bundleName in bundleNames )
		{
			Debug.Log( "AssetBundleManager UnloadBundles" );
			ReleaseAssetBundle(bundleName);
		}
	}

	/// <summary>
	/// A pool hit wins: an object the ResourcePool holds for this bundle and name is returned
	/// without touching the bundle, and a pooled object of another type comes back null from the
	/// cast.
	/// </summary>
	public T LoadFrom<T> ( string assetBundleName, string objectName, bool printLog=true ) where T : UnityEngine.Object
	{
		// go to pool..
		if( this.resourcePool != null )
		{
			UnityEngine.Object obj = this.resourcePool.FindObject(assetBundleName, objectName);
			if( obj != null )
			{
				return obj as T;
			}
		}
		
		return this.assetLoader.LoadFrom<T>(assetBundleName, objectName, printLog);
	}

	/// <summary>
	/// Loads the file async.
	/// </summary>
	/// <param name="assetBundleName">Asset bundle name.</param>
	/// <param name="objectName">Object name.</param>
	/// <param name="onEnd">On end.</param>
	public void LoadFileAsync<T> ( string assetBundleName, string objectName, Action<T> onEnd ) where T : UnityEngine.Object
	{
		// go to pool..
		if( this.resourcePool != null )
		{
			// On a pool hit onEnd runs before this method returns. Otherwise the request is queued
			// in the loader, and onEnd runs when that load completes.
			UnityEngine.Object obj = this.resourcePool.FindObject(assetBundleName, objectName);
			if( obj != null )
			{
				if( onEnd != null )
					onEnd(obj as T);
				return;
			}
		}

		this.assetLoader.LoadFileAsync(assetBundleName, objectName, onEnd);
	}

	/// Loading으로 로딩 중일 시에는 아에 취소할 수가 없다. 아직 로딩되지 않은 항목은 로딩하지 않고 목록에서 제거만 한다.
	/// 로딩 중인 항목을 로딩 없이 다운로드 받아줄 필요는 없는 기능이다. 다른씬이 나올 때 로딩하던 모든것을 제거할 때 사용.
	public void RemoveAsyncLoadBundleFiles( string assetBundleName )
	{
		this.assetLoader.RemoveAsyncLoadBundleFiles(assetBundleName);
	}
	public void RemoveAsyncLoadFile( string assetBundleName, string objectName )
	{
		this.assetLoader.RemoveAsyncLoadFile(assetBundleName, objectName);
	}

	/// <summary>
	/// The default of false matches UnloadBundles, whereas ReleaseAllAssetBundle has the loader
	/// unload with loaded objects included.
	/// </summary>
	public void ReleaseAssetBundle(string bundleName, bool unloadAllLoadedObjects = false)
	{
		this.assetLoader.ReleaseAssetBundle(bundleName, unloadAllLoadedObjects);
	}
	
	/// <summary>
	/// 어사이트번들을 모두 릴리즈.. unloadAllLoadedObjects true
	/// </summary>
	public void ReleaseAllAssetBundle()
	{
		this.assetLoader.ReleaseAllAssetBundle();
	}

	public List<string> GetLoadedAssetBundleNames()
	{
		return this.assetLoader.GetLoadedAssetBundleNames();
	}

	/// <summary>
	/// IAssetBundleFileEvent callbacks from the loader, forwarded to the public Action fields when
	/// any are subscribed.
	/// </summary>
	public void OnAssetBundleFileLoaded( string bundleName )
	{
		if( this.onLoadAssetBundleFile != null )
		{
			this.onLoadAssetBundleFile(bundleName);
		}
	}
	public void OnAssetBundleFileUnloaded( string bundleName )
	{
		if( this.onUnloadAssetBundleFile != null )
		{
			this.onUnloadAssetBundleFile(bundleName);
		}
	}
	#endregion
}
