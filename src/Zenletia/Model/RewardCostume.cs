/*
 * Pairs a costume id string with an int amount; an unset amount reads zero.
 */
namespace Zenletia.Model
{
	public class RewardCostume
	{
		public string costumeId;
		public int amount;
	}
}
