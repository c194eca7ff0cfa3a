/*
 * Holds store product codes as string constants, grouped by name into diamonds, coins, hearts,
 * spades, spins, slot openings, items, gates and packages. Each code is a two-letter prefix
 * followed by a three-digit number. There are no methods, so callers pass or compare these
 * strings. Because they are const, each value is copied into the code that uses it at compile
 * time, and changing one means recompiling its users.
 */
using UnityEngine;

namespace Zenletia.Support
{
	public class ProductId
	{
		/// <summary>
		/// The amount in a name does not follow code order: BUY_DIAMOND_40 is DP007, after DP006
		/// for 540, so look a code up by its name, never by its position.
		/// </summary>
		public const string BUY_DIAMOND_20 = "DP001";
		public const string BUY_DIAMOND_60 = "DP002";
		public const string BUY_DIAMOND_120 = "DP003";
		public const string BUY_DIAMOND_240 = "DP004";
		public const string BUY_DIAMOND_350 = "DP005";
		public const string BUY_DIAMOND_540 = "DP006";
		public const string BUY_DIAMOND_40 = "DP007";
		public const string BUY_DIAMOND_780 = "DP008";

        /// <summary>
        /// This block runs SC001 to SC014. SC017 and SC018 appear further down under the hurdle
        /// items, so the SC prefix spans more than one group.
        /// </summary>
        public const string BUY_DIAMOND_CONDITION_20 = "SC001";
		public const string BUY_DIAMOND_CONDITION_30 = "SC002";
		public const string BUY_DIAMOND_CONDITION_40 = "SC003";
		public const string BUY_DIAMOND_CONDITION_60 = "SC004";
		public const string BUY_DIAMOND_CONDITION_75 = "SC005";
		public const string BUY_DIAMOND_CONDITION_100 = "SC006";
		public const string BUY_DIAMOND_CONDITION_90 = "SC007";
		public const string BUY_DIAMOND_CONDITION_120 = "SC008";
		public const string BUY_DIAMOND_CONDITION_150 = "SC009";
		public const string BUY_DIAMOND_CONDITION_200 = "SC010";
		public const string BUY_DIAMOND_CONDITION_225 = "SC011";
		public const string BUY_DIAMOND_CONDITION_300 = "SC012";
		public const string BUY_DIAMOND_CONDITION_375 = "SC013";
		public const string BUY_DIAMOND_CONDITION_500 = "SC014";

        /// <summary>
        /// Coin packs are CP001 to CP006. BUY_COIN_5500 uses the LP prefix instead, which it shares
        /// with OPEN_WORLD_GATE_BY_COUPON (LP004).
        /// </summary>
        public const string BUY_COIN_500 = "CP001";
        public const string BUY_COIN_2750 = "CP002";
        public const string BUY_COIN_6000 = "CP003";
        public const string BUY_COIN_16200 = "CP004";
        public const string BUY_COIN_28000 = "CP005";
        public const string BUY_COIN_45000 = "CP006";

        public const string BUY_COIN_5500 = "LP003";

        public const string BUY_HEART_20 = "HP001";
		public const string BUY_HEART_5 = "HP002";
        public const string BUY_HEART_60MIN = "HP003";
        public const string BUY_HEART_60MIN_SPECIAL = "HP004";
        public const string BUY_HEART_120MIN = "HP005";
        public const string BUY_HEART_360MIN = "HP006";
        public const string BUY_HEART_720MIN = "HP007";

        /// <summary>
        /// The spade codes skip MP003.
        /// </summary>
        public const string BUY_SPADE_20 = "MP001";
        public const string BUY_SPADE_5 = "MP002";
        public const string BUY_SPADE_60MIN = "MP004";
        public const string BUY_SPADE_120MIN = "MP005";
        public const string BUY_SPADE_360MIN = "MP006";
        public const string BUY_SPADE_720MIN = "MP007";

        /// <summary>
        /// The SP prefix is also used by MYSTERY_SPIN, SPECIAL_RANDOM_PET_SPIN and
        /// COSTUME_100_SPIN. Here the freezer is SP002 and the spade extender is SP003.
        /// </summary>
        public const string BUY_HEART_EXTENDER = "SP001";
        public const string BUY_SPADE_EXTENDER = "SP003";
        public const string BUY_GAME_FREEZER = "SP002";

