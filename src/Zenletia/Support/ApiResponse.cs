using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// One reply of the game server: the code (ApiErrorType.SUCCESS or an error), its message and
	/// the result that the call fills.
	/// </summary>
	public class ApiResponse
	{
		public int code;
		public string msg;
		public Result result;
	}
}
