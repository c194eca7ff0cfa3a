/*
 * Holds a pong string and match invitation arrive, deny and cancel entries.
 */
namespace Zenletia.Model
{
	public class PushNotificationContent
	{
		public string pong;

		public MatchInvitation onMatchInvitationArrive;

		public MatchInvitation onMatchInvitationDeny;

		public string onMatchInvitationCancel;
	}
}
