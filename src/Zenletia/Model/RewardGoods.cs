/*
 * Extends Goods with optional pet, costume, treasure, picture and frame identifiers.
 */
namespace Zenletia.Model
{
	public class RewardGoods : Goods
	{
		public int petId;
		public string costumeId;
		public string treasureId;
		public string profilePictureId;
		public string frameId;
	}
}
