namespace Zenletia.Model
{
	/// <summary>
	/// The reward for clearing a world.
	/// </summary>
	public class WorldClearReward
	{
	}
}
