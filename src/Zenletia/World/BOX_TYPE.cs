namespace Zenletia.World
{
	/// <summary>
	/// Which random box the world map opens.
	/// </summary>
	public enum BOX_TYPE
	{
		LUCKY,
		STAR_RANKING
	}
}
