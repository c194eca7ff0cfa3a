namespace UnityJson
{
	/// <summary>
	/// The fork's JSON node interface is the package's.
	/// </summary>
	public interface IJsonWrapper : LitJson.IJsonWrapper
	{
	}
}
