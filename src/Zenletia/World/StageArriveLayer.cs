using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The arrival reward the stage NPC hands over when the bear reaches the stage. The world held
	/// the reward back from the shown totals when it opened. Opened with the next stage's NPC
	/// (param[0], may be null).
	/// </summary>
	public class StageArriveLayer : LayerManager
	{
		private UISprite icon;
		private UILabel amount;
		private UILabel message;

		private GameObject nextStageNpc;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			nextStageNpc = param != null && param.Length > 0 ? param[0] as GameObject : null;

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
	}
}
