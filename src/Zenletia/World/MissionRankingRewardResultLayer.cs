using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The World's popup after a mission ranking period ended: the player's rank and points of that period and the
	/// reward of the rank, which the server gave (missionRankingRankReward of /api/world); OK goes on.
	/// </summary>
	public class MissionRankingRewardResultLayer : WorldPopupLayer
	{
		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			UserRankReward reward = SharedData.instance.missionRankingRankReward;
			transform.Find("Rank/Text").GetComponent<UILabel>().text = reward.rank.ToString();
			transform.Find("Point/Text").GetComponent<UILabel>().text = reward.point.ToString("N0");
			ShowRewards(reward.rewards);
			Show();
		}

		void OnClickOk()
		{
			Close();
		}
	}
}
