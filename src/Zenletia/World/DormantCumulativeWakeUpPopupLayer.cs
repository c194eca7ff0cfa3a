/*
 * Fills a popup that lists the cumulative wake-up reward tiers for a dormant event. Initialize
 * takes the ranking info and the player's current count. Show then writes the event period and the
 * message count, and builds one row per reward from a hidden template row. Each row whose
 * threshold has been reached gets its Clear marker switched on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Support.SNS_;
using LitJson;

namespace Zenletia.World
{
	public class DormantCumulativeWakeUpPopupLayer : LayerManager
	{
		UILabel _bannerDiscription;
		UILabel _messageCount;
		UIGrid _cumulativeWakeUpGrid;
		GameObject _cumulativeWakeUpItem;

		StarRankingInfo _starRankingInfo;
		int _cumulativeWakeUpCount;

		/// <summary>
		/// param[0] is a StarRankingInfo and param[1] an int count. Show dereferences the ranking
		/// info, so param[0] must be supplied.
		/// </summary>
		public override void Initialize(object[] param)
		{
			base.Initialize (param);
			if (param != null && 0 < param.Length) {
				_starRankingInfo = (StarRankingInfo)param [0];
			}
			if (param != null && 1 < param.Length) {
				_cumulativeWakeUpCount = (int)param [1];
			}
			Show ();
		}

		protected override void GetRefObject ()
		{
			Transform t = transform;
			_bannerDiscription = t.Find ("Banner/Description").GetComponent<UILabel> ();
			_messageCount = t.Find ("Content/MessageCount").GetComponent<UILabel> ();
			_cumulativeWakeUpGrid = t.Find ("Content/Grid").GetComponent<UIGrid> ();
			_cumulativeWakeUpItem = t.Find ("Content/Grid/Item").gameObject;
		}

		protected override void SetActiveStatus ()
		{
			// The template row stays hidden; only the clones made in AttachCumulativeWakeUpItem
			// are switched on.
			_cumulativeWakeUpItem.SetActive (false);
		}

		private void Show()
		{
			DateTime begin = ZenleTiaUtils.JavaTimeStampToDateTime (SharedData.instance.dormantEvent.begin);
			DateTime end = ZenleTiaUtils.JavaTimeStampToDateTime (SharedData.instance.dormantEvent.end);
			// Format arguments are {0}-{2} for the begin year, month and day, {3}-{5} for the end
			// year, month and day, and {6} for the current count.
			_bannerDiscription.text = string.Format (ScriptLocalization.Get ("Text.DormantWakeUp.CumulativeWakeUp.Description"),
					begin.Year, begin.Month, begin.Day, end.Year, end.Month, end.Day, _cumulativeWakeUpCount);
			_messageCount.text = string.Format (ScriptLocalization.Get ("Text.DormantWakeUp.CumulativeWakeUp.MessageCount"), _starRankingInfo.maxWakeUpCount);
			AttachCumulativeWakeUpItem ();
			Show (null, null);
		}

		private void AttachCumulativeWakeUpItem()
		{
			foreach (KeyValuePair<string, Zenletia.Model.Goods> cumulativeWakeUpRewardsPair in _starRankingInfo.cumulativeWakeUpRewardsMap) {
				GameObject obj = NGUITools.AddChild (_cumulativeWakeUpGrid.gameObject, _cumulativeWakeUpItem);
				obj.SetActive (true);
				UILabel descriptionLabel = obj.transform.Find ("Description").GetComponent<UILabel> ();
				descriptionLabel.text = string.Format(ScriptLocalization.Get ("Text.DormantWakeUp.CumulativeWakeUp.Item.Description"), cumulativeWakeUpRewardsPair.Key.ToString());
				ItemManager.SetItemIcon (obj.transform.Find ("Item/Icon").GetComponent<UISprite> (), cumulativeWakeUpRewardsPair.Value.goodsType);
				UILabel itemLabel = obj.transform.Find ("Item/Name").GetComponent<UILabel> ();
				itemLabel.text = string.Format(ScriptLocalization.Get ("Text.DormantWakeUp.CumulativeWakeUp.Item.Name"), ItemManager.GetItemName (cumulativeWakeUpRewardsPair.Value.goodsType), cumulativeWakeUpRewardsPair.Value.amount);
				GameObject clear = obj.transform.Find ("Clear").gameObject;
				// Keys are thresholds and must parse as integers. With a count of 12, key "10"
				// shows Clear and key "20" hides it.
				if (int.Parse (cumulativeWakeUpRewardsPair.Key) <= _cumulativeWakeUpCount) {
					clear.SetActive (true);
				} else {
					clear.SetActive (false);
				}
			}
			// Lays out the clones only after all of them have been added.
			_cumulativeWakeUpGrid.Reposition ();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer ();
		}
	}
}
