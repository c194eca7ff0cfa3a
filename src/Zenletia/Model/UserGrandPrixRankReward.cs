/*
 * Extends RankReward with a double record and an int rank.
 */
namespace Zenletia.Model
{
	public class UserGrandPrixRankReward : RankReward
	{
		public double record;

		public int rank;
	}
}
