using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// One row of the daily or weekly mission list: the mission's text, its progress bar, its
	/// reward, and the receive button while the reward is waiting. Receiving goes through
	/// DailyMissionLayer; once it succeeds the row shows the received mark and the layer is told,
	/// so that it can claim the all-clear reward after the last row.
	/// </summary>
	public class DailyMissionItem : MonoBehaviour
	{
		private int missionIndex;
		private DailyMission dailyMission;
		private UserWeeklyMission weeklyMission;
		private DailyMissionLayer layer;

		private UILabel description;
		private UISlider progressBar;
		private UILabel progressText;
		private UISprite rewardIcon;
		private UILabel rewardAmount;
		private GameObject rewardButton;
		private GameObject completeMark;

		public void Init(int missionIndex, DailyMission dailyMission, DailyMissionLayer layer)
		{
			this.dailyMission = dailyMission;
			this.weeklyMission = null;
			Init(missionIndex, layer);

			description.text = string.Format(ScriptLocalization.Get("Text.DailyMission.Type." + dailyMission.dailyMissionType), dailyMission.maxProgress);
			ItemManager.SetItemIcon(rewardIcon, dailyMission.rewardGoodsType);
			rewardAmount.text = dailyMission.rewardAmount.ToString();
			SetProgress(dailyMission.progress, dailyMission.maxProgress, dailyMission.rewardExists);
		}

		public void Init(int missionIndex, UserWeeklyMission weeklyMission, DailyMissionLayer layer)
		{
			this.dailyMission = null;
			this.weeklyMission = weeklyMission;
			Init(missionIndex, layer);

			description.text = string.Format(ScriptLocalization.Get("Text.WeeklyMission.Type." + weeklyMission.weeklyMissionType), weeklyMission.maxProgress);
			ItemManager.SetItemIcon(rewardIcon, weeklyMission.rewardGoods);
			rewardAmount.text = weeklyMission.rewardGoods != null ? weeklyMission.rewardGoods.amount.ToString() : string.Empty;
			SetProgress(weeklyMission.progress, weeklyMission.maxProgress, weeklyMission.rewardExists);
		}

		private void Init(int missionIndex, DailyMissionLayer layer)
		{
			this.missionIndex = missionIndex;
			this.layer = layer;

			description = transform.Find("Description").GetComponent<UILabel>();
			progressBar = transform.Find("Progressbar").GetComponent<UISlider>();
			progressText = transform.Find("Progressbar/ProgressText").GetComponent<UILabel>();
			rewardIcon = transform.Find("RewardIcon").GetComponent<UISprite>();
			rewardAmount = transform.Find("RewardAmount").GetComponent<UILabel>();
			rewardButton = transform.Find("RewardButton").gameObject;
			completeMark = transform.Find("Complete").gameObject;
		}

		/// <summary>
		/// A negative progress (a mission already received) shows as a full bar, as the
		/// all-clear bar of the layer does.
		/// </summary>
		private void SetProgress(int progress, int maxProgress, bool rewardExists)
		{
			int shown = progress >= 0 ? Mathf.Min(progress, maxProgress) : maxProgress;
			progressBar.value = maxProgress > 0 ? (float)shown / maxProgress : 0f;
			progressText.text = $"{shown} / [FFF900]{maxProgress}[-]";

			bool completed = progress < 0 || (progress >= maxProgress && !rewardExists);
			rewardButton.SetActive(rewardExists);
			completeMark.SetActive(!rewardExists && completed);
		}

		void GetReward()
		{
			SoundManager.instance.PlaySound("input_common");
			SceneManager.instance.DisableTouchScreen();
			rewardButton.SetActive(false);

			if (dailyMission != null)
			{
				layer.GetDailyMissionReward(dailyMission, () =>
				{
					completeMark.SetActive(true);
					layer.SetDailyMissionRewardExist(missionIndex);
					layer.CheckDailyMissionRewardExists();
				}, () => rewardButton.SetActive(dailyMission.rewardExists));
			}
			else
			{
				layer.GetWeeklyMissionReward(weeklyMission, () =>
				{
					completeMark.SetActive(true);
					layer.SetWeeklyMissionRewardExist(missionIndex);
					layer.CheckWeeklyMissionRewardExists();
				}, () => rewardButton.SetActive(weeklyMission.rewardExists));
			}
		}
	}
}
