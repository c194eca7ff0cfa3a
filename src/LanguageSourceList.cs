/*
 * Keeps one persistent object that owns the I2 localization source for the active scene. Instance
 * finds or creates that object. Awake, LevelWasLoaded and Refresh all run ApplySceneLanguage,
 * which picks the scene's LanguageInfo or the default. It keeps the current source when the entry
 * is unchanged or uses the same bundle and path, and otherwise destroys the old source and builds
 * a new one. When the bundle behind the current source is unloaded, the source and its info are
 * dropped, so the next apply rebuilds them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LanguageSourceList : MonoBehaviour {

	public LanguageInfo defaultLanguageInfo;
	public List<LanguageInfo> sceneLanguageInfos;

	private LanguageInfo currentLanguageInfo;
	private I2.Loc.LanguageSource currentLanguageObject;

	private const string PREFAB_PATH = "Prefabs/LanguageSourceList";
	private const string gameobjectName = "LanguageSourceList"; 
	/// <summary>
	/// The instance is cached after the first lookup, so later calls skip the scene search.
	/// </summary>
	private static LanguageSourceList _instance;

	public static LanguageSourceList Instance
	{
		get
		{
			if(_instance != null)
			{
				return _instance;
			}

			// Lookup order is the cache, then a scene object with this name, then a copy of the
			// Resources prefab. A found object without the component falls through to the prefab.
			GameObject obj = GameObject.Find (gameobjectName);
			if(obj != null)
			{
				_instance = obj.GetComponent<LanguageSourceList>();
				if(_instance != null)
				{
					return _instance;
				}
			}

			LanguageSourceList prefab = Resources.Load<LanguageSourceList>(PREFAB_PATH);	
			_instance = GameObject.Instantiate<LanguageSourceList>(prefab);
			_instance.name = gameobjectName;

			return _instance;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(this);
		// Awake applies the language only once, so later scene changes rely on LevelWasLoaded or
		// Refresh being called.
		ApplySceneLanguage ();
	}
	// Use this for initialization
	void Start () 
	{
		AssetBundleManager.instance.onUnloadAssetBundleFile += OnUnloadAssetBundleFile;
	}

	public void LevelWasLoaded(int level)
	{
		ApplySceneLanguage ();
	}

	public void Refresh()
	{
		ApplySceneLanguage ();
	}

	private void ApplySceneLanguage()
	{
		Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene ();
		string sceneName = scene.name;

		// An entry is chosen by exact scene name, and when none matches, defaultLanguageInfo is
		// used.
		LanguageInfo nextLanguageInfo = sceneLanguageInfos.Find (s => s.sceneName.Equals (sceneName));
		if(nextLanguageInfo == null)
		{
			nextLanguageInfo = defaultLanguageInfo;
		}

		// This is null on first start and after a bundle unload, and in both cases a new source is
		// built.
		if(currentLanguageInfo != null)
		{
			// 使用中のものなら何もしない
			if(currentLanguageInfo == nextLanguageInfo)
			{
				return;
			}

			// dependency リストより読ませたいシーンのI2Languagesが使いまわされる場合
			if(currentLanguageInfo.IsSameResource(nextLanguageInfo))
			{
				// With the same bundle and path, the existing LanguageSource object is kept and
				// only its dependency bundles are reloaded.
				nextLanguageInfo.RefreshDependency(currentLanguageObject);
				currentLanguageInfo = nextLanguageInfo;
				return;
			}
		}

		if(currentLanguageObject != null)
		{
			// The source is removed from LocalizationManager before its GameObject is destroyed.
			DestroyLanguage(currentLanguageObject);
			currentLanguageObject = null;
		}

		Debug.Log("LanguageSource create: " + sceneName);
		currentLanguageObject = nextLanguageInfo.CreateObject (transform);
		currentLanguageObject.transform.SetParent (transform);
		currentLanguageInfo = nextLanguageInfo;
	}

	private void DestroyLanguage(I2.Loc.LanguageSource languageObj)
	{
		I2.Loc.LocalizationManager.RemoveSource (languageObj);
		Destroy (languageObj.gameObject);
	}
	private void OnUnloadAssetBundleFile(string bundleName)
	{
		if(currentLanguageObject == null || currentLanguageInfo == null)
		{
			return;
		}

		if(!currentLanguageInfo.HasBundleName(bundleName))
		{
			// 使用中のバンドルでないならスルー
			return;
		}

		//AssetBundleが剥がされるので使っているこのオブジェクトも倒す
		DestroyLanguage(currentLanguageObject);
		// Clearing currentLanguageInfo as well skips the reuse checks next time, so even the same
		// entry is rebuilt.
		currentLanguageObject = null;
		//再生成に必要な情報を破棄
		currentLanguageInfo = null;
	}


	[Serializable]
	public class LanguageInfo
	{
		public string sceneName;
		public string path;
		public string bundleName;
		public List<string> dependencyBundleNames;

		private List<string> languageAssetNames;

		public I2.Loc.LanguageSource CreateObject(Transform parentTm)
		{
			// Dependencies are loaded here only for bundle-backed entries, while RefreshDependency
			// loads them regardless.
			if(!string.IsNullOrEmpty(bundleName))
			{
				LoadDependencyBundles();
			}

			GameObject obj = SingletonGameobject<GameObjectPool>.instance.CreatePoolObject(bundleName, path, parentTm);
			obj.name = "I2Languages";
			I2.Loc.LanguageSource languageObj = obj.GetComponent<I2.Loc.LanguageSource>();

			CheckLanguageAssets(languageObj);

			return languageObj;
		}


		// 渡されてきた情報から使い回していいかを判定する
		public bool IsSameResource(LanguageInfo target)
		{
			if(target == null)
			{
				return false;
			}

			// The same resource means equal bundleName and path; sceneName and the dependency
			// lists are not compared.
			if(!bundleName.Equals(target.bundleName) || !path.Equals(target.path))
			{
				return false;
			}

			return true;
		}

		public void RefreshDependency(I2.Loc.LanguageSource source)
		{
			LoadDependencyBundles();
			CheckLanguageAssets(source);
		}

		public bool HasBundleName(string checkBundleName)
		{
			// Entries without a bundle name never match, so unloading a bundle never tears down
			// their source.
			if(string.IsNullOrEmpty(bundleName))
			{
				return false;
			}

			return bundleName.Equals(checkBundleName);
		}
			
		//Bundleがきちんとロードされているかを確認する。もし足りてなかったら読みに行く
		private void LoadDependencyBundles()
		{
			foreach(string bundle in dependencyBundleNames)
			{
				AssetBundleManager.instance.LoadAssetBundle(bundle);
			}
		}


		private UnityEngine.Object LoadDependencyObject(string objName)
		{
			foreach(string plistBundle in dependencyBundleNames)
			{
				UnityEngine.Object obj = AssetBundleManager.instance.LoadFrom<UnityEngine.Object>(plistBundle, objName);
				if(obj != null)
				{
					return obj;
				}
			}

			return null;
		}

		private void CheckLanguageAssets(I2.Loc.LanguageSource source)
		{
		}


	}
}
