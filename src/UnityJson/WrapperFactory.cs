/*
 * A delegate with no parameters that returns an IJsonWrapper.
 */
namespace UnityJson
{
	public delegate IJsonWrapper WrapperFactory();
}
