/*
 * Common fields of each WebSocket message. A non-empty method marks a server notification,
 * otherwise the message is a response, and code 200 marks success.
 */
using LitJson;
using Debug = UnityEngine.Debug;

public abstract class BaseWebSocketMessage
{
	public const int RESULT_CODE_SUCCESS = 200;

	public string method;
	public long id;
	public long time;
	public int code;
	public string msg;

	protected BaseWebSocketMessage()
	{
	}

	public bool isSuccess
	{
		get
		{
			return code == RESULT_CODE_SUCCESS;
		}
	}

	public bool isNotification
	{
		get
		{
			return !string.IsNullOrEmpty(method);
		}
	}
}
