using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The random box ("RandomBox_Layer"): the goods in SharedData.randomBoxReward, after last week's
	/// star ranking in the world's popup queue (STAR_RANKING) or when the bear reaches the master's gift
	/// (LUCKY, opened alone). The world held the master's gift back from the shown totals when it
	/// opened; OK adds it, clears the box and goes on: to the next popup, or to the stage info where
	/// openNextStageInfoLayer says so.
	/// </summary>
	public class RandomBoxLayer : WorldPopupLayer
	{
		private UISprite icon;
		private UILabel amount;

		private Goods reward;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			reward = SharedData.instance.randomBoxReward;
			if (reward != null)
			{
				ItemManager.SetItemIcon(icon, reward);
				amount.text = "x" + reward.amount;
			}

			SoundManager.instance.PlaySound("box_getitem", false);
			Show();
		}

		protected override void GetRefObject()
		{
			icon = transform.Find("Body/Icon").GetComponent<UISprite>();
			amount = transform.Find("Body/Amount").GetComponent<UILabel>();
		}

		void OnClickOk()
		{
			// Given once: a second tap while the layer hides finds none.
			Goods held = reward != null && SharedData.instance.randomBoxType == BOX_TYPE.LUCKY ? reward : null;
			reward = null;
			SharedData.instance.randomBoxReward = null;
			StageArriveLayer.GiveHeldBack(held == null ? GoodsType.NONE : held.goodsType, held == null ? 0 : held.amount, Close);
		}
	}
}
