namespace Zenletia.Model
{
	/// <summary>
	/// Kind of pet summon (gacha); arrives by name.
	/// </summary>
	public enum PetSummonType
	{
		NORMAL,
		NORMAL_SIX,
		PREMIUM,
		PREMIUM_SIX,
		PREMIUM_NO1_MOVIE,
		PREMIUM_NO4_MOVIE
	}
}
