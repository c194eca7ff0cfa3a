/*
 * Holds one pet collection: its type, order, id, time window, four pet slots with matching has
 * flags, a goods reward and several state flags.
 */
namespace Zenletia.Model
{
	public class PetCollectionInfo
	{
		public string petCollectionType;

		public int order;

		public string id;

		public long begin;

		public long end;

		public int pet1;

		public int pet2;

		public int pet3;

		public int pet4;

		public GoodsType goodsType;

		public int amount;

		public bool hasPet1;

		public bool hasPet2;

		public bool hasPet3;

		public bool hasPet4;

		public bool givedReward;

		public bool eventFlag;

		public bool allPet;

		public bool available;

		public string status;

		public long remainSeconds;

		/// <summary>
		/// The pet slots start at -1 rather than 0, so an unset slot differs from code 0.
		/// </summary>
		public PetCollectionInfo()
		{
			pet1 = -1;
			pet2 = -1;
			pet3 = -1;
			pet4 = -1;
		}
	}
}
