/*
 * Keeps pools of inactive prefab instances, one per bundle-and-object pair keyed by the PrefabInfo
 * path, so objects are reused instead of being instantiated and destroyed each time. Preload waits
 * for the asset bundle manager to finish preloading files, then builds each configured pool with
 * its preload count of instances. CreatePoolObject pops an instance from the matching pool, or
 * loads and instantiates directly when no pool or bundle applies. DestroyPoolObject pushes tagged
 * instances back to their pool and destroys the rest. An unloaded bundle whose name matches a pool
 * key clears that pool, and a separate list of callbacks is run once and then emptied by
 * CollectObjects.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TLog = Zenletia.Support.TLog;

public class GameObjectPool : SingletonGameobject<GameObjectPool>
{
	/// <summary>
	/// Inspector-editable description of one pooled prefab; bundleName and objectName together form
	/// the pool key.
	/// </summary>
	[Serializable]
	public class PrefabInfo
	{
		public GameObject prefabObject;
		public bool unloadBundleAfterCreate = false;
		public bool callLocalizeFunc = false;

		[ReadOnlyAttribute]
		public string bundleName;
		[ReadOnlyAttribute]
		public string objectName;
		public int preloadCount = 1;

		public string ObjectPath
		{
			get
			{
				return PrefabInfo.GetObjectPath(this.bundleName, this.objectName);
			}
		}

		/// <summary>
		/// Joins the two names with an underscore, so "ui" and "button" give "ui_button";
		/// CreatePoolObject lowercases the bundle name before its lookup, so a key only matches
		/// there if bundleName is stored in lower case.
		/// </summary>
		public static string GetObjectPath(string _bundleName, string _objectName)
		{
			return string.Format("{0}_{1}", _bundleName, _objectName);
		}
	}

	/// <summary>
	/// One pool: a holder transform that parents idle instances, and a stack of idle items; items
	/// already handed out are not tracked.
	/// </summary>
	[Serializable]
	public class ObjectPool
	{
		/// <summary>
		/// Cached on the first Create call without an argument; the prefab Initialize loads is not
		/// stored here.
		/// </summary>
		private GameObject prefabRef = null;
		private PrefabInfo prefabInfo = null;
		private Transform poolTm;
		private List<GameObjectPoolItem> unusingItems = new List<GameObjectPoolItem> ();

		/// <summary>
		/// Creates the holder under parentTm keeping local values, loads the prefab, and
		/// instantiates preloadCount idle items; a count of zero or less creates none.
		/// </summary>
		public void Initialize (PrefabInfo prefabInfo, Transform parentTm)
		{
			this.prefabInfo = prefabInfo;

			var poolTmObj = new GameObject(prefabInfo.ObjectPath);
			this.poolTm = poolTmObj.transform;
			this.poolTm.SetParent (parentTm, false);

			GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject> (prefabInfo.bundleName, prefabInfo.objectName, true);

			for(int i=0; i<prefabInfo.preloadCount; ++i)
			{
				GameObjectPoolItem item = Create (prefab);
				this.unusingItems.Add (item);
			}
		}

		/// <summary>
		/// Destroys only the idle items and the holder, leaving handed-out items alone; after this
		/// the pool must not be used, since Create reads prefabInfo.
		/// </summary>
		public void Clear()
		{
			foreach(var item in this.unusingItems)
			{
				GameObject.Destroy (item.gameObject);
			}
			this.unusingItems.Clear ();

			this.prefabRef = null;
			this.prefabInfo = null;

			GameObject.Destroy (this.poolTm.gameObject);
		}

		/// <summary>
		/// With no prefab given, uses the cached one, or loads it from the bundle and caches it.
		/// </summary>
		GameObjectPoolItem Create (GameObject prefab = null)
		{
			if(prefab == null)
			{
				if(this.prefabRef != null)
				{
					prefab = this.prefabRef;
				}
				else
				{
					prefab = AssetBundleManager.instance.LoadFrom<GameObject> (prefabInfo.bundleName, prefabInfo.objectName, true);
              }
				if(this.prefabRef == null)
				{
					this.prefabRef = prefab;
				}
			}

			GameObject obj = GameObject.Instantiate (prefab);

			// Activating once and then deactivating lets the components' Awake run now instead of
			// on first use, and leaves the instance idle.
			obj.SetActive (true);
			obj.SetActive (false);
			obj.name = this.prefabInfo.objectName;
			// Parented while keeping world position; the local position and rotation recorded next
			// are what Reset restores on every Pop.
			obj.transform.SetParent (this.poolTm);

			GameObjectPoolItem item = obj.AddComponent<GameObjectPoolItem>();
			item.Initialize (this.prefabInfo.ObjectPath);
			return item;
		}

		/// <summary>
		/// Deactivates and reparents before the duplicate check, so a duplicate is hidden and then
		/// destroyed rather than stored twice; Contains is a linear scan.
		/// </summary>
		public void Push (GameObjectPoolItem obj)
		{
			obj.gameObject.SetActive (false);
			obj.transform.SetParent (this.poolTm, false);

			if(this.unusingItems.Contains (obj))
			{
				TLog.LogWarning ("duplicated object push.. destroy... name: ", obj.gameObject.name);

				GameObject.Destroy (obj.gameObject);
			}
			else
			{
				this.unusingItems.Add (obj);
			}
		}

		/// <summary>
		/// Takes the most recently pushed item from the end of the list, or creates a new one when
		/// none is idle, so the pool grows on demand.
		/// </summary>
		public GameObjectPoolItem Pop (bool activeObject)
		{
			GameObjectPoolItem obj = null;

			if(this.unusingItems.Count > 0)
			{
				var index = this.unusingItems.Count - 1;
				obj = this.unusingItems [index];
				this.unusingItems.RemoveAt (index);
			}

			if(obj == null)
			{
				obj = Create();
			}
                
			// Reset runs while the item is still under the holder, so the restored local position
			// becomes the world position once the parent is dropped without keeping world values.
			obj.Reset ();

			obj.transform.SetParent (null, false);

			// With activeObject false the item stays inactive, so the caller can reparent it
			// before OnEnable runs.
			if(activeObject) {
				obj.gameObject.SetActive (activeObject);
			}

			return obj;
		}

		/// <summary>
		/// Only idle items are visited; handed-out instances are not.
		/// </summary>
		public void CallLocalizeFunc()
		{
			foreach(var obj in this.unusingItems)
			{
				var compos = obj.gameObject.GetComponentsInChildren<I2.Loc.Localize> ();
				foreach(var compo in compos)
				{
					compo.OnLocalize (true);
				}
			}
		}
	}

	public List<PrefabInfo> prefabInfos;

	/// <summary>
	/// When false, no pools are built, so CreatePoolObject always instantiates directly and
	/// DestroyPoolObject destroys.
	/// </summary>
	public bool usePool = true;

	/// <summary>
	/// Pools keyed by ObjectPath.
	/// </summary>
	Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();
	List<Action> collectObjectActions = new List<Action> ();

	void Awake()
	{
		// Keeps the pool and its holder children across scene loads, so pooled instances survive
		// scene changes.
		DontDestroyOnLoad (this);
	}

	void Start()
	{
		AssetBundleManager.instance.onLoadAssetBundleFile += OnLoadAssetBundleFile;
		AssetBundleManager.instance.onUnloadAssetBundleFile += OnUnloadAssetBundleFile;
	}

	/// <summary>
	/// Pools are built only after the bundle manager reports its preload is done, and onEnd fires
	/// after that.
	/// </summary>
	public void Preload(Action onEnd)
	{
		AssetBundleManager.instance.PreloadFiles (()=>
			{

				this.PreCreateObjects( onEnd );

			});
	}

	void PreCreateObjects(Action onEnd)
	{
		if(this.usePool)
		{

			TLog.Log ("object pool prefab info count: ", this.prefabInfos != null ? this.prefabInfos.Count.ToString () : "0");

			var timeChecker = new Zenletia.Util.Time.TimeChecker ("nnn", 0.1f, 1.0f);
			double totalLoadTime = 0;

			// An entry whose path already has a pool is skipped, so duplicate entries and repeated
			// Preload calls never build a pool twice.
			this.prefabInfos.ForEach (i =>
				{

					if(this.pools.ContainsKey (i.ObjectPath))
					{
						return;
					}

					var pool = new ObjectPool();
					pool.Initialize (i, this.transform);

					// This runs before the new pool is added to pools, so it visits only the pools
					// built for earlier entries.
					if(i.callLocalizeFunc)
					{
						// Localize 가 필요한 객체들이 있으면  콜
						foreach(var poolPair in this.pools)
						{
							poolPair.Value.CallLocalizeFunc ();
						}
					}

					this.pools.Add (i.ObjectPath, pool);

					totalLoadTime += timeChecker.Stop (false);

					TLog.LogFormat (" pre-create object: {0}, time: {1}", i.ObjectPath, timeChecker.ProcessedTime.ToString());

					// The bundle is released only after the preload instances exist; later growth
					// of this pool goes through LoadFrom again on its first argument-less Create.
					if(i.unloadBundleAfterCreate)
					{
						AssetBundleManager.instance.ReleaseAssetBundle (i.bundleName, false);
					}
				});

			TLog.Log ("total pre-create time: ", totalLoadTime.ToString());
		}

		// onEnd is called whether or not pooling is enabled.
		if(onEnd != null)
		{
			onEnd ();
		}

	}

	/// <summary>
	/// Pops without activating, reparents, then activates, so OnEnable sees the final parent;
	/// returns null when nothing could be loaded.
	/// </summary>
	public GameObject CreatePoolObject(string bundleName, string objectName, Transform parentTm = null, bool activeObject = true)
	{
		GameObject obj = this.CreatePoolObject<GameObject> (bundleName, objectName, false);

		if(obj != null)
		{
			if(parentTm != null)
			{
				obj.transform.SetParent (parentTm, false);
			}

			if(activeObject)
			{
				obj.SetActive (true);
			}
		}

		return obj;
	}

	T CreatePoolObject<T>(string bundleName, string objectName, bool activeObject) where T : UnityEngine.Object
	{
		T obj = null;

		// An empty bundle name means a Resources asset, which is instantiated fresh and never
		// pooled.
		if(string.IsNullOrEmpty(bundleName))
		{
			// 간혹 번들이 아닌 로컬 리소스를 사용하기 때문에 번들 이름이 없을 수도 있다.
			var objLocal = Resources.Load<T> (objectName);
			if(objLocal != null)
			{
				obj = GameObject.Instantiate (objLocal);
			}
		}
		else
		{
			// The pool lookup lowercases the bundle name, while the fallback load below passes it
			// unchanged.
			var findPool = this.FindPoolInfo (GameObjectPool.PrefabInfo.GetObjectPath(bundleName.ToLower(), objectName));
			if(findPool != null)
			{
				var poolItem = findPool.Pop (activeObject);

				if(poolItem != null)
				{
					GameObject objGo = poolItem.gameObject;
					if(objGo != null)
					{
						// When T is GameObject the cast succeeds; otherwise the component of type
						// T on the instance is used.
						obj = objGo as T;
						if(obj == null)
						{
							obj = objGo.GetComponent<T> ();
						}
					}
				}
			}

			// With no pool or no usable item, instantiates straight from the bundle; the result
			// carries no GameObjectPoolItem, so DestroyPoolObject will destroy it rather than pool
			// it.
			if(obj == null)
			{
				var objBundle = AssetBundleManager.instance.LoadFrom<T> (bundleName, objectName, true);
				if(objBundle != null)
				{
					obj = GameObject.Instantiate (objBundle);
				}
			}
		}

		return obj;
	}

	public void DestroyPoolObject(GameObject obj)
	{
		if(obj == null)
		{
			return;
		}

		if(this.usePool == false)
		{
			GameObject.Destroy (obj);
			return;
		}

		// Only instances made by a pool's Create carry GameObjectPoolItem, and its stored path
		// selects the pool to return to.
		var poolItem = obj.GetComponent<GameObjectPoolItem> ();
		if(poolItem != null)
		{
			var objPool = this.FindPoolInfo (poolItem.objectPath);
			objPool.Push (poolItem);
		}
		else
		{
			GameObject.Destroy (obj);
		}
	}

	/// <summary>
	/// Returns null when no pool has that path.
	/// </summary>
	ObjectPool FindPoolInfo(string objPath)
	{
		ObjectPool objPool = null;
		this.pools.TryGetValue (objPath, out objPool);
		return objPool;
	}

	void OnLoadAssetBundleFile(string bundleName)
	{
	}

	/// <summary>
	/// Looks pools up by the unloaded bundle's name and, on a match, destroys that pool's idle
	/// items and drops the pool.
	/// </summary>
	void OnUnloadAssetBundleFile(string bundleName)
	{
		ObjectPool pool = null;
		if(this.pools.TryGetValue (bundleName, out pool))
		{
			pool.Clear ();
			this.pools.Remove (bundleName);

			TLog.Log ("GameObjectPool> remove object pool: ", bundleName);
		}
	}

	/// <summary>
	/// A delegate already in the list, by delegate equality, is ignored.
	/// </summary>
	public void RegisterCollectObjectAction(Action action)
	{
		if(this.collectObjectActions.Contains(action) == false)
		{
			this.collectObjectActions.Add (action);
		}
	}

	/// <summary>
	/// Each callback runs once in registration order, with null entries skipped; the list is then
	/// emptied, so callbacks must register again to run again.
	/// </summary>
	public void CollectObjects()
	{
		foreach(var action in this.collectObjectActions)
		{
			if(action != null)
			{
				action ();
			}
		}
		this.collectObjectActions.Clear ();
	}
}
