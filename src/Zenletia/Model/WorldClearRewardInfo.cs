namespace Zenletia.Model
{
	/// <summary>
	/// A world whose clear reward is waiting.
	/// </summary>
	public class WorldClearRewardInfo
	{
	}
}
