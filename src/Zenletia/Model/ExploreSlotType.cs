namespace Zenletia.Model
{
	/// <summary>
	/// Kind of an explore slot, as UserExplore keeps one end time each; parsed from the name the
	/// server sends.
	/// </summary>
	public enum ExploreSlotType
	{
		GOLD,
		SILVER,
		BRONZE
	}
}