        public const string NORMAL_PET_SPIN = "TP002";
        public const string NORMAL_PET_SPIN_RETRY = "TP003";
        public const string PREMIUM_PET_SPIN = "TP001";
        public const string PREMIUM_PET_SPIN_RETRY = "TP004";
        /// <summary>
        /// Several names share one value. SUPER_PREMIUM_PET_SPIN, its _FIX form and both LEGEND
        /// forms are all "TP005", and the two _TWO names are "TP007". A switch can hold only one
        /// case label per value, and a received code cannot tell these names apart.
        /// </summary>
        public const string SUPER_PREMIUM_PET_SPIN = "TP005";
        public const string SUPER_PREMIUM_PET_SPIN_TWO = "TP007";
        public const string SUPER_PREMIUM_PET_SPIN_FIX = "TP005";
        public const string LEGEND_SUPER_PREMIUM_PET_SPIN = "TP005";
        public const string LEGEND_SUPER_PREMIUM_PET_SPIN_TWO = "TP007";
        public const string LEGEND_SUPER_PREMIUM_PET_SPIN_FIX = "TP005";
        public const string COSTUME_SPIN = "TP015";
        public const string COSTUME_SPIN_RETRY = "TP016";
        public const string MEDAL_SLOT_SPIN = "TP008";
        public const string MEDAL_BOX_SPIN = "TP011";
        public const string MYSTERY_SPIN = "SP005";
        public const string LUCKY_BAG_HAPPY = "TP009";
        public const string LUCKY_BAG_PREMIUM = "TP010";
        public const string SPECIAL_RANDOM_PET_SPIN = "SP006";
        public const string COSTUME_100_SPIN = "SP007";

        /// <summary>
        /// The gold and silver slots are EP001 and EP002. The pet-slot codes run gold 003 to 005,
        /// silver 006 to 008 and bronze 009 to 011, although bronze is listed first.
        /// </summary>
        public const string EXPLORE_SLOT_OPEN_GOLD = "EP001";
		public const string EXPLORE_SLOT_OPEN_SILVER = "EP002";
		public const string EXPLORE_BRONZE_PET_SLOT_4_OPEN = "EP009";
		public const string EXPLORE_BRONZE_PET_SLOT_5_OPEN = "EP010";
		public const string EXPLORE_BRONZE_PET_SLOT_6_OPEN = "EP011";
		public const string EXPLORE_SILVER_PET_SLOT_4_OPEN = "EP006";
		public const string EXPLORE_SILVER_PET_SLOT_5_OPEN = "EP007";
		public const string EXPLORE_SILVER_PET_SLOT_6_OPEN = "EP008";
		public const string EXPLORE_GOLD_PET_SLOT_4_OPEN = "EP003";
		public const string EXPLORE_GOLD_PET_SLOT_5_OPEN = "EP004";
		public const string EXPLORE_GOLD_PET_SLOT_6_OPEN = "EP005";

		public const string TREASURE_SLOT_2_OPEN = "RP001";
		public const string TREASURE_SLOT_3_OPEN = "RP002";

		public const string BATTLE_PET_SLOT_2_OPEN = "OP001";
        public const string BATTLE_PET_SLOT_3_OPEN = "OP002";

        /// <summary>
        /// Hint 1 is PP001, but hints 2 and 6 are PP008 and PP009. Missile, easy mode,
        /// plus-three-seconds and auto-hint each take three consecutive PP numbers.
        /// </summary>
        public const string BUY_HINT_1 = "PP001";
		public const string BUY_HINT_2 = "PP008";
		public const string BUY_HINT_6 = "PP009";
		public const string BUY_SHUFFLE_2 = "PP002";
		public const string BUY_SHUFFLE_10 = "PP003";
		public const string BUY_SHUFFLE_25 = "PP004";
		public const string BUY_HAMMER_2 = "PP005";
		public const string BUY_HAMMER_10 = "PP006";
		public const string BUY_HAMMER_25 = "PP007";
        public const string BUY_MISSILE_1 = "PP013";
        public const string BUY_MISSILE_2 = "PP014";
        public const string BUY_MISSILE_6 = "PP015";
        public const string BUY_EASYMODE_1 = "PP010";
        public const string BUY_EASYMODE_2 = "PP011";
        public const string BUY_EASYMODE_6 = "PP012";

        public const string BUY_PLUS_3SEC_1 = "PP016";
        public const string BUY_PLUS_3SEC_2 = "PP017";
        public const string BUY_PLUS_3SEC_6 = "PP018";

        public const string BUY_AUTOHINT_1 = "PP019";
        public const string BUY_AUTOHINT_2 = "PP020";
        public const string BUY_AUTOHINT_6 = "PP021";

        public const string BUY_BLIND_2 = "BP001";
        public const string BUY_BLIND_10 = "BP002";
        public const string BUY_BLIND_25 = "BP003";

		/// <summary>
		/// The plain gate code is KP002, while opening by key is KP001.
		/// </summary>
		public const string OPEN_WORLD_GATE = "KP002";
        public const string OPEN_WORLD_GATE_BY_KEY = "KP001";
        public const string OPEN_WORLD_GATE_BY_COUPON = "LP004";

        public const string ADHOC_PREMIUM_SIX = "TP012";
        public const string ADHOC_NORMAL_SIX = "TP017";

        public const string BUY_HURDLE_ITEM_1 = "SC017";
        public const string BUY_HURDLE_ITEM_2 = "SC018";

        public const string BUY_TIME_EXTEND_10 = "IP001";
        public const string BUY_TIME_EXTEND_20 = "IP002";
        public const string BUY_TIME_EXTEND_2_10 = "IP003";
        public const string BUY_TIME_EXTEND_2_20 = "IP004";

        public const string BUY_MONTHLY_PACKAGE_A = "MK001";
        public const string BUY_MONTHLY_PACKAGE_B = "MK002";
        public const string BUY_MONTHLY_PACKAGE_C = "MK003";
    }
}
