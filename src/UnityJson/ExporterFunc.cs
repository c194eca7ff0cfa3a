/*
 * Delegates that take a value and a JsonWriter and return nothing: a public generic form and an
 * internal form typed as object.
 */
namespace UnityJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
