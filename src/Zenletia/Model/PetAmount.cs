/*
 * Pairs an int pet value with an int amount.
 */
namespace Zenletia.Model
{
	public class PetAmount
	{
		public int pet
		{
			get;
			set;
		}

		public int amount
		{
			get;
			set;
		}
	}
}
