namespace Zenletia.Tutorial
{
	/// <summary>The floor whose flip frames a block uses.</summary>
	public enum BlockFloor
	{
		FLOOR_1 = 1,
		FLOOR_2 = 2,
		FLOOR_3 = 3
	}
}
