/*
 * Handles the invited side of a match: push notifications bring an invitation or its cancellation,
 * the player accepts or denies it, or asks to rematch the last match. A new invitation is held
 * only when none is held and PushClient is ready; one arriving with a different match key is
 * denied as busy. AutoDeny denies the held invitation with timeout after its timeout seconds
 * unless Accept, Deny or a cancel stops it first. Accept and Rematch create the client through the
 * base class with CreateTokenApiRequest as the token source.
 */
using System.Collections;
using LitJson;
using Zenletia.Model;
using Zenletia.Support;

public class MatchInviteeMode : MatchMode {
	private bool rematch;

	public MatchInviteeMode() {
	}

	public MatchInvitation invitation { get; private set; }
	/// <summary>
	/// No push is needed while waiting on a rematch.
	/// </summary>
	protected override bool isPushRequired { get { return !rematch; } }

	/// <summary>
	/// Returns false for an arrival or cancel notification and true for anything else or in rematch
	/// mode.
	/// </summary>
	protected override bool OnMatchPush(string channel, PushNotificationContent content) {
		if (rematch) {
			return true;
		} else if (content.onMatchInvitationArrive != null) {
			MatchInvitation invitation = content.onMatchInvitationArrive;
			Logger.Debug("--- onMatchInvitationArrive : " + JsonMapper.ToJson(invitation));
			if (this.invitation == null && PushClient.isReady) {
				this.invitation = invitation;
				StartCoroutine("AutoDeny", invitation);
				MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
					l.OnInvitationArrive(invitation);
				});
			} else {
				if (this.invitation.matchKey != invitation.matchKey) {
					Logger.Debug("--- deny invitation : " + JsonMapper.ToJson(invitation));
					ApiRequest.DenyInvitation(PushClient.DenyInvitationParam(invitation.matchKey, "busy")).Call();
				}
			}
			return false;
		} else if (content.onMatchInvitationCancel != null) {
			string matchKey = content.onMatchInvitationCancel;
			Logger.Debug("--- onMatchInvitationCancel : " + matchKey);
			// Ignored unless the cancel matches the held invitation's key.
			if (invitation != null && invitation.matchKey == matchKey) {
				Logger.Debug("--- cancel invitation : " + matchKey);
				StopCoroutine("AutoDeny");
				DestroyClient();
				invitation = null;
				MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
					l.OnInvitationCancel(matchKey);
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

	// corutines
	private IEnumerator AutoDeny(MatchInvitation invitation) {
		yield return new UnityEngine.WaitForSeconds((float)invitation.timeout);
		// Reference comparison ensures the invitation that started this wait is still the one
		// held.
		if (this.invitation == invitation) {
			ApiRequest.DenyInvitation(PushClient.DenyInvitationParam(invitation.matchKey, "timeout")).Call();
			DestroyClient();
			string matchKey = invitation.matchKey;
			this.invitation = null;
			MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
				l.OnInvitationCancel(matchKey);
			});
		}
	}

	/// <summary>
	/// In rematch mode the token comes from a rematch request on the last match's key, otherwise
	/// from accepting the held invitation.
	/// </summary>
	private ApiRequest CreateTokenApiRequest() {
		if (rematch) {
			var matchParam = new Hashtable();
			matchParam.Add("matchKey", MatchRoom.lastMatch.matchKey);
			return ApiRequest.Rematch(matchParam);
		}
		return ApiRequest.AcceptInvitation(PushClient.AcceptInvitationParam(invitation.matchKey));
	}

	// interfaces
	public bool Accept() {
		// The accepted flag stops a second Accept, and Deny after Accept.
		if (invitation != null && !invitation.accepted) {
			StopCoroutine("AutoDeny");
			invitation.accepted = true;
			CreateClient(CreateTokenApiRequest, true);
			return true;
		}
		return false;
	}

	public bool Deny() {
		if (invitation != null && !invitation.accepted) {
			ApiRequest.DenyInvitation(PushClient.DenyInvitationParam(invitation.matchKey, "deny")).Call();
			StopCoroutine("AutoDeny");
			invitation = null;
			return true;
		} else {
			return false;
		}
	}
	
	public bool Rematch() {
		if (MatchRoom.lastMatch != null) {
			rematch = true;
			CreateClient(CreateTokenApiRequest, true);
			return true;
		}
		return false;
	}
}
