namespace Zenletia.Support
{
	/// <summary>
	/// Source of a match client error.
	/// </summary>
	public enum MatchClientErrorType
	{
		API_ERROR,
		MATCH_SERVER_ERROR,
		NETWORK_ERROR
	}
}
