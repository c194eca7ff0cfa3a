using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// What the match room tells the game: the countdown and timer of the match, the players'
	/// progress and broadcasts, its end, the save of the result, and what follows (rematch, close).
	/// </summary>
	public interface IMatchRoomListener
	{
		void OnCountdown(float remain);
		void OnTimer(float elapsed);
		void OnProgressChange(MatchState matchState);
		void OnBroadcast(MatchPlayer fromPlayer, string msg);
		void OnEnd(List<MatchPlayer> matchPlayers);
		void OnSave();
		void OnWaitingRematch();
		void OnRematch(string rematchKey);
		void OnClose();
		void OnCancel();
	}
}
