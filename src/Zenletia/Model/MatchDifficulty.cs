namespace Zenletia.Model
{
	/// <summary>
	/// Difficulty asked for when creating a match.
	/// </summary>
	public enum MatchDifficulty
	{
		EASY
	}
}
