/*
 * Extends RewardGoods with a receive flag and nothing else.
 */
namespace Zenletia.Model
{
	public class MedalPointRewardGoods : RewardGoods
	{
		public bool receive;
	}
}
