namespace Zenletia.Model
{
	/// <summary>
	/// Kind of an event the server announces.
	/// </summary>
	public enum EventType
	{
		MARKET_REVIEW,
		TREASURE_BOX_EXPOSE,
		TREASURE_BOX_GOLD,
		TREASURE_BOX_SILVER
	}
}
