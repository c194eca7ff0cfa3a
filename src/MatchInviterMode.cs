/*
 * Handles the inviting side: Invite stores the difficulty and invitee, then the base class creates
 * a client whose token comes from a create-match request. Once the client reports ready, the
 * invitation is sent for the client's match key; an API failure clears the flag so a later
 * ready-state change sends it again. A deny push for the same match key destroys the client and
 * tells lobby listeners.
 */
using System.Collections;
using LitJson;
using Zenletia.Model;
using Zenletia.Support;

public class MatchInviterMode : MatchMode {
	private bool invited;

	public MatchInviterMode() {
	}

	public string inviteeMid { get; private set; }
	public MatchDifficulty difficulty { get; private set; }

	protected override bool isPushRequired { get { return true; } }

	// factory
	private static Hashtable CreateMatchParam(MatchDifficulty difficulty) {
		var param = new Hashtable();
		// The difficulty is sent as its enum name in lower case.
		param.Add("difficulty", difficulty.ToString().ToLower());
		return param;
	}

	private static Hashtable InviteMatchParam(string matchKey, string inviteeMid) {
		var param = new Hashtable();
		param.Add("matchKey", matchKey);
		param.Add("inviteeMid", inviteeMid);
		return param;
	}

	// interfaces
	public bool Invite(MatchDifficulty difficulty, string inviteeMid) {
		// inviteeMid is never cleared here, so each instance accepts one Invite.
		if (this.inviteeMid == null) {
			this.difficulty = difficulty;
			this.inviteeMid = inviteeMid;
			CreateClient(CreateTokenApiRequest, true);
			return true;
		} else {
			return false;
		}
	}

	// privates
	private ApiRequest CreateTokenApiRequest() {
		return ApiRequest.CreateMatch(CreateMatchParam(difficulty));
	}

	protected override void OnReadyStateChange() {
		if (client.isClientReady && !invited) {
			invited = true;
			// Captured before the call so both callbacks report the key the invitation was sent
			// for.
			string matchKey = client.matchKey;
			ApiRequest.InviteMatch(InviteMatchParam(matchKey, inviteeMid)).Call(
				delegate (Result result) {
					MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
						l.OnInvitationSuccess(matchKey, result);
					});
				},
				delegate (ApiErrorType errType) {
					invited = false;
					MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
						l.OnInvitationError(matchKey, errType);
					});
				}
			);
		}
	}

	protected override bool OnMatchPush(string channel, PushNotificationContent content) {
		if (content.onMatchInvitationDeny != null) {
			MatchInvitation invitation = content.onMatchInvitationDeny;
			Logger.Debug("--- onMatchInvitationDeny : " + JsonMapper.ToJson(invitation));
			// Denies for other matches are consumed but otherwise ignored.
			if (client != null && client.matchKey == invitation.matchKey) {
				DestroyClient();
				MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
					l.OnInvitationDeny(invitation);
				});
			}
			return false;
		} else {
			return true;
		}
	}
	protected override void OnError(MatchClientErrorType type, int code, string msg) {
		MatchLobby.instance.OnError(code, msg);
	}

	protected override void OnDuplicatedUser() {
		MatchLobby.instance.OnDuplicatedUser();
	}
}
