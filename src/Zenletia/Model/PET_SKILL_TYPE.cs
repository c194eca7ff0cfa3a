namespace Zenletia.Model
{
	/// <summary>
	/// Skill of a pet. Battle (PvP) skills are numbered above 100, which is how they are told apart.
	/// </summary>
	public enum PET_SKILL_TYPE
	{
		NONE = 0,
		BLINKING = 1,
		BLINKING_BLOCK = 2,
		COIN = 3,
		COLLABO_HINT = 4,
		CREATE_HAMMER = 5,
		CREATE_HINT = 6,
		CREATE_SHUFFLE = 7,
		DESTROY = 8,
		HINT = 9,
		MASTER_NPC = 10,
		QUESTION = 11,
		SCORE = 12,
		TIME = 13,
		TREASURE = 14,
		PVP_BOMB_ATTACK = 101,
		PVP_COMBO = 102,
		PVP_CREATE_HINT = 103,
		PVP_EXP = 104,
		PVP_NPC_ATTACK = 105,
		PVP_TUTU_BLOCK = 106,
		PvP_FEVER_TIME = 107
	}
}
