/*
 * Stores a friend's match mode data: ranking, wins and losses, experience, grade, level and state.
 */
namespace Zenletia.Model
{
    public class FriendUserMatch
    { 
        public MatchRanking matchRanking { get; set; }
        public int win { get; set; }
        public int lose { get; set; }
        public int exp { get; set; }
        public int matchGrade { get; set; }
        public int level { get; set; }
        public int state { get; set; }
    }
}
