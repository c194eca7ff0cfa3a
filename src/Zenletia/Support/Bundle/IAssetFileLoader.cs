/*
 * Declares the asset bundle loader contract. Initialize receives a MonoBehaviour and an
 * IAssetBundleFileEvent sink. The other members cover preloading, listing expired bundle infos,
 * downloading, loading bundles and objects, cancelling pending callback loads, and releasing
 * bundles one at a time or all together.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Support.Bundle
{
	internal interface IAssetFileLoader
	{
		void Initialize(MonoBehaviour monoBehaviour, IAssetBundleFileEvent assetBundleFileEvent);

		void Clear();

		void PreloadFiles(Action onEnd);

		List<AssetBundleInfo> GetExpiredAssetBundleInfos();

		void SetAssetBundleInfos();

		/// <summary>
		/// The outcome comes back only through callbacks: a float for progress, the AssetBundleInfo
		/// on success, or an Exception on error.
		/// </summary>
		void DownloadAssetBundle(AssetBundleInfo assetBundleInfo, Action<float> progressCallback, Action<AssetBundleInfo> successCallback, Action<Exception> errorCallback);

		void LoadLevelSceneStart(string sceneName);

		void LoadLevelDone(string sceneName);

		bool LoadAssetBundle(string assetBundleName, bool printLog);

		/// <summary>
		/// T must derive from UnityEngine.Object, and the object is returned directly.
		/// LoadFileAsync instead passes its object to onEnd.
		/// </summary>
		T LoadFrom<T>(string assetBundleName, string objectName, bool printLog) where T : UnityEngine.Object;

		void LoadFileAsync<T>(string assetBundleName, string objectName, Action<T> onEnd) where T : UnityEngine.Object;

		void RemoveAsyncLoadBundleFiles(string assetBundleName);

		void RemoveAsyncLoadFile(string assetBundleName, string objectName);

		void ReleaseAssetBundle(string bundleName, bool unloadAllLoadedObjects);

		void ReleaseAllAssetBundle();

		List<string> GetLoadedAssetBundleNames();
	}
}
