namespace Zenletia.Model
{
	/// <summary>
	/// Weekly mission; zero means no mission.
	/// </summary>
	public enum WeeklyMissionType
	{
	}
}
