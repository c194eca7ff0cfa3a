using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The package shop for the month package on sale (SharedData.monthPackageSale): its name,
	/// what it holds, the time left and the price. Buying it shows the PackagePurchaseResultLayer,
	/// which closes this shop when done.
	/// </summary>
	public class PackageShopLayer : LayerManager
	{
		private UILabel nameLabel;
		private UILabel descriptionLabel;
		private UILabel priceLabel;
		private UILabel remainLabel;
		private ItemInfoListUI goodsList;

		private LimitedSale sale;
		private bool isBuying;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			// This is read on every open. A successful purchase sets it to null, so reopening
			// after that closes the shop at once.
			sale = SharedData.instance.monthPackageSale;
			isBuying = false;
			if (sale == null)
			{
				Close();
				return;
			}

			Product product = sale.product;
			nameLabel.text = ScriptLocalization.Get("Text.SpecialShop." + product.productId + ".Name");
			descriptionLabel.text = ScriptLocalization.Get("Text.SpecialShop." + product.productId + ".Description");
			priceLabel.text = SingletonGameobject<IAP>.instance.GetPriceString(product, " ");

			List<Goods> goods = new List<Goods>();
			// The main goods come first, followed by any additional goods.
			goods.Add(new Goods { goodsType = product.goodsType, amount = product.totalGoodsAmount });
			if (product.additionalGoodsList != null)
				goods.AddRange(product.additionalGoodsList);
			goodsList.Refresh(goods, null);

			// A negative remain is shown as zero. Only days and hours appear: 90000 seconds gives
			// 1 day 1 hour, and the minutes are dropped.
			TimeSpan remain = TimeSpan.FromSeconds(Math.Max(0, sale.remainSeconds));
			remainLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Day"), remain.Days, remain.Hours);

			Show(null, null);
		}

		protected override void GetRefObject()
		{
			nameLabel = transform.Find("Body/Name").GetComponent<UILabel>();
			descriptionLabel = transform.Find("Body/Description").GetComponent<UILabel>();
			priceLabel = transform.Find("Body/Buy/Price").GetComponent<UILabel>();
			remainLabel = transform.Find("Body/Remain").GetComponent<UILabel>();
			goodsList = transform.Find("Body/Goods").GetComponent<ItemInfoListUI>();
		}

		void OnClickBuy()
		{
			// A second tap is ignored while a purchase runs. Only the failure callback clears the
			// flag, so after success the shop stays locked until it closes.
			if (isBuying || sale == null)
				return;
			isBuying = true;
			CoinManager.instance.BuyProduct(sale.product, null, (List<PurchaseResult> results) =>
			{
				// The sale is cleared before the results show, so the same package isn't offered
				// again.
				SharedData.instance.monthPackageSale = null;
				// NONE keeps this shop under the results, and Close is passed so the shop hides
				// after them.
				SceneManager.instance.ShowLayer("PackagePurchaseResultLayer", SceneManager.HidePrevLayerType.NONE,
					new object[] { results, new Action(Close) }, null);
			}, () => { isBuying = false; });
		}

		void OnClickClose()
		{
			Close();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
