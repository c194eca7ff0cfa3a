/*
 * Shows a continuous-login reward calendar and credits the current day's reward on close.
 * Initialize reads the user's consecutive login days and the reward table from SharedData, loads
 * an arrow prefab, and starts a coroutine. One frame later, that coroutine lays out the
 * inspector-assigned arrays. Slot i stands for day i+1 and is drawn as past, current or future
 * relative to the target day. The current slot gets the arrow, and one second later Stamp reveals
 * its marker with a tween. Close adds the reward to the local coin, diamond or heart total.
 */
namespace Zenletia.World
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenletia.Support;
	using Zenletia.Model;
	using Zenletia.Extensions;

	public class ContinueAttendanceRewardLayer : WorldPopupLayer
	{
		private User user;
		public UILabel[] itemAmounts;
		public UISprite[] itemIcons;
		public UISprite[] itemRewardBgs;
		public UISprite[] rewardMarkers;
		public UILabel[] rewardDays;
		public UILabel[] readyDays;
		public GameObject[] items;
		public UILabel buttonAmount;
		public UISprite buttonIcon;
		public GameObject panda;
		GameObject arrow;
		private AttendRewardItem rewardItem;

		private int targetDay;
		private Dictionary<string, AttendRewardItem> attendReward;
		private GameObject rewardStamp;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			this.gameObject.transform.localPosition = new Vector3(0, -130f, 0);

			this.user = SingletonGameobject<LocalInfo>.instance.User;
			this.targetDay = this.user.continualLoginDays;
			this.attendReward = SharedData.instance.continuousLoginReward;

			arrow = AssetBundleManager.instance.LoadFrom<GameObject>("world", "AttendanceArrowForContinue", true);
			StartCoroutine(StartToShow());
		}

		IEnumerator StartToShow()
		{
			yield return null;

			// Days beyond the table are clamped to the last entry. For example, 9 login days with
			// a 7-entry table highlight day 7. targetDay must be at least 1, because items is
			// indexed with targetDay - 1.
			if (this.targetDay > attendReward.Count)
			{
				targetDay = attendReward.Count;
			}

			// Moves the panda horizontally over the current slot and keeps its own y position.
			panda.transform.localPosition = new Vector3(items[targetDay - 1].transform.localPosition.x, panda.transform.localPosition.y, 0f);

			// The loop length comes from itemAmounts.Length. Every other array, and the dictionary
			// keys "1" up to that count, must cover the same number of slots.
			for (int i = 0; i < itemAmounts.Length; i++)
			{
				// Keys are 1-based day strings, so slot 0 reads "1".
				var item = this.attendReward[(i + 1).ToString()];
	
				itemAmounts[i].text = "x" + item.amount;
				itemIcons[i].spriteName = GetRewardIconName(item.goodsType);
				itemIcons[i].MakePixelPerfect (); 
				itemIcons[i].transform.localScale = GetRewardIconScale(item.goodsType);

				// 현재
				if (this.targetDay == i + 1)
				{
					itemRewardBgs[i].gameObject.SetActive(true);
					rewardMarkers[i].gameObject.SetActive(false);
					// The marker is hidden here and kept as rewardStamp, so that Stamp can reveal
					// it with its tween after the delay.
					rewardStamp = rewardMarkers[i].gameObject;

					readyDays[i].gameObject.SetActive(false);
					rewardDays[i].gameObject.SetActive(true);

					this.rewardItem = item;
					// The chosen sprite name is stored on the reward so the button icon can reuse
					// it below.
					rewardItem.iconName = itemIcons[i].spriteName;
	
					NGUITools.AddChild(items[i], arrow);
				}
				// 받은 로그인 보상
				else if (this.targetDay > i + 1)
				{
					itemRewardBgs[i].gameObject.SetActive(true);
					rewardMarkers[i].gameObject.SetActive(true);

					readyDays[i].gameObject.SetActive(false);
					rewardDays[i].gameObject.SetActive(true);
				}
				// 받을 로그인 보상
				else
				{
					itemRewardBgs[i].gameObject.SetActive(false);
					rewardMarkers[i].gameObject.SetActive(false);

					readyDays[i].gameObject.SetActive(true);
					rewardDays[i].gameObject.SetActive(false);
				}
			}

			// rewardStamp is set only when a slot matched targetDay.
			if (this.rewardStamp != null)
				Invoke ("Stamp", 1.0f);

			// rewardItem is read unconditionally here, so a slot must have matched targetDay.
			buttonAmount.text = rewardItem.amount.ToString();
			buttonIcon.spriteName = rewardItem.iconName;

			base.Show();
		}

		void Stamp()
		{
			if (this.rewardStamp != null) 
			{
				TweenScale ts = rewardStamp.GetComponent<TweenScale>();
				if (ts != null)
				{
					// When the scale tween finishes, a stamp sound plays and the layer shakes.
					ts.onFinished.Add (new EventDelegate (delegate {
						SoundManager.instance.PlaySound("stamp_event", false);
						gameObject.Shake();
					}));
				}

				rewardStamp.SetActive(true);
				// Activating the marker and resetting its tweeners replays the stamp animation
				// from the start.
				rewardStamp.ResetPlayTweeners (true);
			}
		}

		private string GetRewardIconName(GoodsType goodsType)
		{
			switch (goodsType)
			{
			case GoodsType.COIN:
				return "coin_s";
			case GoodsType.DIAMOND:
				return "gem_s";
			case GoodsType.HEART:
				return "heart_s";
			case GoodsType.HAMMER_ITEM:
				return "bs_s";
			case GoodsType.HINT_ITEM:
				return "hc_s";
			case GoodsType.SHUFFLE_ITEM:
				return "sh_s";
			case GoodsType.TIME_EXTENDER_10_COUPON:
				return "10tp_s";
			case GoodsType.TIME_EXTENDER_20_COUPON:
				return "20tp_s";
			case GoodsType.PREMIUM_PET_SPIN_COUPON:
				return "ppc_s";
			case GoodsType.NORMAL_PET_SPIN_COUPON:
				return "pc_s";
			// Unlisted goods types fall back to the coin icon.
			default:
				return "coin_s";
			}
		}

		/// <summary>
		/// Scales icons by goods type: currencies use 0.6, items and coupons use 0.47, and unknown
		/// types use 0.6.
		/// </summary>
		private Vector3 GetRewardIconScale(GoodsType goodsType)
		{
			switch (goodsType)
			{
			case GoodsType.COIN:
			case GoodsType.DIAMOND:
			case GoodsType.HEART:
					return new Vector3(0.6f, 0.6f, 1f);
			case GoodsType.HAMMER_ITEM:
			case GoodsType.HINT_ITEM:
			case GoodsType.SHUFFLE_ITEM:
			case GoodsType.TIME_EXTENDER_10_COUPON:
			case GoodsType.TIME_EXTENDER_20_COUPON:
			case GoodsType.PREMIUM_PET_SPIN_COUPON:
			case GoodsType.NORMAL_PET_SPIN_COUPON:
					return new Vector3(0.47f, 0.47f, 1f);
			default:
					return new Vector3(0.6f, 0.6f, 1f);
			}
		}

		protected override void Close()
		{
			// Only COIN, DIAMOND and HEART change a local total. UpdateCoins still runs for any
			// reward.
			if (this.rewardItem != null)
			{
				switch (this.rewardItem.goodsType)
				{
					case GoodsType.COIN:
						SingletonGameobject<LocalInfo>.instance.User.totalCoin += this.rewardItem.amount;
						break;
					case GoodsType.DIAMOND:
						SingletonGameobject<LocalInfo>.instance.User.totalDiamond += this.rewardItem.amount;
						break;
					case GoodsType.HEART:
						SingletonGameobject<LocalInfo>.instance.User.totalHeart += this.rewardItem.amount;
						break;
				}

				CoinManager.instance.UpdateCoins();
			}

			base.Close();
		}
	}
}
