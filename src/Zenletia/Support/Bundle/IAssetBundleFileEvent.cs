/*
 * A callback contract with two methods, each given a bundle name, for loaded and unloaded
 * notifications.
 */
namespace Zenletia.Support.Bundle
{
	internal interface IAssetBundleFileEvent
	{
		void OnAssetBundleFileLoaded(string bundleName);

		void OnAssetBundleFileUnloaded(string bundleName);
	}
}
