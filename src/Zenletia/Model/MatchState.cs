/*
 * Holds a match state snapshot: state code, players, limits, begin and end times, rematch and save
 * flags, and broadcasts carrying a sequence number and sender.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 대결 중 전달되는 브로드캐스트 메시지
    /// </summary>
    public class MatchBroadcast
    {
        public int seq;
        public string from;
        public string message;
    }

    public class MatchState
    {
        public MatchStateCode code;
        public List<MatchPlayer> players;
        public string inviterMid;
        public int maxPlayer;
        public int timeLimit;
        public int removableBlocks;
        public long beginTime;
        public long endTime;
        public bool rematchable;
        public bool savable;
        public int totalGeneratedBlocks;
        public List<MatchBroadcast> broadcasts;

        public MatchPlayer GetPlayer(string mid)
        {
            if (players == null)
            {
                return null;
            }

            // Skips null entries and returns the first player whose mid equals the argument, or
            // null if none; a null mid matches a player whose mid is also null.
            return players.Find(p => p != null && p.mid == mid);
        }
    }
}
