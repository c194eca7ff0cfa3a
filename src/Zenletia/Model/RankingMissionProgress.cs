/*
 * Adds a slot, a current value, and achieved and confirmed flags to a RankingMission.
 */
namespace Zenletia.Model
{
	public class RankingMissionProgress : RankingMission
	{
		public int slot;

		public int currentValue;

		public bool achieved;

		public bool confirmed;
	}
}
