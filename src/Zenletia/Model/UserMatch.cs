/*
 * Holds a player's match record: ranking, wins, losses, experience, state, grade and level.
 */
namespace Zenletia.Model
{
    public class UserMatch
    {
        public MatchRanking matchRanking { get; set; }
        public int win { get; set; }
        public int lose { get; set; }
        public int exp { get; set; }

        /// <summary>
        /// state starts at -1 rather than 0, so an unset state can be told apart from a zero.
        /// </summary>
        private int defaultState = -1;
        public int state { get { return defaultState; } set { defaultState = value; } }

        public int matchGrade { get; set; }

        public int level { get; set; }
    }
}
