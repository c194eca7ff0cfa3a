using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// What a package purchase brought: the goods and pets of the purchase results in the reward
	/// slots. Opened with { List&lt;PurchaseResult&gt;, onClose }.
	/// </summary>
	public class PackagePurchaseResultLayer : LayerManager
	{
		private ItemInfoListUI rewardList;

		private Action onClose;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			List<PurchaseResult> results = param[0] as List<PurchaseResult>;
			// The close action is optional and is null when the second element is missing.
			onClose = param.Length > 1 ? param[1] as Action : null;

			List<Goods> goods = new List<Goods>();
			List<RewardPet> pets = new List<RewardPet>();
			if (results != null)
			{
				foreach (PurchaseResult result in results)
				{
					// Null results are skipped. Goods of type NONE or with an amount of zero or
					// less are left out.
					if (result == null)
						continue;
					// A result that carries a pet counts as one pet, and any goods on it are not
					// listed.
					if (result.userPet != null)
						pets.Add(new RewardPet { pet = result.userPet.pet, amount = 1 });
					else if (result.goodsType != GoodsType.NONE && result.amount > 0)
						goods.Add(new Goods { goodsType = result.goodsType, amount = result.amount });
				}
			}
			rewardList.Refresh(goods, pets);

			// Coins are updated only when a MenuManager exists.
			if (Menu.MenuManager.instance != null)
				Menu.MenuManager.instance.UpdateCoins();
			SoundManager.instance.PlaySound("get_item", false);
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			rewardList = transform.Find("Body/Rewards").GetComponent<ItemInfoListUI>();
		}
	}
}
