/*
 * Four log levels from NONE to DEBUG, numbered 0 to 3 in order.
 */
namespace Zenletia.Support
{
	public enum LogLevel
	{
		NONE,
		ERROR,
		WARN,
		DEBUG
	}
}
