namespace Zenletia.Model
{
	/// <summary>
	/// An asset bundle the server lists: its name, version and checksum (the file size the
	/// downloaded file must have).
	/// </summary>
	public class AssetBundleInfo
	{
		public string bundleName;
		public int version;
		public long checksum;
	}
}
