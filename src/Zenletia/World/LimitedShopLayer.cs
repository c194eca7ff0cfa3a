/*
 * Displays a time-limited sale offer, passed as the second Initialize parameter, and lets the
 * player buy it. Initialize starts StartToShow, which holds a loading overlay for about three
 * seconds. It then fills the item, price and description widgets found by GetRefObject, starts the
 * countdown and shows the layer. StartTimer counts remainSeconds down once per second into an
 * HH:MM:SS label, and UpdateTimer either starts that coroutine or just resets the shared counter.
 * BuyItem passes the product to CoinManager and, after a purchase, refreshes world data or closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class LimitedShopLayer : WorldPopupLayer
	{
		private Model.LimitedSale limitedSale = null;

		private UISprite itemIcon = null;
		private UILabel itemName = null;
		private UILabel itemAmount = null;

		private UILabel priceDesc = null;
		private UILabel priceSaleText = null;
		private UISprite priceSaleIcon = null;
		
		private UILabel timeLeft = null;

		public static bool AutoDisplayedAtStart = false;

		// Timer的运行状态 避免重复启动Timer
		private long remainSeconds = 0;
		private bool isTimerStart = false;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// The sale is read from index 1 only when that index exists; index 0 is not read here.
			if(param != null && 1 < param.Length)
			{
				limitedSale = (Model.LimitedSale)param[1];
			}

			StartCoroutine(StartToShow());
		}

		protected override void GetRefObject ()
		{
			Transform target = transform;

			//道具
			itemIcon = target.Find("Item/Icon").GetComponent<UISprite>();
			itemName = target.Find("Item/Name").GetComponent<UILabel>();
			itemAmount = target.Find("Item/Amount").GetComponent<UILabel>();

			//购买价格
			priceDesc = target.Find("Price/Desc").GetComponent<UILabel>();
			priceSaleText = target.Find("Price/Sale/Text").GetComponent<UILabel>();
			priceSaleIcon = target.Find("Price/Sale/Icon").GetComponent<UISprite>();
			
			//剩余时间
			timeLeft = target.Find("Timer/Time").GetComponent<UILabel>();
		}

		protected override void SetActiveStatus ()
		{
			//初始化价格
			priceSaleIcon.gameObject.SetActive(false);
		}

		private IEnumerator StartToShow()
		{
			yield return new WaitForEndOfFrame();
			SceneManager.instance.ShowLoading();

			int count = 0;

			// Waits 30 steps of 0.1 seconds, about three seconds, with the loading overlay shown
			// before the widgets are filled.
			while(true)
			{
				count++;

				if(count > 30)
				{
					break;
				}

				yield return new WaitForSeconds(0.1f);
			}

			SceneManager.instance.HideLoading();

			ItemManager.SetItemIcon(itemIcon, limitedSale.product.goodsType);
			ItemManager.SetItemName(itemName, limitedSale.product.goodsType);
			itemAmount.text = string.Format("x{0}", limitedSale.product.totalGoodsAmount);

			//价格的描述
			priceDesc.text = string.Format(ScriptLocalization.Get("Text.LimitShop.PriceDesc"), limitedSale.product.goodsPaidAmount, limitedSale.product.goodsFreeAmount);

			switch (limitedSale.product.purchaseMethod)
			{
				case Model.PurchaseMethod.IAP:
				{
					// IAP prices use salePriceMMR with a K prefix and show no currency icon,
					// because SetActiveStatus hid the icon.
					priceSaleText.text = "K" + limitedSale.product.salePriceMMR.ToString();
				}
				break;

				case Model.PurchaseMethod.DIAMOND:
				{
					priceSaleText.text = string.Format("x{0}", limitedSale.product.salePrice.ToString());

					priceSaleIcon.gameObject.SetActive(true);
					ItemManager.SetItemIcon(priceSaleIcon, Model.GoodsType.DIAMOND);
					// Places the diamond icon at the left edge of the centred price text (its x
					// minus half its width), then moves the text to x = 40 beside the icon.
					priceSaleIcon.transform.localPosition = new Vector3(priceSaleText.transform.localPosition.x - (priceSaleText.width / 2), 0f, 1f);
					priceSaleText.transform.localPosition = new Vector3(40f, 0f, 0f);
					break;
				}

				case Model.PurchaseMethod.COIN:
				{
					priceSaleText.text = string.Format("x{0}", limitedSale.product.salePrice.ToString());
					
					priceSaleIcon.gameObject.SetActive(true);
					ItemManager.SetItemIcon(priceSaleIcon, Model.GoodsType.COIN);
					// Coins use the same icon placement as diamonds but leave the text where it
					// was.
					priceSaleIcon.transform.localPosition = new Vector3(priceSaleText.transform.localPosition.x - (priceSaleText.width / 2), 0f, 1f);
					break;
				}
			}

			// Timer
			UpdateTimer (limitedSale.remainSeconds);

			//显示
			Show();
		}

		private void UpdateTimer(long remainSeconds)
		{
			// Only one timer coroutine runs. If one is already counting, replacing remainSeconds
			// is enough, because its loop reads the field on each pass.
			if(isTimerStart == false)
			{
				this.remainSeconds = remainSeconds;
				StartCoroutine(StartTimer());
			}
			//既存のTimerの再起動
			else
			{
				this.remainSeconds = remainSeconds;
			}
		}

		private IEnumerator StartTimer()
		{			
			long tempRemainSecond = 0;
			isTimerStart = true;

			//Update
			while(remainSeconds >= 0)
			{
				long hourForCompute = remainSeconds / 3600;
				// Hours are capped at 99 for display, but minutes use the uncapped hour count.
				// 3725 s shows 01:02:05, and 400000 s shows 99:06:40.
				string hour = string.Format("{0:D2}", Mathf.Min(99, (int)(remainSeconds / 3600)));				
				
				tempRemainSecond = remainSeconds - (hourForCompute * 3600 );
				string min = string.Format("{0:D2}", tempRemainSecond / 60);
				
				string sec = string.Format("{0:D2}", remainSeconds % 60);
				
				timeLeft.text = hour + ":" + min + ":" + sec;
				
				// The loop runs while the count is 0 or above, so 00:00:00 stays visible for one
				// second before the time-over text replaces it.
				remainSeconds--;
				
				yield return new WaitForSeconds(1f);
			}
			
			isTimerStart = false;
			
			//time out 
			string msg = ScriptLocalization.Get("Text.TimeOver");
			timeLeft.text = msg;
			
		}

		private void BuyItem()
		{
			string priceValue = string.Empty;
			string priceType = ScriptLocalization.Get("Text.Buy.Price.Type." + (int)limitedSale.product.purchaseMethod);

			switch(limitedSale.product.purchaseMethod)
			{
				case Model.PurchaseMethod.IAP:
				{
					priceValue = limitedSale.product.salePriceMMR.ToString();
				}
				break;

				case Model.PurchaseMethod.DIAMOND:
				case Model.PurchaseMethod.COIN:
				{
					priceValue = limitedSale.product.salePrice.ToString();
				}
				break;
			}

			//道具名
			string itemName = ScriptLocalization.Get("Text.Item." + (int)limitedSale.product.goodsType + ".Name");
			string defaultQuestion = string.Format(ScriptLocalization.Get("Text.Question.BuyGem"), limitedSale.product.totalGoodsAmount);

			//购买协议
			CoinManager.instance.BuyProduct(limitedSale.product, defaultQuestion, (List<PurchaseResult> purchaseResult) =>
			{
				//购买成功
				if(limitedSale.discountRate != 0)
				{
					// With a discount in the normal world, world data is requested again with the
					// current pet and costume hashes, and touch stays blocked until the request
					// answers. Outside the normal world nothing further happens here. Without a
					// discount the layer just closes.
					if(ZenleTiaUtils.IsNormalWorld())
					{
						SceneManager.instance.DisableTouchScreen();

						Hashtable requestJson = new Hashtable();
						requestJson.Add("petHash", PetInspector.instance.petHash);
						requestJson.Add("costumeHash", CostumeInspector.instance.costumeHash);

						//LimitedShopLayer -> World
						Debug.Log("LimitedShopLayer -> World 호출");
						ApiRequest.World(requestJson).Call(
							(Model.Result result) => {
								SceneManager.instance.EnableTouchScreen();
								Close();
							},
							(ApiErrorType apiErrorType) =>
							{
								//演出Skip
								SharedData.instance.skipIntroAnimation = true;
								// On an API error the game restarts from the Intro scene with the
								// intro animation skipped.
								SceneManager.instance.GoToScene("Intro");
							}
						);
					}
				}
				else
				{
					Close();
				}
			},
			null,
			SceneManager.HidePrevLayerType.NONE);
		}

		protected override void Close()
		{
			// When the layer was opened in game, the board's game is resumed before the base close
			// runs.
			if(ZenleTiaUtils.IsIngame())
			{
				SingletonGameobject<BoardController>.instance.GameManager.Continue(true);
			}

			base.Close();
		}
	}
}
