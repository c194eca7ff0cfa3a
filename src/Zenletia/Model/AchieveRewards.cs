/*
 * Holds two int lists, one of achieve values and one of reward amounts.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class AchieveRewards
	{
		public List<int> achieveValueList;

		public List<int> rewardAmountList;
	}
}
