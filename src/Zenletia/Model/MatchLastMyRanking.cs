/*
 * Extends MatchLastRanking, with its rewards, by a level and a MatchGrade.
 */
namespace Zenletia.Model
{
    public class MatchLastMyRanking : MatchLastRanking
    {
        public int level;
        public MatchGrade matchGrade;
    }
}
