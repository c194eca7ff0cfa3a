using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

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
		private bool closing;

		public override void Initialize(params object[] param)
		{
			gameManager = SingletonGameobject<BoardController>.instance.GameManager;
			base.Initialize(param);

			type = (GoodsType)param[0];
			products = (SharedData.instance.inplayProducts ?? new List<Product>()).FindAll(p => p.goodsType == type);
			closing = false;

			ItemManager.SetItemIcon(icon, type);
			ItemBuyLayer.ShowProducts(transform, ROWS, products);

			Show(null, null);
		}

		protected override void GetRefObject()
		{
			icon = transform.Find("Body/Icon").GetComponent<UISprite>();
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
