/*
 * Three login states, None, Logining and Logined, numbered 0 to 2.
 */
namespace Zenletia.Support.SNS_
{
	public enum SnsState
	{
		None,
		Logining,
		Logined
	}
}
