using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The month's login rewards ("CumulativeAttendanceRewards_Layer"): one item a login day of the
	/// month with its goods, the days already logged in (today's included) stamped. The server has
	/// already given today's reward with the world reply, so closing only goes on to the next popup.
	/// </summary>
	public class CumulativeAttendanceRewardsLayer : WorldPopupLayer
	{
		public GameObject[] items;
		public UILabel[] itemAmounts;
		public UISprite[] itemIcons;
		public UISprite[] rewardMarkers;
		public UILabel buttonAmount;
		public UISprite buttonIcon;

		private int targetDay;
		private Dictionary<string, AttendRewardItem> attendReward;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			this.targetDay = SingletonGameobject<LocalInfo>.instance.User.monthlyLoginDays;
			this.attendReward = SharedData.instance.cumulativeLoginReward;

			StartCoroutine(StartToShow());
		}

		IEnumerator StartToShow()
		{
			yield return null;

			// As for the consecutive days: a count beyond the table stays on its last day.
			if (this.targetDay > attendReward.Count)
			{
				targetDay = attendReward.Count;
			}

			// The reward keys run "1".."N"; the prefab shows as many days as it has items.
			for (int i = 0; i < items.Length && i < attendReward.Count; i++)
			{
				AttendRewardItem item = this.attendReward[(i + 1).ToString()];
				itemAmounts[i].text = "x" + item.amount;
				ItemManager.SetItemIcon(itemIcons[i], item.goodsType);
				rewardMarkers[i].gameObject.SetActive(i + 1 <= this.targetDay);
			}

			AttendRewardItem rewardItem = this.attendReward[this.targetDay.ToString()];
			buttonAmount.text = rewardItem.amount.ToString();
			ItemManager.SetItemIcon(buttonIcon, rewardItem.goodsType);

			base.Show();
		}
	}
}
