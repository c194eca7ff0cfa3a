namespace Zenletia.Model
{
	/// <summary>
	/// Shop tab a product belongs to; its name keys Result.productsMap.
	/// </summary>
	public enum ProductGroup
	{
		COIN,
		DIAMOND,
		HEART,
		LIMITED,
		SPADE,
		SPECIAL
	}
}
