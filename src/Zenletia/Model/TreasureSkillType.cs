namespace Zenletia.Model
{
	/// <summary>
	/// Skill a treasure gives in play; arrives by name.
	/// </summary>
	public enum TreasureSkillType
	{
		BLINKING,
		COIN,
		EXP,
		HEART,
		QUESTION,
		SCORE,
		SPADE,
		TIME
	}
}
