/*
 * Offers one discounted product chosen from SharedData, where a stage-clear product takes priority
 * over a special diamond discount product. After the IAP product list request completes, Show
 * fills the title, banner, icon, amount, bonus rate, description and price from the chosen
 * product. Only a successful purchase closes the layer. ShowCloseConfirmPopup asks before closing.
 * Close clears only the SharedData product that was shown.
 */
namespace Zenletia.World
{
	using UnityEngine;
	using Zenletia.Common;
	using Zenletia.Support;
	using Zenletia.Model;

	public class ConditionalShopLayer : WorldPopupLayer
	{
		private UILabel _titleText;
		private UILabel _bannerDesc;
		private UISprite _itemIcon;
		private UILabel _itemAmount;
		private UILabel _itemBonusText;
		private UILabel _itemPriceText;

		private UILabel _buyButtonPrice;

		private Product _product;


		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// Show waits until the product list request finishes.
			base.StartCoroutine(ZenleTiaUtils.RequestIapProductList(() => {
				Show();
			}));
		}

		// NGUI 오브젝트 레퍼런스     
		protected override void GetRefObject()
		{       
			var root = base.transform;

			_titleText = root.Find("Title/Text").GetComponent<UILabel>();

			_bannerDesc = root.Find("Banner/Description").GetComponent<UILabel>();

			_itemIcon = root.Find("Contents/Item/Icon").GetComponent<UISprite>();
			_itemAmount = root.Find("Contents/Item/Amount").GetComponent<UILabel>();
			_itemBonusText = root.Find("Contents/Item/Bonus/Text").GetComponent<UILabel>();
			_itemPriceText = root.Find("Contents/Item/Price/Text").GetComponent<UILabel>();
			_buyButtonPrice = root.Find("BuyButton/Text").GetComponent<UILabel>();
		}

		// 오브젝트 활성상태 초기화
		protected override void SetActiveStatus()
		{
		}

		protected override void Show()
		{
			Debug.Log("조건부 상점 보여줘!");
			if(SharedData.instance.stageClearProduct != null)
			{
				Debug.Log("스테이지클리어프로덕트!");
				// The localized title receives the user's maxClearedStage as {0}.
				_titleText.text = string.Format( ScriptLocalization.Get("Text.ConditionalShop.Title.StageClear"), SingletonGameobject<LocalInfo>.instance.User.maxClearedStage);
				_bannerDesc.text = ScriptLocalization.Get("Text.ConditionalShop.Npc.StageClear");
				_product = SharedData.instance.stageClearProduct;
			}
			else if(SharedData.instance.specialDiamondDiscountProduct != null)
			{
				Debug.Log("스페셜다이아몬드디스카운트프로덕트!");
				_titleText.text = ScriptLocalization.Get("Text.ConditionalShop.Title.SpecialDiamondDiscount");
				_bannerDesc.text = ScriptLocalization.Get("Text.ConditionalShop.Npc.SpecialDiamondDiscount");

				_product = SharedData.instance.specialDiamondDiscountProduct;
			}


			// _product is read unconditionally from here on, so at least one of the two SharedData
			// products must be set before this layer opens.
			ItemManager.SetItemIcon(_itemIcon, _product.goodsType);
			_itemAmount.text = _product.totalGoodsAmount.ToString();
			_itemBonusText.text = _product.bonusRate +"%";
			// The key is built from the product id. For example, productId "SC017" gives
			// "Text.ConditionalShop.SC017.Desc".
			_itemPriceText.text = ScriptLocalization.Get("Text.ConditionalShop." + _product.productId + ".Desc");

			_buyButtonPrice.text = IAP.instance.GetPriceString(_product, " ");

			base.Show();
		}

		private void BuyItem()
		{
			// No failure callback is passed, and only the success path closes the layer.
			CoinManager.instance.BuyProduct(_product, null, results => {
				Debug.Log("바이프로덕트 클로즈 시작!");
				this.Close();
			}, null);
		}

		protected override void Close()
		{
			//변수 초기화
			if(SharedData.instance.stageClearProduct != null)
			{
				SharedData.instance.stageClearProduct = null;
			}
			else if(SharedData.instance.specialDiamondDiscountProduct != null)
			{
				SharedData.instance.specialDiamondDiscountProduct = null;
			}

			base.Close();
		}
		// 창닫기 팝업
		private void ShowCloseConfirmPopup()
		{
			string message = ScriptLocalization.Get("Text.ConditionalShop.Close.Confirm");
			SceneManager.instance.ShowPopup(
				PopupLayer.PopupType.CONFIRM,
				SceneManager.HidePrevLayerType.NONE,
				message, 
				UIWidget.Pivot.Center, 
				() => {
					Close();
				}
			);
		}
	}
}
