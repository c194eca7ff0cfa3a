/*
 * Holds one ranking row: rank, score, clear grade, pet code, game friend, a dormant flag and a
 * mine flag.
 */
namespace Zenletia.Model
{
	public class Ranking
	{
		public bool isDormant;

		public int rank
		{
			get;
			set;
		}

		public int score
		{
			get;
			set;
		}

		public int clearGrade
		{
			get;
			set;
		}

		public GameFriend gameFriend
		{
			get;
			set;
		}

		public bool mine
		{
			get;
			set;
		}

		public int petCode
		{
			get;
			set;
		}
	}
}
