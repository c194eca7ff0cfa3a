using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The arrival reward the stage NPC hands over when the bear reaches the stage. The world held
	/// the reward back from the shown totals when it opened; OK adds it, clears it, shows the next
	/// stage's NPC again (param[0], may be null) and opens the stage info when the player was on
	/// the way to the next stage.
	/// </summary>
	public class StageArriveLayer : LayerManager
	{
		private UISprite icon;
		private UILabel amount;
		private UILabel message;

		private GameObject nextStageNpc;
		private bool isClosing;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			nextStageNpc = param != null && param.Length > 0 ? param[0] as GameObject : null;
			isClosing = false;

			StageReward reward = SharedData.instance.stageArriveReward;
			if (reward != null)
			{
				ItemManager.SetItemIcon(icon, reward.goodsType);
				amount.text = "x" + reward.amount;
				message.text = string.Format(ScriptLocalization.Get("Text.Stage.Arrive.Reward"), ZenleTiaUtils.GetIngameCurrentStage());
			}

			SoundManager.instance.PlaySound("get_item", false);
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			icon = transform.Find("Body/Icon").GetComponent<UISprite>();
			amount = transform.Find("Body/Amount").GetComponent<UILabel>();
			message = transform.Find("Body/Message").GetComponent<UILabel>();
		}

		void OnClickOk()
		{
			if (isClosing)
				return;
			isClosing = true;

			StageReward reward = SharedData.instance.stageArriveReward;
			if (reward != null)
				ZenleTiaUtils.SetCoin(reward.goodsType, reward.amount);
			SharedData.instance.stageArriveReward = null;
			if (Menu.MenuManager.instance != null)
				Menu.MenuManager.instance.UpdateCoins();

			if (nextStageNpc != null)
				nextStageNpc.SetActive(true);

			SceneManager.instance.HideLayer(() =>
			{
				if (SharedData.instance.openNextStageInfoLayer)
				{
					SharedData.instance.openNextStageInfoLayer = false;
					SharedData.instance.OpenStageInfoLayer(STAGE_OPEN_TYPE.OPEN, SceneManager.HidePrevLayerType.ALL);
				}
			});
		}
	}
}
