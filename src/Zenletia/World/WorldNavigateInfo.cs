using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.World
{
	/// <summary>
	/// One world in the world navigator: the stars gathered in it and the friends playing there.
	/// </summary>
	public class WorldNavigateInfo
	{
		public int worldNum;
		public int gatheredStars;
		public List<GameFriend> gameFriends;
	}
}
