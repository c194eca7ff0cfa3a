using System.Text;

namespace UnityJson
{
	/// <summary>
	/// The fork's writer is the package's: it writes into the given StringBuilder.
	/// </summary>
	public class JsonWriter : LitJson.JsonWriter
	{
		public JsonWriter(StringBuilder sb) : base(sb)
		{
		}
	}
}
