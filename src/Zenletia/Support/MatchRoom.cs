using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// The match as the game scene plays it: takes the client that the lobby made the match with,
	/// sends the player's ready, progress, broadcasts, client state and rematch, and tells its
	/// listeners the countdown, the timer, the others' progress and broadcasts, the end, the save of
	/// the result, and what follows.
	/// </summary>
	public class MatchRoom : MonoBehaviour
	{
		/// <summary>
		/// The match of the last room, which a rematch follows.
		/// </summary>
		public static Match lastMatch { get; private set; }

		private readonly List<IMatchRoomListener> listeners = new List<IMatchRoomListener>();
		private MatchClient client;
		private Match _match;
		private int lastTimerSecond = -1;

		public Match match { get { return client != null && client.match != null ? client.match : _match; } }
		public MatchState matchState { get { return client == null ? null : client.matchState; } }
		public int removableBlocks { get { return match == null ? 0 : match.removableBlocks; } }

		/// <summary>
		/// Set when the player left the room before the match ended.
		/// </summary>
		public bool ForceGameEnd { get; private set; }

		/// <summary>
		/// The player's own counts; the client sends them to the match server while it plays.
		/// </summary>
		public int removedBlocks
		{
			get { return client == null ? 0 : client.removedBlocks; }
			set { if (client != null) client.removedBlocks = value; }
		}

		public int addedBlocks
		{
			get { return client == null ? 0 : client.addedBlocks; }
			set { if (client != null) client.addedBlocks = value; }
		}

		private void Awake()
		{
			client = MatchLobby.instance.TakePreparedClient();
			if (client == null)
			{
				Logger.Error("--- MatchRoom : no match client from the lobby");
				return;
			}
			_match = client.match;
			lastMatch = _match;
			client.onMatchStateChange += OnMatchStateChange;
			client.onBroadcast += OnClientBroadcast;
		}

		private void OnDestroy()
		{
			if (client != null)
			{
				client.onMatchStateChange -= OnMatchStateChange;
				client.onBroadcast -= OnClientBroadcast;
				Destroy(client);
				client = null;
			}
		}

		public void AddListener(IMatchRoomListener listener)
		{
			if (listener != null && !listeners.Contains(listener))
			{
				listeners.Add(listener);
			}
		}

		public void SetReadyParameter(string readyParam)
		{
			if (client != null)
			{
				client.SetReady(readyParam);
			}
		}

		public void Broadcast(string message)
		{
			if (client != null)
			{
				client.Broadcast(message);
			}
		}

		public void SetClientState(string clientState)
		{
			if (client != null)
			{
				client.SetClientState(clientState);
			}
		}

		public void SetRematch()
		{
			if (client != null)
			{
				client.SetRematch();
			}
		}

		/// <summary>
		/// Asks the match server to go on without waiting for this player, whose board is full.
		/// </summary>
		public void SetForceProcessStageChange()
		{
			Hashtable param = new Hashtable();
			param.Add("forceProcessStageChange", true);
			SetClientState(JsonMapper.ToJson(param));
		}

		/// <summary>
		/// Leaves the match now; the match counts as ended by force.
		/// </summary>
		public void ForceLeaveRoom()
		{
			ForceGameEnd = true;
			if (client != null)
			{
				client.Leave();
			}
		}

		/// <summary>
		/// The countdown before the start, and the timer once a second while playing, from the
		/// server's clock.
		/// </summary>
		private void Update()
		{
			MatchState state = matchState;
			if (state == null || ForceGameEnd)
			{
				return;
			}
			switch (state.code)
			{
				case MatchStateCode.READY1:
					if (state.beginTime > 0)
					{
						float remain = 0.001f * (state.beginTime - client.serverPosixTime);
						Notify(l => l.OnCountdown(remain > 0 ? remain : 0));
					}
					break;

				case MatchStateCode.PLAYING:
					float elapsed = client.elapsedTime;
					int second = Mathf.FloorToInt(elapsed);
					if (second != lastTimerSecond)
					{
						lastTimerSecond = second;
						Notify(l => l.OnTimer(elapsed));
					}
					break;
			}
		}

		private void OnMatchStateChange(bool codeChange)
		{
			MatchState state = matchState;
			if (state == null)
			{
				return;
			}
			switch (state.code)
			{
				case MatchStateCode.PLAYING:
					if (codeChange)
					{
						Notify(l => l.OnCountdown(0));
					}
					Notify(l => l.OnProgressChange(state));
					break;

				case MatchStateCode.END:
					if (codeChange)
					{
						lastMatch = match;
						Notify(l => l.OnEnd(state.players));
						StartCoroutine(Save(client.saveDelay));
					}
					break;

				case MatchStateCode.WAITING_REMATCH_PLAYERS:
					if (codeChange)
					{
						Notify(l => l.OnWaitingRematch());
					}
					break;

				case MatchStateCode.CLOSED:
					if (codeChange)
					{
						if (state.rematchable)
						{
							string rematchKey = match.matchKey;
							Notify(l => l.OnRematch(rematchKey));
						}
						else
						{
							Notify(l => l.OnClose());
						}
					}
					break;

				case MatchStateCode.CANCELED:
					if (codeChange)
					{
						Notify(l => l.OnCancel());
					}
					break;
			}
		}

		/// <summary>
		/// The server keeps the result saveDelay seconds after the end; then it can be read.
		/// </summary>
		private IEnumerator Save(float delay)
		{
			yield return new WaitForSeconds(delay);
			Notify(l => l.OnSave());
		}

		private void OnClientBroadcast(string from, string message)
		{
			MatchState state = matchState;
			MatchPlayer fromPlayer = state == null ? null : state.GetPlayer(from);
			Notify(l => l.OnBroadcast(fromPlayer, message));
		}

		private void Notify(System.Action<IMatchRoomListener> action)
		{
			foreach (IMatchRoomListener listener in listeners.ToArray())
			{
				action(listener);
			}
		}
	}
}
