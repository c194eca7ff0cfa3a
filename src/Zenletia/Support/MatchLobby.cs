using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// Where a battle is made: holds the one current match mode (waiting for invitations, random
	/// match, inviting a friend, or rematch), passes the screens' choices to it and its news to the
	/// listeners, and hands the match's client to the room when the game scene is loaded.
	/// </summary>
	public class MatchLobby : MonoBehaviour
	{
		private const string OBJECT_NAME = "_MatchLobby";

		private static MatchLobby _instance;

		private readonly List<IMatchLobbyListener> listeners = new List<IMatchLobbyListener>();
		private MatchMode mode;
		private MatchClient preparedClient;

		/// <summary>
		/// Lives across scenes, so a match made in the lobby scene goes on into the game scene.
		/// </summary>
		public static MatchLobby instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject(OBJECT_NAME);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<MatchLobby>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Whether invitations are taken: the push client's ready flag; one arriving while not
		/// ready is denied at once.
		/// </summary>
		public bool isReady
		{
			get { return PushClient.isReady; }
			set { PushClient.isReady = value; }
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		public void AddListener(IMatchLobbyListener listener)
		{
			if (listener != null && !listeners.Contains(listener))
			{
				listeners.Add(listener);
			}
		}

		public void RemoveListener(IMatchLobbyListener listener)
		{
			listeners.Remove(listener);
		}

		/// <summary>
		/// Calls each listener over a copy, so a listener may add or remove listeners meanwhile.
		/// </summary>
		public void ForEachListener(Action<IMatchLobbyListener> action)
		{
			foreach (IMatchLobbyListener listener in listeners.ToArray())
			{
				action(listener);
			}
		}

		/// <summary>
		/// Drops the current match; with waitInvitation the lobby then waits for friends'
		/// invitations.
		/// </summary>
		public void Init(bool waitInvitation)
		{
			if (waitInvitation)
			{
				SetMode<MatchInviteeMode>();
			}
			else
			{
				SetMode<MatchMode>();
			}
		}

		public void MatchMaking(MatchDifficulty difficulty, int maxPlayer)
		{
			SetMode<MatchMakingMode>().MatchMaking(difficulty, maxPlayer);
		}

		public bool Invite(MatchDifficulty difficulty, string inviteeMid)
		{
			return SetMode<MatchInviterMode>().Invite(difficulty, inviteeMid);
		}

		public bool Accept()
		{
			MatchInviteeMode invitee = mode as MatchInviteeMode;
			return invitee != null && invitee.Accept();
		}

		public bool Deny()
		{
			MatchInviteeMode invitee = mode as MatchInviteeMode;
			return invitee != null && invitee.Deny();
		}

		/// <summary>
		/// Joins the match that follows the last one (MatchRoom.lastMatch).
		/// </summary>
		public bool Rematch()
		{
			return SetMode<MatchInviteeMode>().Rematch();
		}

		/// <summary>
		/// The match is made: its client is kept for the game scene's room and the mode is dropped.
		/// </summary>
		public void PrepareForIngame()
		{
			if (mode != null && mode.client != null)
			{
				preparedClient = mode.ReleaseClient();
				DontDestroyOnLoad(preparedClient.gameObject);
			}
			SetMode<MatchMode>();
		}

		/// <summary>
		/// The room of the game scene takes the client that PrepareForIngame kept.
		/// </summary>
		internal MatchClient TakePreparedClient()
		{
			MatchClient client = preparedClient;
			preparedClient = null;
			return client;
		}

		public void OnError(int code, string msg)
		{
			Logger.Error("--- MatchLobby.OnError : " + code + " " + msg);
			ForEachListener(delegate (IMatchLobbyListener l)
			{
				l.OnError(code);
			});
		}

		public void OnDuplicatedUser()
		{
			ForEachListener(delegate (IMatchLobbyListener l)
			{
				l.OnDuplicatedUser();
			});
		}

		/// <summary>
		/// Replaces the mode by a new one of type T (none for the base type) and tells the listeners.
		/// </summary>
		private T SetMode<T>() where T : MatchMode
		{
			if (mode != null)
			{
				Destroy(mode);
				mode = null;
			}
			if (typeof(T) != typeof(MatchMode))
			{
				mode = gameObject.AddComponent<T>();
			}
			ForEachListener(delegate (IMatchLobbyListener l)
			{
				l.OnModeChange();
			});
			return mode as T;
		}
	}
}
