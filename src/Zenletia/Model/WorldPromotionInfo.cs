namespace Zenletia.Model
{
	/// <summary>
	/// A promotion running on one shop product group, with its rate.
	/// </summary>
	public class WorldPromotionInfo
	{
		public ProductGroup productGroup;
		public PromotionType promotionType;
		public int rate;
	}
}
