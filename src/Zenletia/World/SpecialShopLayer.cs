using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The special shop: the limited sales the server offers now, one SpecialShopItem card per
	/// page with a page mark each ("Pages/0", "Pages/1"... under the template "Pages/0", cards
	/// under the template "Items/0"), the price of the shown sale on the buy button.
	/// </summary>
	public class SpecialShopLayer : LayerManager
	{
		private GameObject itemTemplate;
		private GameObject pageTemplate;
		private UILabel priceLabel;
		private UISprite priceIcon;
		private GameObject emptyMessage;

		private List<LimitedSale> sales = new List<LimitedSale>();
		private List<SpecialShopItem> items = new List<SpecialShopItem>();
		private int current;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			ApiRequest.NewShop().Call(
				(Result result) =>
				{
					// A missing list becomes empty, so the empty message shows and no pages are
					// made.
					sales = result.specialShop ?? new List<LimitedSale>();
					// The shared data holds the same list object, not a copy.
					SharedData.instance.specialSales = sales;
					Refresh();
					Show(null, null);
				},
				(ApiErrorType apiErrorType) =>
				{
					// On an API error the layer closes without ever being shown.
					Close();
				});
		}

		protected override void GetRefObject()
		{
			itemTemplate = transform.Find("Items/0").gameObject;
			pageTemplate = transform.Find("Pages/0").gameObject;
			priceLabel = transform.Find("Buy/Price").GetComponent<UILabel>();
			priceIcon = transform.Find("Buy/Icon").GetComponent<UISprite>();
			emptyMessage = transform.Find("Empty").gameObject;
		}

		protected override void SetActiveStatus()
		{
			// Templates stay hidden so only their clones appear.
			itemTemplate.SetActive(false);
			pageTemplate.SetActive(false);
		}

		private void Refresh()
		{
			foreach (SpecialShopItem item in items)
			{
				// Unity destroys objects at the end of the frame, so destroying while iterating
				// the page parent's children is allowed.
				Destroy(item.gameObject);
			}
			items.Clear();
			foreach (Transform page in pageTemplate.transform.parent)
			{
				// The page template is skipped so it survives every refresh. Every other child of
				// its parent is removed.
				if (page.gameObject != pageTemplate)
					Destroy(page.gameObject);
			}

			for (int i = 0; i < sales.Count; i++)
			{
				GameObject page = NGUITools.AddChild(pageTemplate.transform.parent.gameObject, pageTemplate);
				// Clones are named from 1 because the templates are named "0".
				page.name = (i + 1).ToString();
				page.SetActive(true);
				GameObject card = NGUITools.AddChild(itemTemplate.transform.parent.gameObject, itemTemplate);
				card.name = (i + 1).ToString();
				SpecialShopItem item = card.GetComponent<SpecialShopItem>();
				item.Init(sales[i], this, page);
				items.Add(item);
			}
			emptyMessage.SetActive(sales.Count == 0);
			// With no sales nothing is updated and the buy button keeps whatever price it showed
			// before.
			ShowPage(0);
		}

		private void ShowPage(int index)
		{
			current = index;
			for (int i = 0; i < items.Count; i++)
			{
				// Only the card of the current page is active.
				items[i].gameObject.SetActive(i == index);
				if (i == index)
					items[i].PageOn();
				else
					items[i].PageOff();
			}
			// This guard covers an empty list, where index 0 has no card.
			if (index < items.Count)
				items[index].UpdatePrice();
		}

		/// <summary>
		/// Shows the price of the sale on the buy button.
		/// </summary>
		public void UpdatePrice(LimitedSale limitedSale)
		{
			Product product = limitedSale.product;
			ItemManager.SetItemIcon(priceIcon, product.purchaseMethod);
			// IAP products show the store's price string. Other methods show salePrice next to the
			// icon of their purchase method.
			priceLabel.text = product.purchaseMethod == PurchaseMethod.IAP
				? SingletonGameobject<IAP>.instance.GetPriceString(product, " ")
				: product.salePrice.ToString();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
