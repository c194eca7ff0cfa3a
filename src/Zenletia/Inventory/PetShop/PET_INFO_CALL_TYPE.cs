namespace Zenletia.Inventory.PetShop
{
	/// <summary>
	/// Which screen opened the pet info layer.
	/// </summary>
	public enum PET_INFO_CALL_TYPE
	{
		PET_SHOP
	}
}
