namespace Zenletia.Model
{
	/// <summary>
	/// Pet rarity; callers test pools by numeric range, so the order runs from the rarest grade down.
	/// </summary>
	public enum PET_GRADE
	{
		LEGEND,
		UNIQUE,
		PLATINUM,
		GOLD,
		SILVER,
		BRONZE
	}
}
