namespace Zenletia.Model
{
	/// <summary>
	/// Team set of a team battle event.
	/// </summary>
	public enum BattleTeamType
	{
	}
}
