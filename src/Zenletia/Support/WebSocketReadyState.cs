namespace Zenletia.Support
{
	/// <summary>
	/// Ready state of a web socket, compared with its numeric value.
	/// </summary>
	public enum WebSocketReadyState
	{
		CONNECTING,
		OPEN
	}
}
