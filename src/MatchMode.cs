using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// The lobby's way into a match: a mode owns one MatchClient at a time, takes the match channel of
/// the push client while it needs pushes, and tells the lobby's listeners of the match's states.
/// Subclasses decide how the join token is got and what the pushes and errors mean.
/// </summary>
public abstract class MatchMode : MonoBehaviour {
	private bool subscribed;

	public MatchClient client { get; private set; }
	public Match match { get { return client == null ? null : client.match; } }
	public MatchState matchState { get { return client == null ? null : client.matchState; } }

	protected virtual bool isPushRequired { get { return false; } }

	private void Start() {
		UpdatePushSubscription();
	}

	private void OnDestroy() {
		if (subscribed) {
			PushClient.Unsubscribe(OnMatchPush);
			subscribed = false;
		}
		DestroyClient();
	}

	/// <summary>
	/// Takes or drops the match channel as isPushRequired now says.
	/// </summary>
	private void UpdatePushSubscription() {
		if (isPushRequired && !subscribed) {
			PushClient.Subscribe(PushClient.MATCH_CHANNEL_NAME, OnMatchPush);
			subscribed = true;
		} else if (!isPushRequired && subscribed) {
			PushClient.Unsubscribe(OnMatchPush);
			subscribed = false;
		}
	}

	protected void CreateClient(Func<ApiRequest> tokenApiFunc, bool reuseToken) {
		DestroyClient();
		UpdatePushSubscription();
		client = MatchClient.Create();
		client.SetTokenApiCreator(tokenApiFunc, reuseToken);
		client.onReadyStateChange += OnReadyStateChange;
		client.onMatchStateChange += OnClientMatchStateChange;
		client.onError += OnError;
		client.onDuplicatedUser += OnDuplicatedUser;
		client.Join();
	}

	protected void DestroyClient() {
		MatchClient old = ReleaseClient();
		if (old != null) {
			old.Leave();
			Destroy(old);
		}
	}

	/// <summary>
	/// Hands the client over (to the room of the game scene): the mode forgets it without closing it.
	/// </summary>
	internal MatchClient ReleaseClient() {
		MatchClient old = client;
		if (old != null) {
			old.onReadyStateChange -= OnReadyStateChange;
			old.onMatchStateChange -= OnClientMatchStateChange;
			old.onError -= OnError;
			old.onDuplicatedUser -= OnDuplicatedUser;
			client = null;
		}
		return old;
	}

	private void OnClientMatchStateChange(bool codeChange) {
		MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
			l.OnMatchStateChange(this);
		});
		if (!codeChange || matchState == null) {
			return;
		}
		switch (matchState.code) {
		case MatchStateCode.READY0:
		case MatchStateCode.READY1:
		case MatchStateCode.PLAYING:
			MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
				l.OnMatchEstablish();
			});
			break;
		case MatchStateCode.CANCELED:
			MatchLobby.instance.ForEachListener(delegate (IMatchLobbyListener l) {
				l.OnMatchCancel();
			});
			break;
		}
	}

	protected virtual void OnReadyStateChange() {
	}

	/// <summary>
	/// A push on the match channel; false stops it reaching lower-priority subscribers.
	/// </summary>
	protected virtual bool OnMatchPush(string channel, PushNotificationContent content) {
		return true;
	}

	protected abstract void OnError(MatchClientErrorType type, int code, string msg);

	protected abstract void OnDuplicatedUser();
}
