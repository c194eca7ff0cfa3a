using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// What the match lobby tells its screens: the invitation's round trip, the mode and state of
	/// the match being made, and its errors.
	/// </summary>
	public interface IMatchLobbyListener
	{
		void OnInvitationSuccess(string matchKey, Result result);
		void OnInvitationError(string matchKey, ApiErrorType errorType);
		void OnInvitationArrive(MatchInvitation invitation);
		void OnInvitationDeny(MatchInvitation invitation);
		void OnInvitationCancel(string matchKey);
		void OnModeChange();
		void OnMatchStateChange(MatchMode matchMode);
		void OnMatchEstablish();
		void OnMatchCancel();
		void OnDuplicatedUser();
		void OnError(int code);
	}
}
