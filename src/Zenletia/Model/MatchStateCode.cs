namespace Zenletia.Model
{
	/// <summary>
	/// State of a match room as the match server reports it.
	/// </summary>
	public enum MatchStateCode
	{
		EMPTY,
		CANCELED,
		CLOSED,
		END,
		PLAYING,
		READY0,
		READY1,
		WAITING_INVITEES,
		WAITING_MM,
		WAITING_REMATCH_PLAYERS
	}
}
