/*
 * Queues requests to load single objects from asset bundles and serves them strictly one at a time
 * on a coroutine run by the MonoBehaviour given to Initialize. Load appends a request and starts
 * the coroutine if none is running. The coroutine takes the head of the queue, gets its bundle
 * through IGetAssetBundle, and starts an asynchronous load; that load's callback delivers the
 * object and pops the head. Cancellations that arrive while the coroutine runs are parked in two
 * removal lists and applied only inside that callback, so the head entry is not disturbed
 * mid-load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.Support.Bundle
{
	///===================================================================
	internal class BundleFileAsyncLoader
	{
		#region Private Types
		/// <summary>
		/// Implemented by BundleFileLoader, which returns a bundle already in memory or loads it
		/// from disk. It returns null when the bundle file is absent.
		/// </summary>
		public interface IGetAssetBundle
		{
			AssetFile GetAssetBundle( string bundleName, bool printLog );
		}

		/// <summary>
		/// One queued request. Its type and onEnd are null for entries that only mark a pending
		/// cancellation in asyncRemoveFiles.
		/// </summary>
		private class AsyncLoadInfo
		{
			public string bundleName;
			public string objectName;
			public Type type;
			public Action<UnityEngine.Object> onEnd;

			public AsyncLoadInfo( string bundleName, string objectName, Type type, Action<UnityEngine.Object> onEnd )
			{
				this.bundleName = bundleName;
				this.objectName = objectName;
				this.type = type;
				this.onEnd = onEnd;
			}
		}
		#endregion


		#region Private Variables
		private MonoBehaviour monoBehaviour;
		private IGetAssetBundle getAssetBundler;

		/// <summary>
		/// Set when the coroutine is started and cleared when it drains the queue. Load and the
		/// Remove methods test it to decide whether cancellations must be deferred.
		/// </summary>
		private Coroutine loadAsyncFileCoroutine;
		private List<AsyncLoadInfo> asyncLoadFiles = new List<AsyncLoadInfo>();
		private List<AsyncLoadInfo> asyncRemoveFiles = new List<AsyncLoadInfo>();
		private List<string> asyncRemoveBundleFiles = new List<string>();
		/// <summary>
		/// True while the head entry's asynchronous load is outstanding. The coroutine waits a
		/// frame at a time until the load callback clears it.
		/// </summary>
		private bool isFileLoading;
		#endregion

		#region PUBLIC METHOD
		public void Initialize( MonoBehaviour monoBehaviour, IGetAssetBundle getAssetBundler )
		{
			this.monoBehaviour = monoBehaviour;
			this.getAssetBundler = getAssetBundler;
		}

		/// <summary>
		/// The wrapper adapts the untyped result to T: first a direct cast, then, if that fails and
		/// the object is a GameObject, the component of type T on it. For example, requesting a
		/// component type whose asset is a prefab yields that prefab's component, or null if it has
		/// none.
		/// </summary>
		public void Load<T>( string assetBundleName, string objectName, Action<T> onEnd ) where T : UnityEngine.Object
		{
			this.asyncLoadFiles.Add(new AsyncLoadInfo(
				assetBundleName, 
				objectName, 
				typeof(T),
				(o) =>
				{
					if( onEnd == null )
						return;

					T outputResObj = o as T;
					if( outputResObj == null )
					{
						GameObject gameObj = o as GameObject;
						if( gameObj != null )
						{
							Component comp = gameObj.GetComponent( typeof(T) );
							outputResObj = comp as T;
						}
					}
					
					onEnd(outputResObj);
				}
			));

			if( this.loadAsyncFileCoroutine == null )
			{
				// The busy flag is reset before a fresh coroutine starts, since no load is tracked
				// when none is running.
				this.isFileLoading = false;
				this.loadAsyncFileCoroutine = monoBehaviour.StartCoroutine(StartToLoadAssetAsync());
			}
		}

		private IEnumerator StartToLoadAssetAsync()
		{
			while( this.asyncLoadFiles.Count > 0 )
			{
				// 한번에 하나만 로딩 처리가능..
				if( this.isFileLoading )
				{
					yield return null;
					continue;
				}

				// load Target Asset
				AsyncLoadInfo info = this.asyncLoadFiles[0];
				
				// A missing bundle drops the request without calling its onEnd and moves to the
				// next one without yielding.
				AssetFile assetBundle = this.getAssetBundler.GetAssetBundle(info.bundleName, true);
				if( assetBundle == null )
				{
					TLog.LogWarning("fail to get asset bundle: ", info.bundleName);
					this.asyncLoadFiles.RemoveAt(0);
					continue;
				}

				this.isFileLoading = true;
				// The callback treats the head of asyncLoadFiles as this request, which is why
				// removals are deferred while the coroutine runs.
				assetBundle.LoadAssetAsync<UnityEngine.Object>(monoBehaviour, info.objectName, (obj) => 
					{
						this.isFileLoading = false;

						// If this request, or its whole bundle, was cancelled during the load, the
						// matching queued entry is removed without calling onEnd. Otherwise onEnd
						// gets the object (a null object only logs a warning), and the head is
						// popped.
						if( RemoveAsyncLoadFileIfExistInList(info.bundleName, info.objectName, true) == false &&
							RemoveAsyncBundleLoadFilesIfExistInList(info.bundleName, true) == false )
						{
							if( obj == null )
							{
								TLog.LogWarningFormat("fail to get load asset {0} in bundle {1}", info.objectName, info.bundleName);
							}
							else
							{
								if( info.onEnd != null )
								{
									info.onEnd(obj);
								}
							}
							
							this.asyncLoadFiles.RemoveAt(0);
						}


						// Applies the deferred cancellations now that no load is in flight. Both
						// lists are cleared, so each cancellation is applied once.
						foreach( AsyncLoadInfo rmInfo in this.asyncRemoveFiles )
						{
							RemoveAsyncLoadFileIfExistInList(rmInfo.bundleName, rmInfo.objectName, false);
						}
						this.asyncRemoveFiles.Clear();

						foreach( string bundleName in this.asyncRemoveBundleFiles )
						{
							RemoveAsyncBundleLoadFilesIfExistInList(bundleName, false);
						}
						this.asyncRemoveBundleFiles.Clear();
					}, info.type);
			}

			this.loadAsyncFileCoroutine = null;
			yield break;
		}

		/// <summary>
		/// With no coroutine running, the bundle's requests are removed at once. While one runs,
		/// the bundle name is recorded once, and only if a request for it is still queued.
		/// </summary>
		public void RemoveAsyncLoadBundleFiles( string assetBundleName )
		{
			// 로딩 중일 때는 지우지 않고 지울 목록에 추가만 해주자..
			if( this.loadAsyncFileCoroutine != null )
			{
				if( this.asyncRemoveBundleFiles.Contains(assetBundleName) == false )
				{
					if( asyncLoadFiles.Find(i => i.bundleName == assetBundleName) != null )
						this.asyncRemoveBundleFiles.Add(assetBundleName);
				}
			}
			else
			{
				RemoveAsyncBundleLoadFilesIfExistInList(assetBundleName, false);
			}
		}

		public void RemoveAsyncLoadFile( string assetBundleName, string objectName )
		{
			// 로딩 중일 때는 지우지 않고 지울 목록에 추가만 해주자..
			if( this.loadAsyncFileCoroutine != null )
			{
				// Unlike the bundle list, this list can collect duplicate entries for the same
				// object.
				if( asyncLoadFiles.Find(i => i.bundleName == assetBundleName && i.objectName == objectName) != null )
					this.asyncRemoveFiles.Add(new AsyncLoadInfo(assetBundleName, objectName, null, null));
			}
			else
			{
				RemoveAsyncLoadFileIfExistInList(assetBundleName, objectName, false);
			}
		}
		#endregion


		#region PRIVATE METHOD
		/// <summary>
		/// With checkRemoveList true, removal happens only if a matching cancellation is recorded.
		/// Only the first matching queued request is removed, and the return value tells whether
		/// one was.
		/// </summary>
		private bool RemoveAsyncLoadFileIfExistInList( string assetBundleName, string objectName, bool checkRemoveList )
		{
			if( checkRemoveList )
			{
				if( this.asyncRemoveFiles.Find(i => i.bundleName == assetBundleName && i.objectName == objectName) == null)
				{
					return false;
				}
			}

			int index = this.asyncLoadFiles.FindIndex(i => i.bundleName == assetBundleName && i.objectName == objectName);
			if( index >= 0 )
			{
				this.asyncLoadFiles.RemoveAt(index);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Removes every queued request for the bundle, gated the same way on
		/// asyncRemoveBundleFiles. Returns true if any request was removed.
		/// </summary>
		private bool RemoveAsyncBundleLoadFilesIfExistInList( string assetBundleName, bool checkRemoveList )
		{
			if( checkRemoveList )
			{
				if( this.asyncRemoveBundleFiles.Contains(assetBundleName) == false )
				{
					return false;
				}
			}

			List<AsyncLoadInfo> files = this.asyncLoadFiles.FindAll(i => i.bundleName == assetBundleName);
			if( files != null && files.Count > 0 )
			{
				foreach( AsyncLoadInfo file in files )
				{
					this.asyncLoadFiles.Remove(file);
				}
				return true;
			}

			return false;
		}
		#endregion
	}
}
