/*
 * Shows a one-time package offer with a banner image downloaded from a localized texture name.
 * After the IAP product list request completes, the popup is shown and the download starts with
 * the loading indicator visible. When a non-null texture arrives, the indicator is hidden and the
 * background texture is shown. Buying stops with a notice when petAllMax or costumeAllMax is set.
 * The exit paths all end in base.Close: the close button goes through a confirmation, a failed
 * purchase closes directly, and a successful purchase hands base.Close to
 * PackagePurchaseResultLayer.
 */
namespace Zenletia.World
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenletia.Common;
	using Zenletia.Model;
	using Zenletia.Support;

	public class ConditionalPackageShopLayer : WorldPopupLayer
	{
		private GameObject loading;
		private UITexture noticeTexture;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// 일회성 이벤트
			this.StartCoroutine(ZenleTiaUtils.RequestIapProductList(() => {

				// base.Show runs before the image request, so the popup is already visible with
				// its loading indicator while the image downloads.
				base.Show();

				// If loading is null, no download starts and the background stays hidden.
				if (null != this.loading)
				{
					this.loading.SetActive(true);
					this.LoadWebImage(SharedData.instance.conditionalPackageProduct.textureName);
				}
			}));
		}

		protected override void GetRefObject()
		{
			Transform param = transform;
			loading = param.Find("Loading").gameObject;
			noticeTexture = param.Find("Body/Background").gameObject.GetComponent<UITexture>();
		}

		// 이미지 불러오기
		private void LoadWebImage(string url)
		{
			// The localized texture name is appended to a fixed base path and given a png
			// extension.
			var imageUrl = string.Format("{0}.{1}",
				"http://cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(url), 
				"png"
			);
			SingletonGameobject<MainController>.instance.webImageDownloader.Request(imageUrl, null, texture => {
				// A null texture leaves the loading indicator on and the background hidden.
				if (null != texture)
				{
					if (null != this.loading)
					{
						this.loading.SetActive(false);
					}

					if (null != this.noticeTexture)
					{
						this.noticeTexture.mainTexture = texture;
						this.noticeTexture.gameObject.SetActive(true);
					}
				}
			});

		}

		/// <summary>
		/// Every close request is routed through a confirmation. base.Close runs only from its
		/// confirm callback.
		/// </summary>
		protected override void Close()
		{
			// 일회성 팝업의 경우, 창닫기 confirm 팝업 outro 에서 이벤트를 종료시킨다.
			SceneManager.instance.ShowPopup(
				PopupLayer.PopupType.CONFIRM,
				SceneManager.HidePrevLayerType.NONE,
				ScriptLocalization.Get("Text.Cheering.Buy.OneChance.Confirm"),
				UIWidget.Pivot.Center,
				() => {
					base.Close();
				}
			);
		}

		// 아이템 번들 패키지 구매
		private void BuyItemPackage()
		{
			var conditionalProduct = SharedData.instance.conditionalPackageProduct;
			if (conditionalProduct == null)
			{
				return;
			}

			// The pet check comes before the costume check, so at most one notice is shown, and
			// either notice closes the popup.
			if (SharedData.instance.conditionalPackageProduct.petAllMax)
			{
				SceneManager.instance.ShowPopup(
					PopupLayer.PopupType.GENERAL,
					SceneManager.HidePrevLayerType.NONE,
					ScriptLocalization.Get("Text.Pet.Buy.HasFull"),
					UIWidget.Pivot.Center,
					() => {
						base.Close();
					}
				);
				return;
			}
			if (SharedData.instance.conditionalPackageProduct.costumeAllMax)
			{
				SceneManager.instance.ShowPopup(
					PopupLayer.PopupType.GENERAL,
					SceneManager.HidePrevLayerType.NONE,
					ScriptLocalization.Get("Text.Costume.Buy.HasFull"),
					UIWidget.Pivot.Center,
					() => {
						base.Close();
					}
				);
				return;
			}

			// On success, the results and base.Close are passed to PackagePurchaseResultLayer, so
			// this popup ends from that layer.
			CoinManager.instance.BuyProduct (conditionalProduct.product, null, purchaseResults => {
				// 1회성 콘디셔녈 팝업 종료 시점 >> confirm 팝업 outro에서 처리


				SceneManager.instance.ShowLayer(
					"PackagePurchaseResultLayer", 
					SceneManager.HidePrevLayerType.NONE, 
					new System.Object[] {
						purchaseResults,
						new Action(base.Close) // 1회성 콘디셔녈 팝업 종료  
					}, null
				);
			}, () => {
				// 1회성 콘디셔녈 팝업 종료  
				base.Close();
			});

		}

		/// <summary>
		/// Does the same step as the success callback in BuyItemPackage: it opens the result layer
		/// with the results and base.Close.
		/// </summary>
		private void ConditionalPackageBuySuccess(List<PurchaseResult> purchaseResults)
		{
			SceneManager.instance.ShowLayer(
				"PackagePurchaseResultLayer", 
				SceneManager.HidePrevLayerType.NONE, 
				new System.Object[] {
					purchaseResults,
					new Action(base.Close) // 1회성 콘디셔녈 팝업 종료  
				}, null
			);
		}

		private void ConditionalPackageBuyFail()
		{
			// 1회성 콘디셔녈 팝업 종료  
			base.Close();
		}
	}
}
