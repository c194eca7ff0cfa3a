namespace Zenletia.Model
{
	/// <summary>
	/// Kind of a world promotion.
	/// </summary>
	public enum PromotionType
	{
		BONUS
	}
}
