namespace Zenletia.Model
{
	/// <summary>
	/// Regular pet or collaboration pet.
	/// </summary>
	public enum PET_TYPE
	{
		NORMAL,
		COLLABO
	}
}
