namespace Zenletia.Support
{
	/// <summary>
	/// Tab of the special gacha screen.
	/// </summary>
	public enum SpecialGachaType
	{
		NONE,
		COSTUME,
		NORMAL_PET,
		PREMIUM_PET
	}
}
