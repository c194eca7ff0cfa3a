using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// A new user's login rewards ("NewbieAttendanceRewardsLayer"): one item a login day with its
	/// goods, the days logged in stamped. The world reply already holds today's goods, which
	/// WorldInitializer keeps off the counters (ReservedCoin); closing puts them on and goes on to
	/// the next popup.
	/// </summary>
	public class NewbieAttendanceRewardsLayer : WorldPopupLayer
	{
		public GameObject[] items;
		public UILabel[] itemAmounts;
		public UISprite[] itemIcons;
		public GameObject[] receivedMarkers;

		private int targetDay;
		private Dictionary<string, NewUserAttendRewardItem> attendReward;
		private Goods todayGoods;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			this.targetDay = SingletonGameobject<LocalInfo>.instance.User.newUserLoginDays;
			this.attendReward = SharedData.instance.newUserCumulativeLoginReward;

			StartCoroutine(StartToShow());
		}

		IEnumerator StartToShow()
		{
			yield return null;

			for (int i = 0; i < items.Length; i++)
			{
				NewUserAttendRewardItem item;
				// A day without goods in the table shows no item.
				bool hasGoods = this.attendReward.TryGetValue((i + 1).ToString(), out item) && item.goods != null;
				items[i].SetActive(hasGoods);
				if (hasGoods)
				{
					itemAmounts[i].text = "x" + item.goods.amount;
					ItemManager.SetItemIcon(itemIcons[i], item.goods);
				}
				receivedMarkers[i].SetActive(i + 1 <= this.targetDay);
			}

			// WorldInitializer reads today's reward by the same key.
			this.todayGoods = this.attendReward[this.targetDay.ToString()].goods;
			// Shown and taken once: the next World's popup queue holds it no more.
			SharedData.instance.newUserCumulativeLoginReward = null;

			base.Show();
		}

		protected override void Close()
		{
			if (this.todayGoods != null)
			{
				ZenleTiaUtils.SetCoin(this.todayGoods.goodsType, this.todayGoods.amount);
				CoinManager.instance.UpdateCoins();
			}

			base.Close();
		}
	}
}
