using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.GrandPrix
{
	/// <summary>
	/// The World's popup after a grand prix ended: the player's rank and total time in it and the reward of the
	/// rank, which the server gave (userGrandPrixRankReward of /api/world); OK goes on.
	/// </summary>
	public class GrandPrixRewardResultLayer : WorldPopupLayer
	{
		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			UserGrandPrixRankReward reward = SharedData.instance.userGrandPrixRankReward;
			transform.Find("Rank/Text").GetComponent<UILabel>().text = reward.rank.ToString();
			// The time as the grand prix's result shows it: minutes, seconds and hundredths.
			int hundredths = (int)System.Math.Round(reward.record * 100);
			transform.Find("Record/Text").GetComponent<UILabel>().text = string.Format("{0:D2}:{1:D2}:{2:D2}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
			ShowRewards(reward.rewards);
			Show();
		}

		void OnClickOk()
		{
			Close();
		}
	}
}
