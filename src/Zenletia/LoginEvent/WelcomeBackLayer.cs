/*
 * Builds the welcome-back popup from the shared comeback info, with three panels: daily login
 * rewards, a stepped heart gift, and a timed package offer in a sliding tab. Initialize caches the
 * child objects first, then fills each panel from the same userComebackInfo reference, so the
 * lookups must run before any Show method. Successful gift claims replace that shared info and the
 * product table, then redraw the gift panel. Rewards claimed today and gift results are also sent
 * to the item and money logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Common;
using Zenletia.World;
using GrowthyCode = Zenletia.Model.GrowthyCode;
using System;

namespace Zenletia.LoginEvent
{
	public class WelcomeBackLayer : WorldPopupLayer
	{
		private GameObject[] rewardDays = new GameObject[3];
		private GameObject[] rewardDayItems = new GameObject[3];

		private GameObject[] giftStep = new GameObject[3];
		private GameObject giftProgress;
		private GameObject giftAcceptButton;

		private TweenPosition packageTab;
		private UISprite packageTabDirection;
		private UILabel packageTimer;
		private UILabel packagePrice;
		private GameObject packageBuyButton;
		private GameObject[] packageItems = new GameObject[2];
		private Vector3[] packageTabPosition = new Vector3[2];
		private bool isTogglePackage;

		private UserComebackInfo userComebackInfo;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			userComebackInfo = SharedData.instance.userComebackInfo;
			SetRefObject();
			SetData();
			ShowReward();
			ShowGift();
			ShowPackage();
			StartCoroutine(AutoSlidePackage());
			Show();
		}

		/// <summary>
		/// The popup's starting position is 430 units above the centre.
		/// </summary>
		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0f, 430f, 0f);
		}

		private void SetRefObject()
		{
			//Reward

			for (int i = 0; i < rewardDays.Length; i++)
			{
				// Reward day objects are named "1" to "3" under the list, so index i maps to child
				// i + 1.
				rewardDays[i] = transform.Find("Body/Reward/List/" + (i + 1)).gameObject;
				rewardDayItems[i] = rewardDays[i].transform.Find("List/Item").gameObject;

				// All three reward slots start hidden; ShowRewardItem later turns on one slot per reward.
				for (int j = 0; j < 3; j++)
				{
					rewardDayItems[i].transform.Find((j + 1).ToString()).gameObject.SetActive(false);
				}
			}
            
			//Gift

			for (int i = 0; i < giftStep.Length; i++)
			{
				giftStep[i] = transform.Find("Body/Gift/Step/" + (i + 1)).gameObject;
			}

			// The accept button is a child of the progress object, so both come from the same
			// subtree.
			giftProgress = transform.Find("Body/Gift/Progress").gameObject;
			giftAcceptButton = transform.Find("Body/Gift/Progress/Go").gameObject;

			packageTab = transform.Find("Package").GetComponent<TweenPosition>();
			packageTabDirection = transform.Find("Package/Tab/Direction").GetComponent<UISprite>();
			// Package item slots stay hidden until ShowPackage fills them.
			for (int i = 0; i < packageItems.Length; i++)
			{
				packageItems[i] = transform.Find("Package/Item/List/" + (i + 1)).gameObject;
				packageItems[i].SetActive(false);
			}
			packageTimer = transform.Find("Package/Time/Text").GetComponent<UILabel>();
			packagePrice = transform.Find("Package/Buy/Text").GetComponent<UILabel>();
			packageBuyButton = transform.Find("Package/Buy").gameObject;
		}

		private void SetData()
		{
			// The tween's from and to points are kept as the closed and open rest positions that
			// SlidePackage compares against.
			packageTabPosition[0] = packageTab.from;
			packageTabPosition[1] = packageTab.to;

			// This clears the flag on the shared instance, so the popup is treated as already seen
			// for today's first login.
			SharedData.instance.userComebackInfo.todayFirstLogin = false;
		}

		/*
		================================================
		Reward
		================================================
		*/


		private void ShowReward()
		{
			// Reward lists are read by index 0 to 2, so userComebackReward needs at least three
			// entries.
			for (int i = 0; i < rewardDays.Length; i++)
			{
				ShowRewardItem(rewardDayItems[i], userComebackInfo.userComebackReward[i].rewards);

				if (userComebackInfo.userComebackReward[i].complete)
				{
					StartCoroutine(ShowComplete(i));
				}

				// Only the entry marked today is logged, so each of its goods is recorded once
				// when the popup opens.
				if (userComebackInfo.userComebackReward[i].today)
				{
					for (int j = 0; j < userComebackInfo.userComebackReward[i].rewards.Count; j++)
					{
						SendGrowthyData(userComebackInfo.userComebackReward[i].rewards[j]);
					}
				}
			}
		}

		private void ShowRewardItem(GameObject list, List<Goods> reward)
		{
			// Slot i + 1 is filled and shown for reward i; a reward list longer than three has no
			// slot to use.
			for (int i = 0; i < reward.Count; i++)
			{
				ItemManager.SetItemIcon(list.transform.Find(i + 1 + "/Icon").GetComponent<UISprite>(), reward[i].goodsType);
				list.transform.Find(i + 1 + "/Amount").GetComponent<UILabel>().text = "x" + reward[i].amount;
				list.transform.Find((i + 1).ToString()).gameObject.SetActive(true);
			}
		}

		private void SetImage(Transform t, string imageName)
		{
			t.GetComponent<UISprite>().spriteName = imageName;
		}

		private IEnumerator ShowComplete(int index)
		{
			// The one-second delay lets the popup appear before the complete mark shows up.
			yield return new WaitForSeconds(1f);

			rewardDays[index].transform.Find("Complete").gameObject.SetActive(true);
			userComebackInfo.userComebackReward[index].complete = true;
		}

		/*
		================================================
		Gift
		================================================
		*/


		private void enableButton(GameObject go, bool isEnable)
		{
			// Turning off the collider blocks clicks, and the frame is greyed out to match.
			go.GetComponent<BoxCollider>().enabled = isEnable;
			go.transform.Find("Frame").GetComponent<UISprite>().GrayScale(!isEnable);
		}

		private void ShowGift()
		{
			if (!userComebackInfo.userComebackGift.spinActive)
			{
				enableButton(giftAcceptButton, false);
			}

			for (int i = 0; i < giftStep.Length; i++)
			{
				// Steps are 1-based, so a step of 2 lights the second marker; only the current
				// step redraws the progress bar, and a step outside 1 to 3 leaves it untouched.
				if (userComebackInfo.userComebackGift.step == (i + 1))
				{
					giftStep[i].transform.Find("On").gameObject.SetActive(true);
					giftStep[i].transform.Find("Off").gameObject.SetActive(false);
					ShowProgress(userComebackInfo.userComebackGift);
				}
				else
				{
					giftStep[i].transform.Find("On").gameObject.SetActive(false);
					giftStep[i].transform.Find("Off").gameObject.SetActive(true);
				}
			}
		}

		private void ShowProgress(UserComebackGift giftResult)
		{
			int progressBaseSize = 56;
			// The bar is at least 56 wide and grows by up to 374 more, to 430 in full; for example
			// 50 of 100 hearts gives 187 + 56 = 243.
			int maxSize = 430 - progressBaseSize;

			giftProgress.transform.Find("Bar/Progress").GetComponent<UISprite>().width = (int)((float)giftResult.currentUseHeart / giftResult.totalHeart * maxSize) + progressBaseSize;
			giftProgress.transform.Find("Bar/Text").GetComponent<UILabel>().text = giftResult.currentUseHeart + "/" + giftResult.totalHeart;
		}

		private void GetGift()
		{
			Hashtable hashtable = new Hashtable();
			// The server is told which step is being claimed.
			hashtable.Add("step", userComebackInfo.userComebackGift.step);

			ApiRequest.ComebackGift(hashtable)
				.Call((result) =>
				{
					// The product table is rebuilt from the response, keyed by productId.
					SharedData.instance.products.Clear();
					for (int i = 0; i < result.products.Count; i++)
					{
						SharedData.instance.products.Add(result.products[i].productId, result.products[i]);
					}
					// The popup's own reference is moved to the new shared info so later redraws
					// use the updated step and hearts.
					SharedData.instance.userComebackInfo = result.userComebackInfo;
					userComebackInfo = SharedData.instance.userComebackInfo;

					// Only the first purchase result is logged and shown.
					SendGrowthyData(result.purchaseResults[0]);
					ShowGiftProcess(result.purchaseResults[0]);
					ShowGift();
				},
				(code) =>
				{
					// Of the error codes, only these two get a response here; the costume case
					// closes the popup once its notice is dismissed.
					if (code == ApiErrorType.ALL_PETS_COLLECTED)
					{
						SceneManager.instance.ShowLayer("PetAllPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { "TP001" }, null);
					}
					else if (code == ApiErrorType.COSTUME_ALREADY_MAX_LEVEL)
					{
						SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.Costume.Buy.HasFull"), UIWidget.Pivot.Center, () =>
						{
							Close();
						});
					}
				});
		}

		private void ShowGiftProcess(Model.PurchaseResult purchaseResult)
		{
			switch (ZenleTiaUtils.GetPurchaseResultType(purchaseResult))
			{
				case PurchaseResult.PurchaseResultType.PET:
					var pets = new List<UserPet>();
					pets.Add(purchaseResult.userPet);
					SpecialGachaType specialGachaType;
					string bgName;

					// Premium and normal pets open the same gacha layer with a different type and
					// background name.
					if (PetInspector.instance.IsPremiumPet(purchaseResult.userPet.pet))
					{
						specialGachaType = SpecialGachaType.PREMIUM_PET;
						bgName = "TP001";
					}
					else
					{
						specialGachaType = SpecialGachaType.NORMAL_PET;
						bgName = "TP002";
					}
					SceneManager.instance.ShowLayer("PetSimpleGachaLayer", SceneManager.HidePrevLayerType.NONE, new object[] { specialGachaType, bgName, pets }, null);
					break;
				case PurchaseResult.PurchaseResultType.COSTUME:
					SceneManager.instance.ShowLayer("CostumeSpinLayer", SceneManager.HidePrevLayerType.NONE, new object[] { "TP015", purchaseResult }, null);
					break;
			}
		}
		/*
================================================
Package
================================================
*/


		private void ShowPackage()
		{
			// The package shows two goods: the product's total amount and the first bonus reward.
			var itemList = new List<Goods>()
			{
				new Goods()
				{
					goodsType = userComebackInfo.userComebackPackage.product.goodsType,
					amount = userComebackInfo.userComebackPackage.product.totalGoodsAmount
				},
				new Goods()
				{
					goodsType = userComebackInfo.userComebackPackage.rewardGoods[0].goodsType,
					amount = userComebackInfo.userComebackPackage.rewardGoods[0].amount
				}
			};

			for (int i = 0; i < itemList.Count; i++)
			{
				ItemManager.SetItemIcon(packageItems[i].transform.Find("Icon").GetComponent<UISprite>(), itemList[i].goodsType);
				packageItems[i].transform.Find("Amount").GetComponent<UILabel>().text = "x" + itemList[i].amount;
				packageItems[i].gameObject.SetActive(true);
			}

			TimeSpan timeSpan = TimeSpan.FromSeconds(userComebackInfo.remainSeconds);
			// A remainSeconds of 90061 reads "1D 01H 01M"; seconds are dropped.
			packageTimer.text = string.Format("{0:D1}D {1:D2}H {2:D2}M", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);

			packagePrice.text = (IAP.instance.GetPriceString(userComebackInfo.userComebackPackage.product, " "));

			EnableBuyPackage();
		}

		private void EnableBuyPackage()
		{
			// remainBuyCount is compared before it is decremented, and each call lowers it by one.
			if (0 >= userComebackInfo.userComebackPackage.remainBuyCount--)
			{
				enableButton(packageBuyButton, false);
			}
		}

		private void TogglePackage()
		{
			// Setting this flag stops the automatic slide loop at its next check.
			isTogglePackage = true;

			SlidePackage();
		}

		private void SlidePackage()
		{
			var currentPos = packageTab.transform.localPosition;

			// A tab still moving sits at neither rest position, so calls during a tween are
			// ignored.
			if (currentPos != packageTabPosition[0] && currentPos != packageTabPosition[1])
			{
				return;
			}

			// From the closed position it plays forward to open and flips the arrow; from open it
			// plays back.
			if (currentPos == packageTabPosition[0])
			{
				packageTabDirection.spriteName = "welcome_package_arrow_1";
				packageTab.PlayForward();
			}
			else if (currentPos == packageTabPosition[1])
			{
				packageTabDirection.spriteName = "welcome_package_arrow_0";
				packageTab.PlayReverse();
			}
		}

		private IEnumerator AutoSlidePackage()
		{
			// At most four automatic slides run, two seconds apart, unless the user toggles the
			// tab first.
			for (int i = 0; i < 4; i++)
			{
				yield return new WaitForSeconds(2f);
				if (isTogglePackage)
				{
					break;
				}
				SlidePackage();
			}
		}

		private void BuyPackage()
		{
			CoinManager.instance.BuyProduct(
					userComebackInfo.userComebackPackage.product,
					null,
					(results) =>
					{
						// After a successful purchase the remaining count is checked again and the
						// buy button is disabled once it runs out.
						EnableBuyPackage();
					},
					null,
					SceneManager.HidePrevLayerType.NONE);
		}

		private void SendGrowthyData(Goods goods)
		{
			string itemId = ClientEvents.GetItemId(goods.goodsType);

			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.WELCOME_BACK_REWARD, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemId, goods.amount, string.Empty);
			// The same goods are recorded both as an item gain and as a money change.
			ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(goods.goodsType), GrowthyCode.MONEY_CODE.G_WELCOME_BACK_REWARD, goods.amount, true, itemId);
		}

		private void SendGrowthyData(PurchaseResult purchaseResult)
		{
			PurchaseResult.PurchaseResultType resultType = ZenleTiaUtils.GetPurchaseResultType(purchaseResult);
			GrowthyCode.ITEM_CATEGORY category = GrowthyCode.ITEM_CATEGORY.NONE;
			string itemId = string.Empty;
			// Amount stays 1 except for items; a result type not listed leaves category NONE and
			// an empty item id.
			int amount = 1;

			switch (resultType)
			{
				case PurchaseResult.PurchaseResultType.COSTUME:
					category = GrowthyCode.ITEM_CATEGORY.COSTUME;
					itemId = ClientEvents.GetCostumeId(purchaseResult.userCostume.costumeId);
					break;
				case PurchaseResult.PurchaseResultType.ITEM:
					category = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
					itemId = ClientEvents.GetItemId(purchaseResult.goodsType);
					amount = purchaseResult.amount;
					break;
				case PurchaseResult.PurchaseResultType.PET:
					category = GrowthyCode.ITEM_CATEGORY.PET;
					itemId = ClientEvents.GetPetId(purchaseResult.userPet.pet);
					break;
			}
			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.WELCOME_BACK_REWARD, category, itemId, amount, itemId);
		}
	}
}
