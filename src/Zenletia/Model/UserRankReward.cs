/*
 * Extends RankReward with an int point and an int rank.
 */
namespace Zenletia.Model
{
	public class UserRankReward : RankReward
	{
		public int point;

		public int rank;
	}
}
