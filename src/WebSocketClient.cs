/*
 * Generic JSON request/response client over a BestHTTP WebSocket, driven by Unity coroutines and
 * Update. It tracks two states: readyStateWebSocket for the raw socket, and readyState for the
 * session, which a subclass's DoOpen moves to OPEN through SetConnected after its own handshake.
 * Send numbers each request and queues a handler that OnResponse resolves by id, while
 * notifications are dispatched by method name. Once connected, a ping loop keeps traffic flowing
 * and syncs a server clock offset. A response timeout, or a socket error or close while OPEN,
 * tears the connection down and reopens it with randomized exponential backoff.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using Zenletia.Support;

using Debug = UnityEngine.Debug;
using Logger = Zenletia.Support.Logger;
using BestHTTP.WebSocket;


public abstract class WebSocketClient<TMessage> : MonoBehaviour
where TMessage : BaseWebSocketMessage, new()
{
	/// <summary>
	/// State codes shared by readyState and readyStateWebSocket.
	/// </summary>
	public const ushort CONNECTING = 0;
	public const ushort OPEN = 1;
	public const ushort CLOSED = 2;

	private class WebSocketRequest
	{
		public string method;
		public long id;
		public long time;
		public Hashtable param;
	}

	/// <summary>
	/// Estimates the offset in milliseconds between server and local POSIX time, keeping the sample
	/// from the lowest round trip seen.
	/// </summary>
	private class TimeSync
	{
		private double delta = 0;
		/// <summary>
		/// Starts at float.MaxValue so the first ping sample is always accepted.
		/// </summary>
		private double minRtt = float.MaxValue;

		internal TimeSync()
		{
		}

		private static double LocalPosixTime()
		{
			return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		/// <summary>
		/// rtt is in seconds. Example: server time 1,000,000 ms and rtt 0.2 s give 1,000,100 ms as
		/// server time on arrival; if the local clock reads 999,600, delta becomes +500. Only an
		/// rtt smaller than every earlier one replaces the offset.
		/// </summary>
		internal void Update(long serverPosixTime, double rtt)
		{
			if (minRtt > rtt)
			{
				double serverPosixTimeAtReceived = rtt * 0.5 * 1000.0 + serverPosixTime;
				delta = serverPosixTimeAtReceived - LocalPosixTime();
				minRtt = rtt;
			}
		}

		/// <summary>
		/// If a message's server timestamp is ahead of the estimate, delta grows by the gap, so the
		/// estimate never trails a timestamp already received. A lead is never reduced. Example:
		/// estimate 5,000, message 5,030, diff -30, so delta grows by 30.
		/// </summary>
		internal void Adjust(long serverPosixTime)
		{
			long diff = PosixTime - serverPosixTime;
			bool slow = diff < 0;
			if (slow)
			{
				delta -= diff;
			}
		}

		public DateTime Now
		{
			get
			{
				return DateTime.Now.AddMilliseconds(delta);
			}
		}

		public DateTime UtcNow
		{
			get
			{
				return DateTime.UtcNow.AddMilliseconds(delta);
			}
		}

		public long PosixTime
		{
			get
			{
				return (long)(delta + LocalPosixTime());
			}
		}
	}

	/// <summary>
	/// A pending reply. requestTime and timeout are in realtimeSinceStartup seconds.
	/// </summary>
	private class ProcessingRequest
	{
		public long requestId;
		public float timeout;
		public float requestTime;
		public MessageHander responseHander;
		public bool log = true;
	}

	protected delegate void MessageHander(TMessage message);

	/* Constants for WebSocketClient */
	private const float BACKOFF_MULTIPLIER = 1.5f;
	/// <summary>
	/// Retry waits start at 0.5 s, grow 1.5 times each attempt and are jittered by ±50%; see
	/// InternalOpen.
	/// </summary>
	private const float BACKOFF_RANDOMIZATION_FACTOR = 0.5f;
	private const float BACKOFF_INITIAL_INTERVAL = 0.5f; // 500 ms
	private const float BACKOFF_MAX_INTERVAL = 20.0f; // 20 secs

	/// <summary>
	/// Milliseconds, given to BestHTTP's PingFrequency for protocol-level pings. This is separate
	/// from the application "ping" requests, which are timed by pingInterval in seconds.
	/// </summary>
	private const int WEBSOCKET_PING_INTERVAL = 10000;
	/// <summary>
	/// Pings sent back to back right after connecting, to gather round-trip samples for TimeSync
	/// quickly.
	/// </summary>
	private const int INITIAL_PING_COUNT = 5;
	private const float DEFAULT_PING_INTERVAL = 10.0f;

	/// <summary>
	/// Methods whose requests and replies are kept out of the debug log.
	/// </summary>
	private readonly List<string> LogDisabledMethods = new List<string>()
	{
		"ping",
	};
	private BestHTTP.WebSocket.WebSocket ws;
	private long lastRequestId = 0;
	private List<ProcessingRequest> requests = new List<ProcessingRequest>();
	private TimeSync time = new TimeSync();
	private float lastSentTime = 0.0f;
	/// <summary>
	/// Re-entrancy guard: releasing the socket runs response handlers, which may call Close again.
	/// </summary>
	private bool closing = false;

	/// <summary>
	/// Raised only when readyState actually changes value.
	/// </summary>
	public Action onReadyStateChange;

	protected WebSocketClient()
	{
		readyStateWebSocket = CLOSED;
		pingInterval = DEFAULT_PING_INTERVAL;
	}

	/// <summary>
	/// Raw socket state. It differs from readyState, which stays CONNECTING through the subclass
	/// handshake.
	/// </summary>
	public ushort readyStateWebSocket { get; private set; }

	private ushort _readyState = CLOSED;

	public ushort readyState
	{
		get
		{
			return _readyState;
		}
		private set
		{
			if (value != _readyState)
			{
				_readyState = value;
				if (onReadyStateChange != null)
				{
					onReadyStateChange();
				}
			}
		}
	}

	public float networkDelay { get; private set; }
	public float responseTimeout = 10.0f;

	public bool isWebSocketReady
	{
		get {
			return readyStateWebSocket == OPEN;
		}
	}

	public bool isClientReady
	{
		get {
			return readyState == OPEN && readyStateWebSocket == OPEN;
		}
	}

	public long serverPosixTime
	{
		get {
			return time.PosixTime;
		}
	}

	protected float pingInterval { get; set; }

	/// <summary>
	/// Checks only the oldest pending request. When its deadline passes, it is dropped without its
	/// handler being called, and Reopen rebuilds the connection if the session is OPEN.
	/// </summary>
	private void Update()
	{
		if (0 < requests.Count)
		{
			ProcessingRequest request = requests[0];

			float now = Time.realtimeSinceStartup;
			float responseTime = request.requestTime - now;
			if (1.0f <= responseTime)
			{
				networkDelay = responseTime;
			}

			if (request.timeout < now)
			{
				requests.RemoveAt(0);
				OnResponseTimeout();
			}
		}
	}

	/// <summary>
	/// Acts only from CLOSED; calls while connecting or open are ignored. InternalOpen is started
	/// by name so StopCoroutine with that name can end it.
	/// </summary>
	protected virtual void Open()
	{
		if (readyState == CLOSED)
		{
			readyState = CONNECTING;
			StartCoroutine("InternalOpen");
		}
	}

	protected virtual void Close()
	{
		InternalClose();
	}

	/// <summary>
	/// Called by the subclass once its handshake succeeds, and starts pinging. Ignored unless the
	/// session is still CONNECTING, for example after a Close during the handshake.
	/// </summary>
	protected void SetConnected()
	{
		Logger.Debug("--- SetConnected() readyState : " + readyState);

		if (readyState == CONNECTING) {
			readyState = OPEN;
			StartCoroutine("PingLoop");
		}
	}

	/// <summary>
	/// Releasing the socket answers pending requests with 401 before the state turns CLOSED.
	/// Stopping InternalOpen and DoOpen ends an attempt in progress.
	/// </summary>
	private void InternalClose()
	{
		if (!closing)
		{
			try
			{
				closing = true;
				ReleaseWebSocket();
				if (readyState == CONNECTING)
				{
					StopCoroutine("InternalOpen");
					StopCoroutine("DoOpen");
				}
				readyState = CLOSED;
			}
			finally
			{
				closing = false;
			}
		}
	}

	/// <summary>
	/// Rebuilds only a live session. Failures while connecting are left to InternalOpen's retry
	/// loop.
	/// </summary>
	private void Reopen()
	{
		if (readyState == OPEN)
		{
			InternalClose();
			Open();
		}
	}

	/// <summary>
	/// Backoff example: an interval of 0.5 waits 0.25 to 0.75 s, then the interval grows to 0.75,
	/// 1.125 and so on. Once it reaches 20/1.5 (about 13.33) or more, it is set to 20 and stays
	/// there, so waits range from 10 to 30 s.
	/// </summary>
	private IEnumerator InternalOpen()
	{
		float retryInterval = BACKOFF_INITIAL_INTERVAL;

		while (readyState == CONNECTING)
		{
			// When DoOpen ends without SetConnected or Close, readyState is still CONNECTING and
			// the loop retries.
			yield return StartCoroutine("DoOpen");
			if (readyState != CONNECTING)
			{
				break;
			}

			ReleaseWebSocket();

			float delta = BACKOFF_RANDOMIZATION_FACTOR * retryInterval;
			float delay = UnityEngine.Random.Range(retryInterval - delta, retryInterval + delta);
			Logger.Debug("--- Retry connecting after " + delay + " seconds.");
			yield return new WaitForSeconds(delay);

			if (BACKOFF_MAX_INTERVAL / BACKOFF_MULTIPLIER <= retryInterval)
			{
				retryInterval = BACKOFF_MAX_INTERVAL;
			}
			else
			{
				retryInterval *= BACKOFF_MULTIPLIER;
			}
		}
	}

	private IEnumerator Ping()
	{
		TMessage pingRes = null;

		float sendTime = Time.realtimeSinceStartup;
		Send("ping", null, (TMessage res) => {
				pingRes = res;
			});

		while(pingRes == null)
		{
			yield return null;
		}

		// Round trip in real seconds from send to reply, fed to TimeSync.Update with the server's
		// timestamp.
		float rtt = Time.realtimeSinceStartup - sendTime;
		time.Update(pingRes.time, rtt); // サーバから読みだした時刻とRTTからUNIX時刻差を調整する
	}

	/// <summary>
	/// After the initial burst, a ping goes out only when no request of any kind was sent for
	/// pingInterval seconds, since every Send moves lastSentTime. The loop ends when the session or
	/// socket stops being ready.
	/// </summary>
	private IEnumerator PingLoop()
	{
		for(int i = 0; i < INITIAL_PING_COUNT; i++)
		{
			yield return StartCoroutine("Ping");
		}

		for(;;)
		{
			while(isClientReady)
			{
				float remain = lastSentTime + pingInterval - Time.realtimeSinceStartup;
				if (remain <= 0)
				{
					break;
				}
				yield return new WaitForSeconds(remain);
			}

			if (!isClientReady)
			{
				break;
			}

			yield return StartCoroutine("Ping");
		}
	}

	/// <summary>
	/// Copies and clears the list before calling handlers, so a handler that sends or closes cannot
	/// alter the list being walked. Each handler gets code 401 "WebSocket closed"; entries without
	/// a handler are simply dropped.
	/// </summary>
	private void CancelProcessingRequest()
	{
		List<ProcessingRequest> requestsTemp = new List<ProcessingRequest>();
		requestsTemp.AddRange(requests);

		requests.Clear();
		foreach(ProcessingRequest request in requestsTemp)
		{
			if (request.responseHander != null)
			{
				TMessage response = new TMessage();
				response.code = 401;
				response.msg = "WebSocket closed";
				request.responseHander(response);
			}
		}
	}

	protected abstract IEnumerator DoOpen();

	/// <summary>
	/// Drops any previous socket first, then opens only while CONNECTING, so a call after Close
	/// does nothing.
	/// </summary>
	protected void OpenWebSocket(string uri)
	{
		ReleaseWebSocket();

		if (readyState == CONNECTING)
		{
			Logger.Debug("WebSocketClient.OpenWebSocket : " + uri);

			readyStateWebSocket = CONNECTING;

			ws = new BestHTTP.WebSocket.WebSocket(new Uri(uri));
			ws.PingFrequency = WEBSOCKET_PING_INTERVAL;
			ws.OnOpen += OnWebSocketOpen;
			ws.OnMessage += OnTMessage;
			ws.OnClosed += OnWebSocketClosed;
			ws.OnError += OnWebSocketError;
			ws.Open();
		}
	}

	/// <summary>
	/// Fails pending requests and stops pings, then unhooks events before ws.Close, so this
	/// socket's close callback cannot trigger Reopen.
	/// </summary>
	private void ReleaseWebSocket()
	{
		if (ws != null)
		{
			Logger.Debug("WebSocketClient.ReleaseWebSocket");

			CancelProcessingRequest();
			StopCoroutine("PingLoop");
			StopCoroutine("Ping");
			ws.OnOpen -= OnWebSocketOpen;
			ws.OnMessage -= OnTMessage;
			ws.OnClosed -= OnWebSocketClosed;
			ws.OnError -= OnWebSocketError;
			ws.Close();
			ws = null;
			readyStateWebSocket = CLOSED;
		}
	}

	protected void DumpWebSocket()
	{
		Logger.Debug("--- readyStateWebSocket :" + readyStateWebSocket);
		if (ws == null)
		{
			Logger.Debug("--- ws = null");
		}
		else
		{
			Logger.Debug("--- ws.IsOpen = " + ws.IsOpen);
			if (ws.InternalRequest != null)
			{
				Logger.Debug("--- ws.InternalRequest.State = " + ws.InternalRequest.State);
			}
		}
	}

	private void OnWebSocketOpen(BestHTTP.WebSocket.WebSocket webSocket)
	{
		readyStateWebSocket = OPEN;
		Logger.Debug("--- OnWebSocketOpen :" + webSocket.InternalRequest.Uri.ToString());
	}

	/// <summary>
	/// Unhooking the error handler stops a trailing error from this socket from acting after the
	/// close is handled.
	/// </summary>
	private void OnWebSocketClosed(BestHTTP.WebSocket.WebSocket webSocket, UInt16 code, string message)
	{
		Logger.Debug("--- OnWebSocketClose :" + webSocket.InternalRequest.Uri.ToString());
		webSocket.OnError -= OnWebSocketError;
		Reopen();
	}

	/// <summary>
	/// Errors from a socket other than the current one are only logged. For the current one: while
	/// connecting, release it and let the retry loop continue; when open, reopen; otherwise close.
	/// </summary>
	private void OnWebSocketError(BestHTTP.WebSocket.WebSocket webSocket, Exception ex)
	{
		if (webSocket == ws)
		{
			Logger.Error("--- OnWebSocketError :" + webSocket.InternalRequest.Uri.ToString());
			if (ex != null)
			{
				Logger.Error(ex.Message);
				Logger.Exception(ex);
			}
			switch (readyState)
			{
				case CONNECTING:
					ReleaseWebSocket();
					break;

				case OPEN:
					Reopen();
					break;

				default:
					Close();
					break;
			}
		}
		else
		{
			Logger.Debug("--- OnWebSocketError :" + ex.Message);
		}
	}

	private void OnTMessage(BestHTTP.WebSocket.WebSocket webSocket, string message)
	{
		TMessage response = null;
		try
		{
			response = JsonAliasMapper.ToObject<TMessage>(message);
		}
		catch (Exception ex)
		{
			StringBuilder buf = new StringBuilder("fail to parse recv message...");
			buf.AppendLine();
			buf.Append(ex.ToString());
			buf.AppendLine();
			buf.AppendLine();
			buf.Append(message);
			TLog.LogErrorFormat(buf.ToString(), new string[0]);
		}

		// Every message feeds its server timestamp to the clock estimate. networkDelay then
		// becomes estimated server time minus message time, converted from ms to seconds.
		time.Adjust(response.time);

		networkDelay = 0.001f * (time.PosixTime - response.time);

		if (response.isNotification)
		{
			Logger.Debug("CLI<-SVR : " + Environment.NewLine + JsonStringToHunamReadable.Format(message));
			OnNotification(response);
		}
		else
		{
			OnResponse(response, message);
		}
	}

	private void OnResponseTimeout()
	{
		Reopen();
	}

	/// <summary>
	/// Capitalizes the method name and calls that method on this GameObject's components, for
	/// example "push" becomes Push. A missing receiver is allowed. isNotification guarantees the
	/// name is non-empty.
	/// </summary>
	private void OnNotification(TMessage notification)
	{
		string callback = notification.method;
		callback = Char.ToUpper(callback[0]) + callback.Substring(1);

		// This callback is called ONLY when it is registered.
		this.SendMessage(callback, notification, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Replies with an unknown id are logged and dropped. A matched reply leaves the pending list
	/// before its handler runs.
	/// </summary>
	private void OnResponse(TMessage response, string message)
	{
		ProcessingRequest request = requests.Find(m => m.requestId == response.id);

		if (request == null || request.log)
		{
			Logger.Debug("CLI<-SVR : " + Environment.NewLine + JsonStringToHunamReadable.Format(message));
		}

		if (request != null)
		{
			requests.Remove(request);
			if (request.responseHander != null)
			{
				request.responseHander(response);
			}
		}
	}

	/// <summary>
	/// Ids count up from 1 over the client's lifetime, and only requests with a handler are tracked
	/// for timeout. Without an open socket, a handler receives a code 400 reply at once; a call
	/// without a handler does nothing.
	/// </summary>
	protected void Send(string method, Hashtable param, MessageHander onResponse = null)
	{
		if (ws != null && readyStateWebSocket == OPEN)
		{
			long requestId = ++lastRequestId;
			bool log = !LogDisabledMethods.Contains(method);

			WebSocketRequest message = new WebSocketRequest()
			{
				method = method,
				id = requestId,
				time = this.time.PosixTime,
				param = param,
			};

			lastSentTime = Time.realtimeSinceStartup;

			if (onResponse != null)
			{
				requests.Add(new ProcessingRequest()
					{
						requestId = requestId,
						responseHander = onResponse,
						requestTime = lastSentTime,
						timeout = lastSentTime + responseTimeout,
						log = log,
					});
			}

			string jsonString = JsonMapper.ToJson(message);
			ws.Send(jsonString);
			if (log)
			{
				Logger.Debug("CLI->SVR:" + jsonString);
			}
		}
		else if (onResponse != null)
		{
			TMessage response = new TMessage();
			response.code = 400;
			response.msg = "WebSocket not connected";
			onResponse(response);
		}
	}
}
