/*
 * Holds a ranking record: step, point, final rank, achieve count, point bonus rate and two flags.
 */
namespace Zenletia.Model
{
	public class RankingRecord
	{
		public RankingMissionStep step;

		public int point;

		public int finalRank;

		public int achieveCount;

		public double pointBonusRate;

		public bool newMissionReward;

		public bool confirmed;
	}
}
