namespace Zenletia.Support
{
	/// <summary>
	/// Promotion shown on a product button.
	/// </summary>
	public enum PRODUCT_PROMOTION_TYPE
	{
		NONE,
		BONUS,
		BUNDLE_ITEM,
		DISCOUNT
	}
}
