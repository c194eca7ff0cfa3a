namespace Zenletia.Model
{
	/// <summary>
	/// Difficulty of a mission-ranking mission; arrives by name.
	/// </summary>
	public enum RankingMissionDifficulty
	{
	}
}
