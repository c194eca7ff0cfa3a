namespace Zenletia.Inventory.PetShop
{
	/// <summary>
	/// Which screen opened the pet info.
	/// </summary>
	public enum PET_INFO_CALL_TYPE
	{
		PET_SHOP
	}
}
