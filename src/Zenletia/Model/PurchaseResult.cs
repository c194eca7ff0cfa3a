/*
 * Holds what a purchase returned: goods type, amount and target id, alongside costume, pet,
 * treasure piece, profile picture and frame results. The nested enum names four kinds: ITEM, PET,
 * COSTUME and TREASURE.
 */
namespace Zenletia.Model
{
	public class PurchaseResult
	{
		public enum PurchaseResultType
		{
			ITEM,
			PET,
			COSTUME,
			TREASURE
		}

		public UserCostume userCostume
		{
			get;
			set;
		}

		public UserPet userPet
		{
			get;
			set;
		}

		public GoodsType goodsType
		{
			get;
			set;
		}

		public TreasurePieceResult treasurePieceResult
		{
			get;
			set;
		}

		public int amount
		{
			get;
			set;
		}

		public string targetId
		{
			get;
			set;
		}

		public UserProfilePicture userProfilePicture;

		public UserFrame userFrame;
	}
}
