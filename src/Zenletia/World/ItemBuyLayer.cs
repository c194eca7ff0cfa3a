using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The shop of one item before a stage (EquipItemButton) or a battle (BattleOptionUI): the item's
	/// icon and owned count, and a row per product of its price list with the amount and the price.
	/// A row's Buy goes through CoinManager, whose check refuses too few coins or diamonds; a bought
	/// item runs the buy action and closes the layer. Closing runs the close action.
	/// param: [0] the StageReadyItem, [1] its List of Product, [2] the StageReadyLayer that opened it
	/// (or null), [3] the action on close, [4] the action once bought, [5] whether it opened because
	/// none is owned.
	/// </summary>
	public class ItemBuyLayer : LayerManager
	{
		private const int ROWS = 3;

		private StageReadyItem item;
		private List<Product> products;
		private Action closeAction;
		private Action boughtAction;

		private UISprite icon;
		private UILabel ownCount;
		private bool closing;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			item = param[0] as StageReadyItem;
			products = param[1] as List<Product> ?? new List<Product>();
			closeAction = param.Length > 3 ? param[3] as Action : null;
			boughtAction = param.Length > 4 ? param[4] as Action : null;
			closing = false;

			ItemManager.SetItemIcon(icon, (GoodsType)item.goodsType);
			RefreshCount();
			ShowProducts(transform, ROWS, products);

			Show(null, null);
		}

		/// <summary>
		/// A shop layer's product rows ("Body/Product1".. up to rowCount): a row for each product, with its amount,
		/// price and price icon; the rows past the products hidden.
		/// </summary>
		public static void ShowProducts(Transform layer, int rowCount, List<Product> products)
		{
			for (int i = 0; i < rowCount; i++)
			{
				Transform row = layer.Find("Body/Product" + (i + 1));
				row.gameObject.SetActive(i < products.Count);
				if (i < products.Count)
				{
					row.Find("Amount").GetComponent<UILabel>().text = "x" + products[i].totalGoodsAmount;
					row.Find("Price").GetComponent<UILabel>().text = products[i].salePrice.ToString("n0");
					ItemManager.SetItemIcon(row.Find("PriceIcon").GetComponent<UISprite>(), products[i].purchaseMethod);
				}
			}
		}

		protected override void GetRefObject()
		{
			icon = transform.Find("Body/Icon").GetComponent<UISprite>();
			ownCount = transform.Find("Body/Own/Count").GetComponent<UILabel>();
		}

		private void RefreshCount()
		{
			ownCount.text = LocalInfo.instance.User.GetOwnItemCount(item.goodsType).ToString();
		}

		void Buy1()
		{
			Buy(0);
		}

		void Buy2()
		{
			Buy(1);
		}

		void Buy3()
		{
			Buy(2);
		}

		private void Buy(int index)
		{
			if (closing || index >= products.Count)
				return;
			CoinManager.instance.BuyProduct(products[index], null, (List<PurchaseResult> results) =>
			{
				RefreshCount();
				if (boughtAction != null)
					boughtAction();
				Close();
			});
		}

		void Close()
		{
			if (closing)
				return;
			closing = true;
			SceneManager.instance.HideLayer(closeAction);
		}
	}
}
