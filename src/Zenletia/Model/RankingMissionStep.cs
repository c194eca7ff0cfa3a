namespace Zenletia.Model
{
	/// <summary>
	/// Progress step of a mission-ranking record; ordered so that a reached step compares greater than NONE.
	/// </summary>
	public enum RankingMissionStep
	{
		NONE,
		STEP1,
		STEP2,
		STEP3,
		STEP4,
		FINISH
	}
}
