namespace Zenletia.Model
{
	/// <summary>
	/// A team of a team battle event: the event's team set and the team's number in it.
	/// </summary>
	public class BattleTeam
	{
		public int id;
		public BattleTeamType battleTeamType;

		/// <summary>
		/// Set by the client while the team's creation effect is still to be shown.
		/// </summary>
		public bool needCreationEffect;

		public bool IsSameTeam(BattleTeam other)
		{
			return other != null && other.battleTeamType == battleTeamType && other.id == id;
		}
	}
}
