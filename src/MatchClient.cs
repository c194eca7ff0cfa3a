/*
 * Keeps one player's connection to a match server over a WebSocket and mirrors the server's match
 * state for the game. DoOpen first gets a join token from the API request built by the function
 * given to SetTokenApiCreator, unless a stored token is reused. It then builds an AES-CBC
 * decryptor from the token's key, opens the socket to the token's URI and sends a join request
 * whose reply supplies the match, the first state and the timing settings. Later state
 * notifications go through UpdateMatchState, which decrypts player data, relays new broadcasts,
 * and starts or stops ProgressLoop, which periodically reports this player's block counts through
 * SetProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Zenletia.Model;
using Zenletia.Support;
using Logger = Zenletia.Support.Logger;

public class MatchClient : WebSocketClient<MatchServerMessage> {
	private const string PROTOCOL_VERSION = "1.0.0";
	private const string OBJECT_NAME = "_MatchClient";
	private const float DEAULT_PROGRESS_INTERVAL = 2f;

	/// <summary>
	/// Shared by all instances, in seconds; DoOpen applies it separately to the token request wait
	/// and to the socket CONNECTING wait.
	/// </summary>
	public static float ConnectTimeout = 5f;

	// for observer
	public Action<bool> onMatchStateChange;
	/// <summary>
	/// Receives the error type, a code and a message, after Close has run; the code is int.MaxValue
	/// for network failures, the ApiErrorType value for API failures and the server's code
	/// otherwise.
	/// </summary>
	public Action<MatchClientErrorType, int, string> onError;
	public Action onDuplicatedUser;
	public Action<string, string> onBroadcast;

	// member
	private int numRemoved;
	/// <summary>
	/// The last counts sent or taken from the server's state for this player; SetProgress sends
	/// only when the current counts differ from these.
	/// </summary>
	private int lastNumRemoved;
	private int numAdded;
	private int lastNumAdded;
	private MatchJoinToken token;
	private ICryptoTransform decryptor;
	private Func<ApiRequest> tokenApiFunc;
	/// <summary>
	/// When false, DoOpen drops the stored token so every open fetches a new one.
	/// </summary>
	private bool reuseToken = true;
	private bool runningProgressCr;
	private float progressInterval = DEAULT_PROGRESS_INTERVAL;
	private float progressInitialDelay;
	/// <summary>
	/// Set once the state reaches READY0 or READY1; after that, an API failure while fetching the
	/// token or a socket that fails to open ends DoOpen without raising an error.
	/// </summary>
	private bool retryConnect;
	/// <summary>
	/// ready records that SetReady was called, while readyOk is set only when the server accepts
	/// it, so DoOpen can resend ready after a reconnect.
	/// </summary>
	private bool ready;
	private bool readyOk;
	private int lastBroadcastSeq;

	// member (property)
	public Match match { get; private set; }
	public MatchState matchState { get; private set; }
	public string matchKey { get { return token == null ? null : token.matchKey; } }
	public float saveDelay { get; private set; }
	private string mid { get { return LocalInfo.instance.User.mid; } }

	// property
	public float remainTime {
		// serverPosixTime and the state times are differences in milliseconds scaled by 0.001 and
		// clamped at zero, so endTime 1500 ms ahead gives 1.5 seconds.
		get {
			if (matchState != null && matchState.code == MatchStateCode.PLAYING) {
				long t = matchState.endTime - serverPosixTime;
				return t <= 0 ? 0f : 0.001f * t;
			} else {
				return 0;
			}
		}
	}

	public float elapsedTime {
		get {
			if (matchState != null && matchState.code == MatchStateCode.PLAYING) {
				long t = serverPosixTime - matchState.beginTime;
				return t <= 0 ? 0f : 0.001f * t;
			} else {
				return 0;
			}
		}
	}

	public int removedBlocks {
		get { return numRemoved; }
		// Ignored while remainTime is zero, that is outside PLAYING or after the end time;
		// reaching match.removableBlocks sends progress at once instead of waiting for
		// ProgressLoop.
		set {
			if (remainTime > 0) {
				numRemoved = value;
				if (numRemoved >= match.removableBlocks) {
					SetProgress();
				}
			}
		}
	}

	public int addedBlocks {
		get { return numAdded; }
		set {
			if (remainTime > 0) {
				numAdded = value;
			}
		}
	}

	/// <summary>
	/// True with no state yet and in the listed waiting, closed and canceled states; any other
	/// code, such as READY0, READY1, PLAYING or END, keeps the player in the match.
	/// </summary>
	internal bool isLeavable {
		get {
			if (matchState == null) {
				return true;
			} else {
				switch (matchState.code) {
				case MatchStateCode.EMPTY:
				case MatchStateCode.WAITING_INVITEES:
				case MatchStateCode.WAITING_MM:
				case MatchStateCode.CLOSED:
				case MatchStateCode.CANCELED:
				case MatchStateCode.WAITING_REMATCH_PLAYERS:
					return true;
				default:
					return false;
				}
			}
		}
	}

	// constructor
	public MatchClient() {
	}

	/// <summary>
	/// Reuses a root GameObject with this name if one exists; each call adds another MatchClient
	/// component to it.
	/// </summary>
	public static MatchClient Create() {
		GameObject go = GameObject.Find("/" + OBJECT_NAME);
		if (go == null) {
			go = new GameObject(OBJECT_NAME);
		}
		return go.AddComponent<MatchClient>();
	}

	// event
	private void OnDestroy() {
		Close();
	}

	// method for starter
	public void SetTokenApiCreator(Func<ApiRequest> func, bool reuseToken) {
		this.tokenApiFunc = func;
		this.reuseToken = reuseToken;
	}

	// method for lobby
	public void Join() {
		Logger.Debug("--- MatchClient.Join");
		Open();
	}

	public void Leave() {
		Logger.Debug("--- MatchClient.Leave");
		Close();
	}

	// callbacks
	protected override void Close() {
		// The flag is cleared so that a later PLAYING state can start ProgressLoop again past its
		// guard.
		runningProgressCr = false;
		StopCoroutine("ProgressLoop");
		base.Close();
	}

	// privates
	private void SetToken(MatchJoinToken token) {
		this.token = token;
		if (token != null) {
			// The Base64 key from the token feeds a CBC/PKCS7 decryptor, which UpdateMatchState
			// passes to each player's Decrypt.
			RijndaelManaged aesAlg = new RijndaelManaged();
			aesAlg.Key = Convert.FromBase64String(token.key);
			aesAlg.Mode = CipherMode.CBC;
			aesAlg.Padding = PaddingMode.PKCS7;
			this.decryptor = aesAlg.CreateDecryptor();
		} else {
			this.decryptor = null;
		}
	}

	protected override IEnumerator DoOpen() {
		// With reuseToken false the token is cleared here, which forces the request below.
		if (!reuseToken) {
			SetToken(null);
		}
		if (token == null) {
			Logger.Debug("--- begin request match join token");
			bool done = false;
			Result result = null;
			var error = ApiErrorType.UNKNOWN_ERROR;
			// tokenApiFunc must have been set through SetTokenApiCreator before opening.
			var tokenRequest = tokenApiFunc.Invoke();
			Action<Result> onGetTokenSuccess = delegate (Result res) {
				done = true;
				result = res;
				Logger.Debug("--- match join token succeeded.\n\tmatchKey="
					+ result.matchJoinToken.matchKey
					+ ", uri=" + result.matchJoinToken.uri
				);
			};
			Action<ApiErrorType> onGetTokenError = delegate (ApiErrorType err) {
				done = true;
				error = err;
				Logger.Error("--- match join token failed. - " + err);
			};
			float startTime = Time.realtimeSinceStartup;
			tokenRequest.Call(onGetTokenSuccess, onGetTokenError);
			// Polled once per frame until one of the two callbacks sets done.
			while (!done) {
				float elapsed = Time.realtimeSinceStartup - startTime;
				if (ConnectTimeout <= elapsed) {
					Logger.Debug("--- match join token timed out : elapsed=" + elapsed.ToString("0.00"));
					raiseError(MatchClientErrorType.NETWORK_ERROR, int.MaxValue, "network error");
					yield break;
				}
				yield return null;
			}
			Logger.Debug("--- end request match join token");
			// A null result means the error callback ran.
			if (result == null) {
				if (!retryConnect) {
					raiseError(MatchClientErrorType.API_ERROR, (int)error, "api error");
				}
				yield break;
			}
			SetToken(result.matchJoinToken);
		}

		// begin WebSocket
		float t0 = Time.realtimeSinceStartup;
		int elapsedSec = 0;
		Logger.Debug("--- begin join to match server : " + matchKey);
		OpenWebSocket(token.uri);
		while (readyStateWebSocket == (int)WebSocketReadyState.CONNECTING) {
			// timeout test
			float elapsed = Time.realtimeSinceStartup - t0;
			// Logs only when elapsed passes a new whole second, so at most once per second.
			if (Mathf.FloorToInt(elapsed) > elapsedSec) {
				elapsedSec = Mathf.FloorToInt(elapsed);
				Logger.Debug("--- connecting to match server : elapsed=" + elapsed.ToString("0.00"));
			}
			if (ConnectTimeout <= elapsed) {
				Logger.Debug("--- connection timed out : elapsed=" + elapsed.ToString("0.00"));
				DumpWebSocket();
				break;
			}
			yield return null;
		}
		// Reached after a timeout or when the socket left CONNECTING in a state other than OPEN.
		if (readyStateWebSocket != (int)WebSocketReadyState.OPEN) {
			Logger.Debug("--- readyStateWebSocket not open");
			if (!retryConnect) {
				// raise error at first time
				Logger.Debug("--- reconnect readyStateWebSocket not open");
				raiseError(MatchClientErrorType.NETWORK_ERROR, int.MaxValue, "network error");
			}
			yield break;
		}

		// begin join procedure
		MatchServerMessage joinRes = null;
		Hashtable param = new Hashtable();
		param.Add("version", PROTOCOL_VERSION);
		param.Add("matchKey", token.matchKey);
		param.Add("mid", mid);
		param.Add("token", token.token);
		Send("join", param, delegate (MatchServerMessage res) {
			joinRes = res;
		});
		// The join reply is awaited with no timeout.
		while (joinRes == null) {
			yield return null;
		}
		Logger.Debug("--- end join to match server : " + token.matchKey);
		if (!joinRes.isSuccess || joinRes.result == null) {
			raiseError(MatchClientErrorType.MATCH_SERVER_ERROR, joinRes.code, joinRes.msg);
			yield break;
		}
		match = joinRes.result.match;
		// Reset here; UpdateMatchState then replaces them with this player's counts from the
		// joined state when the player is listed.
		lastNumRemoved = 0;
		lastNumAdded = 0;
		UpdateMatchState(joinRes.result.matchState);
		// Zero or negative values keep the previous interval.
		if (joinRes.result.pingInterval > 0) {
			pingInterval = (float)joinRes.result.pingInterval;
		}
		if (joinRes.result.progressInterval > 0) {
			progressInterval = (float)joinRes.result.progressInterval;
		}
		progressInitialDelay = (float)joinRes.result.progressInitialDelay;
		saveDelay = (float)joinRes.result.saveDelay;
		SetConnected();
		// Re-sends ready after a reconnect when it was requested but not yet confirmed, though
		// with an empty readyParam.
		if (ready && !readyOk) {
			SetReady(string.Empty);
		}
	}

	/// <summary>
	/// Does nothing once the server has confirmed ready; before that each call sends setReadyEx
	/// again.
	/// </summary>
	public void SetReady(string readyParam) {
		if (!readyOk) {
			ready = true;
			Hashtable param = new Hashtable();
			param.Add("readyParam", readyParam);
			Send("setReadyEx", param, OnSetReadyRes);
		}
	}

	public void SetRematch() {
		Send("setRematch", null);
	}

	public void Broadcast(string message) {
		Hashtable param = new Hashtable();
		param.Add("message", message);
		Send("broadcast", param, delegate (MatchServerMessage res) { });
	}

	public void SetClientState(string clientState) {
		Hashtable param = new Hashtable();
		param.Add("clientState", clientState);
		Send("setClientState", param, delegate (MatchServerMessage res) { });
	}

	// callback
	private void raiseError(MatchClientErrorType type, int code, string msg) {
		// Closed before notifying, so the observer sees a closed client.
		Close();
		if (onError != null) {
			onError(type, code, msg);
		}
	}

	private void OnSetReadyRes(MatchServerMessage res) {
		if (res.isSuccess) {
			readyOk = true;
		}
	}

	private void OnCommonRes(MatchServerMessage res) {
		if (!res.isSuccess) {
			raiseError(MatchClientErrorType.MATCH_SERVER_ERROR, res.code, res.msg);
		}
	}

	/// <summary>
	/// Removed blocks are sent only when they increased, added blocks on any change; with last 5/2
	/// and current 5/2 nothing is sent, with 6/2 both values go out.
	/// </summary>
	private void SetProgress() {
		if (lastNumRemoved < numRemoved || lastNumAdded != numAdded) {
			lastNumRemoved = numRemoved;
			lastNumAdded = numAdded;
			Hashtable param = new Hashtable();
			param.Add("removedBlocks", removedBlocks);
			param.Add("addedBlocks", addedBlocks);
			Send("setProgress", param);
		}
	}

	/// <summary>
	/// Sends at progressInitialDelay + (k - 1) * progressInterval for k = 1, 2 and so on; with
	/// delay 3, interval 2 and elapsed 6.5 at start, nextProgress is floor(3.5 / 2) + 2 = 3, so the
	/// first send is at 7.
	/// </summary>
	private IEnumerator ProgressLoop() {
		// Prevents a second loop when PLAYING is reported again.
		if (runningProgressCr) {
			yield break;
		}
		runningProgressCr = true;
		int nextProgress = 1;
		if (elapsedTime >= progressInitialDelay) {
			nextProgress = Mathf.FloorToInt((elapsedTime - progressInitialDelay) / progressInterval) + 2;
		}
		while (matchState != null && matchState.code == MatchStateCode.PLAYING) {
			float elapsed = elapsedTime;
			float nextProgressSec = progressInitialDelay + (nextProgress - 1) * progressInterval;
			float progressWait = nextProgressSec - elapsed;
			if (progressWait <= 0) {
				Logger.Debug("## SendProgress : " + elapsed);
				SetProgress();
				// Recomputed from the actual time so missed slots are skipped; a send at 7.1 with
				// delay 3 and interval 2 gives floor(4.1 / 2) + 2 = 4, the slot at 9.
				nextProgress = Mathf.FloorToInt((elapsed - progressInitialDelay) / progressInterval) + 2;
			} else {
				yield return new WaitForSeconds(progressWait);
			}
		}
		runningProgressCr = false;
	}

		/// <summary>
		/// A null state reuses the current one so that block count lists can still be applied to
		/// it; broadcasts in a state are announced only when their seq exceeds lastBroadcastSeq.
		/// </summary>
		private void UpdateMatchState(MatchState matchState,
			List<int> removedBlocks = null, List<int> addedBlocks = null, int totalBlocks = 0) {
		if (matchState == null) {
			matchState = this.matchState;
		} else {
			Logger.Debug("--- " + matchState.code);
			foreach (var player in matchState.players) {
				if (player != null) {
					player.Decrypt(decryptor);
				}
			}
			if (matchState.broadcasts != null) {
				foreach (var broadcast in matchState.broadcasts) {
					if (broadcast.seq > lastBroadcastSeq) {
						lastBroadcastSeq = broadcast.seq;
						if (onBroadcast != null) {
							onBroadcast(broadcast.from, broadcast.message);
						}
					}
				}
			}
		}
		if (matchState == null) {
			return;
		}
		// Computed before the state is replaced, to compare old and new codes.
		var codeChange = this.matchState == null || !this.matchState.code.Equals(matchState.code);
		this.matchState = matchState;
		if (removedBlocks != null) {
			int n = removedBlocks.Count;
			// The i-th count goes to the i-th player in matchState.players.
			for (int i = 0; i < n; ++i) {
				matchState.players[i].removedBlocks = removedBlocks[i];
			}
			matchState.totalGeneratedBlocks = totalBlocks;
		}
		if (addedBlocks != null) {
			int n = addedBlocks.Count;
			for (int i = 0; i < n; ++i) {
				matchState.players[i].addedBlocks = addedBlocks[i];
			}
			matchState.totalGeneratedBlocks = totalBlocks;
		}
		// Syncs the last sent counts with the server's, so SetProgress sends only once local
		// counts move beyond them.
		MatchPlayer me = matchState.GetPlayer(mid);
		if (me != null) {
			lastNumRemoved = me.removedBlocks;
			lastNumAdded = me.addedBlocks;
		}
		// END stops the loop and sends one final progress with the current counts.
		if (codeChange) {
			switch (matchState.code) {
			case MatchStateCode.READY0:
			case MatchStateCode.READY1:
				retryConnect = true;
				break;
			case MatchStateCode.PLAYING:
				StartCoroutine("ProgressLoop");
				break;
			case MatchStateCode.END:
				runningProgressCr = false;
				StopCoroutine("ProgressLoop");
				SetProgress();
				break;
			}
		}
		if (onMatchStateChange != null) {
			onMatchStateChange(codeChange);
		}
		// CLOSED and CANCELED close the client only after observers have seen the new state.
		if (codeChange) {
			switch (matchState.code) {
			case MatchStateCode.CLOSED:
			case MatchStateCode.CANCELED:
				Close();
				break;
			}
		}
	}

	private void OnDuplicatedUser(MatchServerMessage notification) {
		Close();
		if (onDuplicatedUser != null) {
			onDuplicatedUser();
		}
	}

	private void OnMatchStateChange(MatchServerMessage notification) {
		if (notification.param != null) {
			var p = notification.param;
			UpdateMatchState(p.matchState, p.removedBlocks, p.addedBlocks, p.totalBlocks);
		}
	}

	private void OnBroadcast(MatchServerMessage notification) {
		if (notification.param != null && onBroadcast != null) {
			// Only a positive seq updates lastBroadcastSeq, so a later state listing the same
			// broadcast does not announce it again.
			if (notification.param.seq > 0) {
				lastBroadcastSeq = notification.param.seq;
			}
			onBroadcast(notification.param.from, notification.param.message);
		}
	}
}
