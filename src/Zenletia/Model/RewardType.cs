namespace Zenletia.Model
{
	/// <summary>
	/// Kind of a quest or invite reward; arrives as a number.
	/// </summary>
	public enum RewardType
	{
		NONE,
		COMMON,
		ALL_RANDOM,
		COSTUME,
		DIAMOND,
		HIDDEN_RANDOMBOX,
		MYSTERIOUS_RANDOMBOX,
		PET,
		PREMIUM_PET_SPIN_COUPON,
		QUEST_REWARD_BOX4,
		QUEST_REWARD_BOX5,
		QWORLD_RANDOMBOX,
		RANDOMBOX_COSTUME_COUPON,
		VARIOUS
	}
}
