using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// A message of the push server: the reply to "login" (result), a push on a channel, or a
	/// notice to reconnect later (param).
	/// </summary>
	public class PushServerMessage : BaseWebSocketMessage
	{
		public PushServerResult result;
		public PushServerParam param;
		public string pushChannel;
		public PushNotificationContent pushContent;

		public class PushServerResult
		{
			public double pingInterval;
		}

		public class PushServerParam
		{
			/// <summary>
			/// Seconds to wait before connecting again.
			/// </summary>
			public float reconnectAfter;
		}
	}
}
