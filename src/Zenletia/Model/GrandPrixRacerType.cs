namespace Zenletia.Model
{
	/// <summary>
	/// Who a grand prix racer is: the user or one of the three NPC rivals; arrives by name.
	/// </summary>
	public enum GrandPrixRacerType
	{
		USER,
		NPC_A,
		NPC_B,
		NPC_C
	}
}
