namespace Zenletia.Game
{
	/// <summary>
	/// Special rule of a stage; arrives by name.
	/// </summary>
	public enum StageDetailType
	{
		NONE,
		MISSION_BLOCK
	}
}
