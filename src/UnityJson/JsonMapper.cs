namespace UnityJson
{
	/// <summary>
	/// The fork's mapper is the package's: ToJson/ToObject come from LitJson.JsonMapper.
	/// </summary>
	public class JsonMapper : LitJson.JsonMapper
	{
	}
}
