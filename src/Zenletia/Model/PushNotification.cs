/*
 * Pairs a channel string with its PushNotificationContent.
 */
namespace Zenletia.Model
{
	public class PushNotification
	{
		public string channel;

		public PushNotificationContent content;
	}
}
