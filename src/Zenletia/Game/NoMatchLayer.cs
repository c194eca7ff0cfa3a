using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
	/// <summary>
	/// Opened when the board has no joinable pair left and neither the free shuffle nor a hammer
	/// helped (GameManager.CheckStageStatus); the game is stopped. It offers a hammer, the game
	/// start's in-play product of that goods type, for its price: bought (CoinManager refuses too
	/// few coins or diamonds), the game goes on through GameManager.ReadyForNoMatch, a countdown
	/// and then the free hammer. Closed without it, the stage ends as the time-over layer's close
	/// ends it.
	/// </summary>
	public class NoMatchLayer : LayerManager
	{
		private GameManager gameManager;
		private Product product;
		private bool closing;

		public override void Initialize(params object[] param)
		{
			gameManager = SingletonGameobject<BoardController>.instance.GameManager;
			base.Initialize(param);

			product = (SharedData.instance.inplayProducts ?? new List<Product>()).Find(p => p.goodsType == GoodsType.HAMMER);
			closing = false;

			Transform price = transform.Find("Body/Buy");
			price.gameObject.SetActive(product != null);
			if (product != null)
			{
				price.Find("Price").GetComponent<UILabel>().text = product.salePrice.ToString("n0");
				ItemManager.SetItemIcon(price.Find("PriceIcon").GetComponent<UISprite>(), product.purchaseMethod);
			}

			Show(null, null);
		}

		void Buy()
		{
			if (closing || product == null)
				return;
			CoinManager.instance.BuyProduct(product, null, (List<PurchaseResult> results) =>
			{
				CloseThen(gameManager.ReadyForNoMatch);
			});
		}

		void Close()
		{
			CloseThen(gameManager.FailByTimeOverLayer);
		}

		/// <summary>
		/// Hides the layer once, bought or closed, and then goes on as that asks.
		/// </summary>
		private void CloseThen(System.Action next)
		{
			if (closing)
				return;
			closing = true;
			SceneManager.instance.HideLayer(next);
		}
	}
}
