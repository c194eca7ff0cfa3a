using System;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The reward of a complete episode: param[0] picks the special or the normal episode and
	/// param[1], when given, runs when the layer closes (the stage info the World was opening). The
	/// server gives the episode's reward once and answers what it gave with the episode's progress
	/// after it; a refusal (not complete, or given already) shows the layer and closes it.
	/// </summary>
	public class EpisodeRewardLayer : LayerManager
	{
		private bool isSpecialEpisode;
		private Action action;

		private UILabel titleText;
		private UISprite rewardSprite;
		private UILabel rewardAmount;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			isSpecialEpisode = param != null && 1 <= param.Length && (bool)param[0];
			action = (param != null && 2 <= param.Length) ? (Action)param[1] : null;

			ApiRequest.EpisodeReward(isSpecialEpisode).Call(Init, (apiErrorType) =>
			{
				Show(Close, null);
			});
		}

		protected override void GetRefObject()
		{
			titleText = transform.Find("Body/Title").GetComponent<UILabel>();
			rewardSprite = transform.Find("Body/Reward/Icon").GetComponent<UISprite>();
			rewardAmount = transform.Find("Body/Reward/Amount").GetComponent<UILabel>();
		}

		/// <summary>
		/// The title names the episode that was complete (before the progress after it is stored),
		/// as EpisodeLayer's keys do; the reward shows the goods the server gave.
		/// </summary>
		private void Init(Result result)
		{
			Show(null, null);

			EpisodeINFO info = SharedData.instance.episodeInfo;
			int episodeNum = isSpecialEpisode ? (int)info.specialEpisode.episodeSpecialType : info.normalEpisode.num;
			titleText.text = ScriptLocalization.Get(string.Format("Text.{0}Episode.Title.Num.{1}", isSpecialEpisode ? "Special" : string.Empty, episodeNum));

			if (result.episodeReward != null && result.episodeReward.goodsList != null && result.episodeReward.goodsList.Count > 0)
			{
				Goods goods = result.episodeReward.goodsList[0];
				ItemManager.SetItemIcon(rewardSprite, goods.goodsType);
				rewardAmount.text = string.Format("x{0}", goods.amount);
			}

			EpisodeLayer.UpdateEpisodeInfo(isSpecialEpisode, result);
		}

		void OnClickOk()
		{
			Close();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer(action);
		}
	}
}
