namespace Zenletia.Model
{
	/// <summary>
	/// Mission of a mission-ranking event; arrives by name.
	/// </summary>
	public enum RankingMissionType
	{
		BLUE_BLOCK_CLEAR,
		BROWN_BLOCK_CLEAR,
		COMBO_10,
		COMBO_5,
		COMBO_7,
		DARKBROWN_BLOCK_CLEAR,
		GREEN_BLOCK_CLEAR,
		KEY_BLOCK_CLEAR,
		NUMBER_BLOCK_CLEAR,
		PINK_BLOCK_CLEAR,
		PURPLE_BLOCK_CLEAR,
		QUESTION_BLOCK_CLEAR,
		RED_BLOCK_CLEAR,
		YELLOW_BLOCK_CLEAR
	}
}
