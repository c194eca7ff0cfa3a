/*
 * Holds goods, pet and costume rewards for the rank range from rangeMin to rangeMax, plus a rank
 * grade.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class RankReward
	{
		public List<Goods> rewards;

		public List<RewardPet> rewardPets;

		public List<RewardCostume> rewardCostumes;

		public int rangeMin;

		public int rangeMax;

		public int rankGrade;
	}
}
