using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The invitation gauge at the bottom of the LINE friend list: how many friends the player has
	/// invited against the invite count of the next cumulative reward, and that reward's icon and
	/// amount. With every reward reached the gauge stays full at the last one.
	/// </summary>
	public class InvitationRewardsPanel : MonoBehaviour
	{
		private List<InviteReward> rewards = new List<InviteReward>();

		private UISprite guageBar;
		private UILabel guageCount;
		private UISprite rewardIcon;
		private UILabel rewardAmount;

		public void Init(Dictionary<string, InviteReward> cumulativeInviteRewards)
		{
			guageBar = transform.Find("Guage/Bar").GetComponent<UISprite>();
			guageCount = transform.Find("Guage/Count").GetComponent<UILabel>();
			rewardIcon = transform.Find("Guage/Gift/Icon").GetComponent<UISprite>();
			rewardAmount = transform.Find("Guage/Gift/Amount").GetComponent<UILabel>();

			rewards.Clear();
			if (cumulativeInviteRewards != null)
			{
				rewards.AddRange(cumulativeInviteRewards.Values);
				rewards.Sort((a, b) => a.inviteCount.CompareTo(b.inviteCount));
			}
		}

		public void UpdateInvitationStatus()
		{
			if (rewards.Count == 0)
			{
				gameObject.SetActive(false);
				return;
			}

			int inviteCount = SingletonGameobject<LocalInfo>.instance.User.inviteCount;
			InviteReward next = rewards[rewards.Count - 1];
			foreach (InviteReward reward in rewards)
			{
				if (reward.inviteCount > inviteCount)
				{
					next = reward;
					break;
				}
			}

			int shown = Mathf.Min(inviteCount, next.inviteCount);
			guageBar.fillAmount = next.inviteCount > 0 ? (float)shown / next.inviteCount : 1f;
			guageCount.text = string.Format("{0}/{1}", shown, next.inviteCount);

			ItemManager.SetItemIcon(rewardIcon, next.rewardType);
			rewardAmount.text = "x" + next.amount;
		}
	}
}
