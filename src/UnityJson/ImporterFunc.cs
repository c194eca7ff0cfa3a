/*
 * Converter delegates: a public generic form from TJson to TValue, and an internal
 * object-to-object form.
 */
namespace UnityJson
{
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
	internal delegate object ImporterFunc(object input);
}
