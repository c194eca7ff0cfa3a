using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
	/// <summary>
	/// The shop of one in-game item (missile, shuffle or hammer) that a press with none left opens
	/// while the game is paused (GameManager.InGamePurchase): the item's icon and a row per product
	/// of the game start's in-play products for it, with the amount and the price. A row's Buy goes
	/// through CoinManager, whose check refuses too few coins or diamonds; a bought item is added to
	/// the game's count. Closing, bought or not, goes on with the game.
	/// param: [0] the item's GoodsType.
	/// </summary>
	public class InGameShopLayer : LayerManager
	{
		private const int ROWS = 2;

		private GameManager gameManager;
		private GoodsType type;
		private List<Product> products;

		private UISprite icon;
		private GameObject[] rows;
		private bool closing;

		public override void Initialize(params object[] param)
		{
			gameManager = SingletonGameobject<BoardController>.instance.GameManager;
			base.Initialize(param);

			type = (GoodsType)param[0];
			products = (SharedData.instance.inplayProducts ?? new List<Product>()).FindAll(p => p.goodsType == type);
			closing = false;

			ItemManager.SetItemIcon(icon, type);
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].SetActive(i < products.Count);
				if (i < products.Count)
				{
					rows[i].transform.Find("Amount").GetComponent<UILabel>().text = "x" + products[i].totalGoodsAmount;
					rows[i].transform.Find("Price").GetComponent<UILabel>().text = products[i].salePrice.ToString("n0");
					ItemManager.SetItemIcon(rows[i].transform.Find("PriceIcon").GetComponent<UISprite>(), products[i].purchaseMethod);
				}
			}

			Show(null, null);
		}

		protected override void GetRefObject()
		{
			icon = transform.Find("Body/Icon").GetComponent<UISprite>();
			rows = new GameObject[ROWS];
			for (int i = 0; i < ROWS; i++)
				rows[i] = transform.Find("Body/Product" + (i + 1)).gameObject;
		}

		void Buy1()
		{
			Buy(0);
		}

		void Buy2()
		{
			Buy(1);
		}

		private void Buy(int index)
		{
			if (closing || index >= products.Count)
				return;
			Product product = products[index];
			CoinManager.instance.BuyProduct(product, null, (List<PurchaseResult> results) =>
			{
				gameManager.AddItem(type, product.totalGoodsAmount);
				Close();
			});
		}

		void Close()
		{
			if (closing)
				return;
			closing = true;
			SceneManager.instance.HideLayer(() =>
			{
				gameManager.Continue(true);
			});
		}
	}
}
