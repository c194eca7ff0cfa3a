using System.Collections.Generic;
using LitJson;

namespace Zenletia.Model
{
	/// <summary>
	/// The user's run of the magic tower: floors, clear grades so far, rewards per area (page)
	/// and the time left.
	/// </summary>
	public class UserMagicTower
	{
		public int stageCount;
		public List<int> clearGrades;
		public List<List<QuestWorld.CommonRewardView>> areaRewards;
		public bool firstVisit;
		public long remainSeconds;

		/// <summary>
		/// A copy that shares nothing with this one, made through the same JSON the server sends.
		/// </summary>
		public UserMagicTower DeepCopy()
		{
			return JsonMapper.ToObject<UserMagicTower>(JsonMapper.ToJson(this));
		}
	}
}
