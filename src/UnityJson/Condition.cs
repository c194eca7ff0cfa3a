/*
 * Five internal states with no explicit values, so they number 0 to 4 in declared order.
 */
namespace UnityJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
