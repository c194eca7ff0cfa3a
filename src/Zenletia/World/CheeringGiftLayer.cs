/*
 * Shows one of three gift panels, chosen from state stored on SharedData, once the IAP product
 * list request completes. A heart gift takes priority over a free heart pass, and the pass takes
 * priority over a purchase offer. SetRefObject caches the widgets before Show runs, so ShowGift
 * can switch them inside the request callback. Closing the popup clears all three SharedData
 * entries. This happens after OK, after a confirmed cancel, or at the end of either purchase
 * outcome. In the heart-gift case, Close first credits one heart.
 */
namespace Zenletia.World
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenletia.Common;
	using Zenletia.Model;
	using Zenletia.Support;
	using GrowthyCode = Zenletia.Model.GrowthyCode;

	public class CheeringGiftLayer : WorldPopupLayer
	{
		private UILabel masterDesc;

		private GameObject giftHeart;
		private GameObject giftFreePass;
		private GameObject giftPurchase;

		private UISprite giftPurchaseIcon;
		private UILabel giftPurchaseSale;
		private UILabel giftPurchaseAmount;
		private UILabel giftPurchaseBonus;

		private GameObject okButton;
		private GameObject buyButton;
		private UILabel price;

		/// <summary>
		/// Maps a product id to the sprite name for the purchase icon. For example, "SC017" sets
		/// spriteName to "dia", and an id not in the table keeps the icon's current sprite.
		/// </summary>
		private Dictionary<string, string> itemImageName = new Dictionary<string, string>
		{
			{"SC017", "dia"},
			{"SC018", "dia"}
		};

		private Product product;

		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0f, -120f, 0f);
		}

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// The references must be cached before Show, because ShowGift reads them in the
			// product-list callback.
			this.SetRefObject();
			this.Show();
		}

		private void SetRefObject()
		{
			this.masterDesc = this.transform.Find("Body/Top/Text").GetComponent<UILabel>();

			this.giftHeart = this.transform.Find("Body/Middle/Gift/Heart").gameObject;
			this.giftFreePass = this.transform.Find("Body/Middle/Gift/FreePass").gameObject;
			this.giftPurchase = this.transform.Find("Body/Middle/Gift/Purchase").gameObject;

			this.giftPurchaseIcon = this.transform.Find("Body/Middle/Gift/Purchase/Goods/Icon").GetComponent<UISprite>();
			this.giftPurchaseSale = this.transform.Find("Body/Middle/Gift/Purchase/Goods/Sale/Text").GetComponent<UILabel>();
			this.giftPurchaseAmount = this.transform.Find("Body/Middle/Gift/Purchase/Amount").GetComponent<UILabel>();
			this.giftPurchaseBonus = this.transform.Find("Body/Middle/Gift/Purchase/Bonus").GetComponent<UILabel>();

			this.okButton = this.transform.Find("Body/Bottom/Button/Ok").gameObject;
			this.buyButton = this.transform.Find("Body/Bottom/Button/Buy").gameObject;
			this.price = this.transform.Find("Body/Bottom/Button/Buy/Buy/Price").GetComponent<UILabel>();
		}

		protected override void Show()
		{
			// Nothing is filled in or shown until the product list request finishes, so the price
			// label is set after that request.
			base.StartCoroutine(ZenleTiaUtils.RequestIapProductList(() => {

				this.ShowGift();

				base.Show();
			}));
		}

		private void ShowGift()
		{                   
			// All panels start hidden so that only the chosen branch is visible. If no condition
			// holds, no panel is shown and both buttons keep their prefab state.
			this.giftHeart.SetActive(false);
			this.giftFreePass.SetActive(false);
			this.giftPurchase.SetActive(false);

			// 이벤트톡 (마스터가 하트 선물 받은 경우)
			if (SharedData.instance.masterHeartGift)
			{
				this.masterDesc.text = ScriptLocalization.Get("Text.Cheering.Gift.NpcWord");

				this.giftHeart.SetActive(true);

				this.okButton.SetActive(true);
				this.buyButton.SetActive(false);
			}
			// 이벤트톡 (마스터가 하트 패스를 선물한 경우)
			else if (SharedData.instance.masterHeartPassGift)
			{
				this.masterDesc.text = ScriptLocalization.Get("Text.Cheering.Gift.HeartFreePass.Description");

				this.giftFreePass.SetActive(true);

				this.okButton.SetActive(true);
				this.buyButton.SetActive(false);
			}
			// 이벤트톡 (상품 정보)
			else if (SharedData.instance.hurdleItemProduct != null)
			{
				// The product is kept in a field because Buy reads it later.
				this.product = SharedData.instance.hurdleItemProduct;
				this.masterDesc.text = ScriptLocalization.Get("Text.Cheering.Buy." + this.product.goodsType + ".Description");


				this.giftPurchase.SetActive(true);

				this.okButton.SetActive(false);
				this.buyButton.SetActive(true);

				String name;
				if (itemImageName.TryGetValue (this.product.productId, out name))
					this.giftPurchaseIcon.spriteName = name;
				this.giftPurchaseSale.text = product.bonusRate + "%";
				this.giftPurchaseAmount.text = "x" + product.totalGoodsAmount;
				// The bracketed hex codes are NGUI colour tags, and "[-]" ends each colour. With
				// goodsPaidAmount 100 and bonusAmount 20, the label reads "(100 +BONUS 20)" with
				// the bonus part in red.
				this.giftPurchaseBonus.text = "[8E5017](" + this.product.goodsPaidAmount + "[-] [FF0000]+BONUS " +this.product.bonusAmount + "[-][8E5017])[-]";


				this.price.text = IAP.instance.GetPriceString(this.product, " ");
			}
		}

		private void Buy()
		{                            
			// The success callback and the failure callback both close the popup, so the
			// SharedData state is cleared either way.
			CoinManager.instance.BuyProduct(this.product, null, results => {
				this.Close();
			}, () => {
				this.Close();
			});
		}

		private void Cancel()
		{
			// Only the confirm callback closes the popup, so cancelling always asks first.
			var message = ScriptLocalization.Get("Text.Cheering.Buy.OneChance.Confirm");
			SceneManager.instance.ShowPopup(
				PopupLayer.PopupType.CONFIRM,
				SceneManager.HidePrevLayerType.NONE,
				message,
				UIWidget.Pivot.Center,
				() =>
				{
					this.Close();
				}
			);
		}

		protected override void Close()
		{
			// 마스터가 하트 선물을 보낸 경우
			if (SharedData.instance.masterHeartGift)
			{
				// Adds one heart to the local total, calls UpdateCoins, and sends a free-charge
				// money log with amount 1.
				SingletonGameobject<LocalInfo>.instance.User.totalHeart++;
				CoinManager.instance.UpdateCoins();

				ClientEvents.MoneyLogPartiallyManual(GrowthyCode.MONEY_TAG.AP, GrowthyCode.MONEY_CODE.G_FREE_CHARGE, 1, true, string.Empty);
			}

			// All three entries are reset whichever panel was shown, and this happens before
			// base.Close.
			SharedData.instance.masterHeartGift = false;
			SharedData.instance.masterHeartPassGift = false;
			SharedData.instance.hurdleItemProduct = null;

			base.Close();
		}
	}
}
