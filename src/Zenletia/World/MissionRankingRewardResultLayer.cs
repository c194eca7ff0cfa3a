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
			for (int i = 0; i < reward.rewards.Count; i++)
			{
				ItemManager.SetItemIcon(transform.Find("Reward/" + (i + 1) + "/Item").GetComponent<UISprite>(), reward.rewards[i]);
				transform.Find("Reward/" + (i + 1) + "/Amount").GetComponent<UILabel>().text = string.Format("x{0}", reward.rewards[i].amount);
			}
			Show();
		}

		void OnClickOk()
		{
			Close();
		}
	}
}
