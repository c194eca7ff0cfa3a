/*
 * Holds a mission ranking row: rank, point, friend, mine flag and pet.
 */
namespace Zenletia.Model
{
	public class MissionRanking
	{
		public int rank;

		public int point;

		public LineUser lineFriend;

		public bool mine;

		public UserPet userPet;
	}
}
