namespace Zenletia.Model
{
	/// <summary>
	/// Kind of a quest or invite reward; it arrives as a number, and a quest world whose reward
	/// type is 6 (ALL_RANDOM) is the one the screens compare with that number.
	/// </summary>
	public enum RewardType
	{
		NONE = 0,
		COMMON = 1,
		PET = 2,
		COSTUME = 3,
		DIAMOND = 4,
		VARIOUS = 5,
		ALL_RANDOM = 6,
		MYSTERIOUS_RANDOMBOX = 7,
		HIDDEN_RANDOMBOX = 8,
		QWORLD_RANDOMBOX = 9,
		QUEST_REWARD_BOX4 = 10,
		QUEST_REWARD_BOX5 = 11,
		PREMIUM_PET_SPIN_COUPON = 12,
		RANDOMBOX_COSTUME_COUPON = 13
	}
}
