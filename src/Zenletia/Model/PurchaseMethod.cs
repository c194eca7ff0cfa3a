namespace Zenletia.Model
{
	/// <summary>
	/// What a product is paid with.
	/// </summary>
	public enum PurchaseMethod
	{
		COIN,
		DIAMOND,
		IAP
	}
}
