namespace Zenletia.Model
{
	/// <summary>
	/// Daily mission; zero means no mission.
	/// </summary>
	public enum DailyMissionType
	{
		NONE,
		ALL_CLEAR
	}
}
