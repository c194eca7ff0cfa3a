using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The detail of a special package or mystery box of the special shop, opened by its row with the shop layer,
	/// the sale (param[1]), whether in the World scene and the action that reopens the shop (param[3]): the sale's
	/// name and description, and its package goods, one row ("Body/Rewards/1".."3") for each of its rewards lists
	/// (a row without goods hidden). Close hides it, then runs the action.
	/// </summary>
	public class SpecialShopDetailLayer : LayerManager {
		Action onClose;

		public override void Initialize(params object[] param)
		{
			base.Initialize (param);
			LimitedSale limitedSale = (LimitedSale)param[1];
			onClose = (Action)param[3];

			string productId = limitedSale.product.productId;
			transform.Find("Body/Title").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.SpecialShop." + productId + ".Name");
			transform.Find("Body/Description").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.SpecialShop." + productId + ".Description");
			SpecialPackageReward goods = limitedSale.specialPackageGoods;
			List<Goods>[] rewards = goods == null ? new List<Goods>[3] : new[] { goods.rewards1, goods.rewards2, goods.rewards3 };
			for (int i = 0; i < rewards.Length; i++)
			{
				ItemInfoListUI row = transform.Find("Body/Rewards/" + (i + 1)).GetComponent<ItemInfoListUI>();
				row.gameObject.SetActive(rewards[i] != null && 0 < rewards[i].Count);
				row.Refresh(rewards[i], null);
			}
			Show( null, null );
		}

		void Close()
		{
			SceneManager.instance.HideLayer(onClose);
		}
	}
}
