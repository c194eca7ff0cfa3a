/*
 * Keeps one push connection alive while handlers are subscribed and routes push notifications to
 * them by channel. Subscribe opens the connection through the base class, whose retry loop runs
 * DoOpen: fetch a login token over the HTTP API, open the socket at the returned uri, send a login
 * request, then mark the client connected. Unsubscribing the last handler schedules a short
 * delayed close, and a new subscription cancels it. The static ready flag is sent with login and
 * again whenever it changes while connected.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Logger = Zenletia.Support.Logger;

public class PushClient : WebSocketClient<PushServerMessage>
{
	/// <summary>
	/// One registration. Handlers on the same channel run in descending priority, and a handler
	/// that returns false stops the later ones for that notification.
	/// </summary>
	private class PushSubscriber
	{
		internal string channel;
		internal PushHandler handler;
		internal int priority;
	}

	/// <summary>
	/// Return true to let lower-priority subscribers of the channel also see the notification;
	/// return false to end dispatch.
	/// </summary>
	public delegate bool PushHandler(string channel, PushNotificationContent content);

	public const string MATCH_CHANNEL_NAME = "match";

	/// <summary>
	/// Seconds DoOpen waits for the push token API before abandoning the attempt. The base retry
	/// loop then backs off and tries again.
	/// </summary>
	public static float ConnectTimeout = 5.0f;

	private const string PROTOCOL_VERSION = "1.0.0";

	private const string OBJECT_NAME = "_PushClient";

	/// <summary>
	/// Seconds between the last unsubscribe and the actual close. A Subscribe in that window stops
	/// the pending close.
	/// </summary>
	private const float CLOSE_DELAY = 0.1f;

	private List<PushSubscriber> subscribers = new List<PushSubscriber>();

	private static PushClient _instance;

	/// <summary>
	/// Finds an existing PushClient in the scene, or else creates a GameObject hosting one, so
	/// Subscribe always has an instance to use.
	/// </summary>
	public static PushClient instance
	{
		get
		{
			if (null == _instance)
			{
				_instance = UnityEngine.Object.FindObjectOfType(typeof(PushClient)) as PushClient;

				if (null == _instance)
				{
					_instance = new GameObject(OBJECT_NAME).AddComponent<PushClient>();
				}
			}

			return _instance;
		}
	}

	public static void Subscribe(string channel, PushHandler handler, int priority = 0)
	{
		instance.InternalSubscribe(channel, handler, priority);
	}

	/// <summary>
	/// Uses _instance rather than instance, so unsubscribing never creates a client just to remove
	/// a handler.
	/// </summary>
	public static void Unsubscribe(PushHandler handler)
	{
		if (null != _instance)
		{
			_instance.InternalUnsubscribe(handler);
		}
	}

	public static Hashtable AcceptInvitationParam(string matchKey)
	{
		Hashtable paramAccept = new Hashtable();
		paramAccept.Add("matchKey", matchKey);
		return paramAccept;
	}

	public static Hashtable DenyInvitationParam(string matchKey, string reason)
	{
		Hashtable paramDeny = new Hashtable();
		paramDeny.Add("matchKey", matchKey);
		paramDeny.Add("reason", reason);
		return paramDeny;
	}

	private bool ready;

	/// <summary>
	/// The getter reports false when no client exists. The setter acts only on a change: true with
	/// no client creates one, and false with no client does nothing. SendReady sends only while
	/// connected; otherwise the value goes out with the login parameters.
	/// </summary>
	public static bool isReady
	{
		get {
			if (_instance == null)
			{
				return false;
			}

			return _instance.ready;
		}
		set {
			if (_instance == null)
			{
				if (value)
				{
					instance.ready = value;
					instance.SendReady();
				}
			}
			else if (_instance.ready != value)
			{
				_instance.ready = value;
				_instance.SendReady();
			}
		}
	}

	/// <summary>
	/// Read from LocalInfo on each access and sent with the login request.
	/// </summary>
	private string mid
	{
		get {
			return LocalInfo.instance.User.mid;
		}
	}

	/// <summary>
	/// Keeps a single component: any second PushClient destroys itself on wake.
	/// </summary>
	private void Awake()
	{
		if (null == _instance)
		{
			_instance = this;
		}

		if (_instance != this)
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Clears the singleton slot first, so a later instance access builds a fresh client, then
	/// closes the connection.
	/// </summary>
	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}

		Close();
	}

	private void InternalSubscribe(string channel, PushHandler handler, int priority = 0)
	{
		if (null == handler)
		{
			return;
		}

		// Adds, then sorts by descending priority. For example, priorities 0, 5, 0 end up as 5, 0,
		// 0. List.Sort is unstable, so equal priorities keep no guaranteed order.
		subscribers.Add(new PushSubscriber() { channel = channel, handler = handler, priority = priority });
		subscribers.Sort ((PushSubscriber s1, PushSubscriber s2) => s2.priority.CompareTo (s1.priority));

		// Cancels any close scheduled by an earlier last unsubscribe.
		StopCoroutine("DelayedClose");

		// Opens only when fully closed. While connecting or open, the new subscriber simply joins.
		if (readyState == CLOSED)
		{
			Open();
		}
	}

	private void InternalUnsubscribe(PushHandler handler)
	{
		// Removes every registration of this handler across all channels.
		subscribers.RemoveAll(o => o.handler == handler);
		if (subscribers.Count == 0)
		{
			StopCoroutine("DelayedClose");
			// Stopping first leaves only one pending close after repeated unsubscribes.
			StartCoroutine("DelayedClose", CLOSE_DELAY);
		}
	}

	private void SendReady()
	{
		if (!isClientReady)
		{
			return;
		}

		Hashtable ready = new Hashtable();
		ready.Add("ready", this.ready);

		// The empty callback still registers the request, so a missing reply hits the base
		// response timeout and a reconnect.
		Send("setReady", ready, (PushServerMessage res) => {
		});
	}

	/// <summary>
	/// Open and Close both stop a reconnect scheduled by OnDuplicatedUser, so it cannot fire on top
	/// of a manual open or after a close.
	/// </summary>
	protected override void Open()
	{
		StopCoroutine("ReconnectAfter");
		base.Open();
	}

	protected override void Close()
	{
		base.Close();
		StopCoroutine("ReconnectAfter");
	}

	/// <summary>
	/// One connection attempt. Every early yield break leaves readyState at CONNECTING, so the base
	/// loop releases the socket and retries after a backoff. Only SetConnected at the end stops the
	/// retries.
	/// </summary>
	protected override IEnumerator DoOpen()
	{
		bool done = false;
		Result result = null;

		Action<Result> onGetPushTokenSuccess = (Result res) =>
		{		
			done = true;
			result = res;
			Logger.Debug("--- push login token succeeded.\n\turi=" + result.pushLoginToken.uri);
		};

		Action<ApiErrorType> onGetPushTokenError = (ApiErrorType err) =>
		{
			done = true;
			Logger.Error("--- push login token failed. - " + err);
		};

		Logger.Debug("--- begin request push login token");

		float apiStartTime = Time.realtimeSinceStartup;
		ApiRequest.PushToken().Call(onGetPushTokenSuccess, onGetPushTokenError);
		// Polls once per frame using real time, so the timeout is measured in real seconds. A
		// callback that arrives after the timeout only sets locals of this abandoned attempt.
		while (!done)
		{
			float elapsed = Time.realtimeSinceStartup - apiStartTime;
			if (ConnectTimeout <= elapsed)
			{
				Logger.Debug("--- push login token timed out : elapsed=" + elapsed.ToString("0.00"));
				yield break;
			}
			yield return null;
		}

		Logger.Debug("--- end request push login token");

		// Null here means the error callback fired.
		if (result == null)
		{
			yield break;
		}

		Logger.Debug("--- begin connect to push server");

		OpenWebSocket(result.pushLoginToken.uri);
		// OnWebSocketOpen sets the state to OPEN. An error while connecting releases the socket
		// and sets it to CLOSED.
		while (readyStateWebSocket == CONNECTING)
		{
			yield return null;
		}

		Logger.Debug("--- end connect to push server - " + readyStateWebSocket);

		if (readyStateWebSocket != OPEN)
		{
			yield break;
		}

		PushServerMessage loginRes = null;
		Logger.Debug("--- begin login to push server");
		Hashtable param = new Hashtable();
		param.Add("version", PROTOCOL_VERSION);
		param.Add("mid", mid);
		param.Add("token", result.pushLoginToken.token);
		// The current ready flag rides along with login, covering changes made while SendReady had
		// no connection to send on.
		param.Add("ready", ready);

		Send("login", param, (PushServerMessage res) => {
			loginRes = res;
		});

		// Ends on the real reply, or on the failure replies that Send (code 400) and a socket
		// release (code 401) deliver to the callback.
		while (loginRes == null)
		{
			yield return null;
		}

		Logger.Debug("--- end login to push server");

		if (!loginRes.isSuccess)
		{
			yield break;
		}

		Logger.Debug("--- success login to push server");

		// A positive server interval replaces the default 10-second ping interval.
		if (loginRes.result != null && loginRes.result.pingInterval > 0)
		{
			pingInterval = (float)loginRes.result.pingInterval;
		}

		SetConnected();
	}

	IEnumerator DelayedClose(float delay)
	{
		yield return new WaitForSeconds(delay);
		Close();
	}

	IEnumerator ReconnectAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		Open();
	}

	/// <summary>
	/// Closes, then reopens after reconnectAfter seconds if the server gave a positive value.
	/// Otherwise the client stays closed until the next Subscribe.
	/// </summary>
	private void OnDuplicatedUser(PushServerMessage notification)
	{
		Close();
		if (notification.param != null && notification.param.reconnectAfter > 0)
		{
			StartCoroutine("ReconnectAfter", notification.param.reconnectAfter);
		}
	}

	private void OnPush(PushServerMessage notification)
	{
		string channel = notification.pushChannel;
		PushNotificationContent content = notification.pushContent;

		// 対戦招待が来た時点で読み込み準備が出来ていない場合は無条件で拒否を返す
		if (content.onMatchInvitationArrive != null)
		{
			MatchInvitation matchInvitation = content.onMatchInvitationArrive;
			// When not ready, the invitation is declined with reason "not ready" and no subscriber
			// sees this notification.
			if (!isReady)
			{
				ApiRequest.DenyInvitation(DenyInvitationParam(matchInvitation.matchKey, "not ready")).Call();
				Logger.Debug("--- onMatchInvitationArrive : " + JsonMapper.ToJson(matchInvitation));
				return;
			}
		}

		// Walks subscribers in priority order. Only those on the notification's channel receive
		// it.
		foreach (PushSubscriber s in subscribers)
		{
			if (channel != s.channel)
			{
				continue;
			}

			if (!s.handler(channel, content))
			{
				break;
			}
		}
	}
}
