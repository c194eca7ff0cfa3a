namespace Zenletia.Tutorial
{
	/// <summary>
	/// Floor a tutorial block stands on; the number names its flip frames ("ef_rt0" + floor).
	/// </summary>
	public enum BlockFloor
	{
		FLOOR_1 = 1,
		FLOOR_3 = 3
	}
}
