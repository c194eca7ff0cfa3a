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
			SharedData.instance.stageArriveReward = null;
			if (nextStageNpc != null)
				nextStageNpc.SetActive(true);

			GiveHeldBack(reward == null ? GoodsType.NONE : reward.goodsType, reward == null ? 0 : reward.amount, () => SceneManager.instance.HideLayer());
		}

		/// <summary>
		/// The OK of a layer whose reward the world held back from the shown totals (RandomBoxLayer's too): adds
		/// the reward (NONE: none) to the totals shown, then goes on to the stage info once the layer hides where
		/// openNextStageInfoLayer says so, else closes.
		/// </summary>
		internal static void GiveHeldBack(GoodsType goodsType, int amount, System.Action close)
		{
			ZenleTiaUtils.SetCoin(goodsType, amount);
			CoinManager.instance.UpdateCoins();

			if (!SharedData.instance.openNextStageInfoLayer)
			{
				close();
				return;
			}
			SharedData.instance.openNextStageInfoLayer = false;
			SceneManager.instance.HideLayer(() => SharedData.instance.OpenStageInfoLayer(STAGE_OPEN_TYPE.OPEN, SceneManager.HidePrevLayerType.ALL));
		}
	}
}
