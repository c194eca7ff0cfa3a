/*
 * Pairs a pet number with an amount, both plain ints that default to zero.
 */
namespace Zenletia.Model
{
	public class RewardPet
	{
		public int pet;
		public int amount;
	}
}
