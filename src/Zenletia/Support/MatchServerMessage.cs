using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// A message of the match server: the reply to a call (result) or a notification (param).
	/// </summary>
	public class MatchServerMessage : BaseWebSocketMessage
	{
		public MatchServerResult result;
		public MatchServerParam param;

		/// <summary>
		/// The reply to "join": the match, its state, and the client's timings in seconds.
		/// </summary>
		public class MatchServerResult
		{
			public Match match;
			public MatchState matchState;
			public double pingInterval;
			public double progressInterval;
			public double progressInitialDelay;
			public double saveDelay;
		}

		/// <summary>
		/// A notification: a state change with the blocks it moved, or a player's broadcast.
		/// </summary>
		public class MatchServerParam
		{
			public MatchState matchState;
			public List<int> removedBlocks;
			public List<int> addedBlocks;
			public int totalBlocks;
			public int seq;
			public string from;
			public string message;
		}
	}
}
