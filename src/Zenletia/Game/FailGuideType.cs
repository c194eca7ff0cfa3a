namespace Zenletia.Game
{
	/// <summary>
	/// Item or pet the fail screen recommends.
	/// </summary>
	public enum FailGuideType
	{
		NONE,
		AUTO_HINT_ITEM,
		EASY_ITEM,
		GAME_FREEZER,
		HAMMER_ITEM,
		HINT_ITEM,
		MISSILE_ITEM,
		PET,
		PLUS3SEC_ITEM,
		SHUFFLE_ITEM
	}
}
