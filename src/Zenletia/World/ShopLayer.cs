/*
 * Builds and runs the shop popup with five tabbed product lists. Initialize stores the starting
 * group and optional callbacks, asks IAP for its product list and starts the Show coroutine. Show
 * waits briefly for store products, hides the heart or spade tab depending on the battle state,
 * and requests the shop catalogue from the server. Once productsMap arrives it fills each panel
 * from a prefab and clicks the tab for the starting group. Tab clicks go through _onClickTab to a
 * Select method, which shows one panel and sets the banner message from that group's products. Buy
 * hands purchases to CoinManager, and releasing the layer refreshes the menu through a World
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Menu;
using Zenletia.Support;

namespace Zenletia.World
{
	public class ShopLayer : LayerManager
	{
		// TAB
		RadioButton _tabGem;
		RadioButton _tabCoin;
		RadioButton _tabHeart;
		RadioButton _tabSpade;
		RadioButton _tabSpecial;

		// PANEL
		GameObject gemPanel;
		GameObject coinPanel;
		GameObject heartPanel;
		GameObject spadePanel;
		GameObject requestHeart;
		GameObject specialPanel;

		// DESCRIPTION
		UILabel description;
		GameObject specialEventImg;
		GameObject jagumTermObj;
		GameObject teukjungTermObj;

		// params
		ProductGroup productGroup;

		// models
		Dictionary<string, List<Product>> productsMap;
		/// <summary>
		/// The three lucky-bag fields are public so item rows built with this layer can reach them;
		/// luckyBagMap and luckyBagAvailable are filled from the shop response.
		/// </summary>
		public Dictionary<string, LuckyBagReward> luckyBagMap;
		public List<LimitedSale> luckyBagLimitedSale = new List<LimitedSale>();
		public List<string> luckyBagAvailable;
		List<LimitedSale> specialShop;

		// RUNTIME
		Action onCancel;
		Action onClose;

		GameObject noItemObj;

		/// <summary>
		/// Row pitch in local units: row i sits at y = -(i * 130), so the third row (i = 2) sits at
		/// -260.
		/// </summary>
		int frameHeight = 130;

		public ShopLayer() { }

		/// <summary>
		/// Compares the clicked index with each tab's own index rather than a fixed order, so the
		/// mapping holds whatever indices the radio group assigns. The no-item notice is hidden on
		/// every click, and only SelectSpecial can turn it back on.
		/// </summary>
		private void _onClickTab(int index) {
			noItemObj.SetActive(false);
			if (index == _tabCoin.index)
				SelectCoin();
			else if (index == _tabGem.index)
				SelectGem();
			else if (index == _tabHeart.index)
				SelectHeart();
			else if (index == _tabSpade.index)
				SelectSpade();
			else if (index == _tabSpecial.index)
				SelectSpecial();
		}

		////////////
		//INITIALIZE
		public override void Initialize(params object[] param) {
			base.Initialize(param);

			// param[0] must be a ProductGroup; it picks the tab that is opened once loading ends.
			productGroup = (ProductGroup)param[0];

			// onCancel is read only when exactly two parameters are passed, and onClose only when
			// exactly three, so a three-parameter call leaves onCancel null and Close falls
			// through to onClose.
			if (param.Length == 2) {
				onCancel = (Action)param[1];
			}

			if (param.Length == 3) {
				onClose = (Action)param[2];
			}

			// Requested before Show starts so the polling loop there can see ProductCount rise.
			SingletonGameobject<IAP>.instance.RequestProductList();

			StartCoroutine(Show());
		}

		protected override Vector3 GetInitPosition() {
			return new Vector3(0, -80, 0);
		}

		protected override void GetRefObject() {
			//tap
			_tabGem = transform.Find("Tab/Gem_Tab").gameObject.AddComponent<RadioButton>();
			_tabCoin = transform.Find("Tab/Coin_Tab").gameObject.AddComponent<RadioButton>();
			_tabHeart = transform.Find("Tab/Heart_Tab").gameObject.AddComponent<RadioButton>();
			_tabSpade = transform.Find("Tab/Spade_Tab").gameObject.AddComponent<RadioButton>();
			_tabSpecial = transform.Find("Tab/Special_Tab").gameObject.AddComponent<RadioButton>();

			//tab obj
			_tabGem.OnMouseClick += _onClickTab;
			_tabCoin.OnMouseClick += _onClickTab;
			_tabHeart.OnMouseClick += _onClickTab;
			_tabSpade.OnMouseClick += _onClickTab;
			_tabSpecial.OnMouseClick += _onClickTab;

			//tap group
			MGRRadioButtons.SetGroup("shop", new RadioButton[] {
				_tabCoin,
				_tabGem,
				_tabHeart,
				_tabSpade,
				_tabSpecial
			});

			// body
			gemPanel = transform.Find("Body/GemList").gameObject;
			coinPanel = transform.Find("Body/CoinList").gameObject;
			heartPanel = transform.Find("Body/HeartList").gameObject;
			spadePanel = transform.Find("Body/SpadeList").gameObject;
			requestHeart = transform.Find("Body/Req_Heart").gameObject;
			jagumTermObj = transform.Find("Body/Caution_Text1").gameObject;
			teukjungTermObj = transform.Find("Body/Caution_Text2").gameObject;

			// description
			description = transform.Find("Banner/Description").GetComponent<UILabel>();
			specialEventImg = transform.Find("Banner/Special_Text").gameObject;

			// panel
			specialPanel = transform.Find("Body/SpecialList").gameObject;

			// no item
			noItemObj = transform.Find("Body/NoItem").gameObject;
		}

		/// <summary>
		/// Starts with every list panel, the heart-request button, both caution texts and the event
		/// image hidden; the description label and noItemObj are not touched here.
		/// </summary>
		protected override void SetActiveStatus() {
			gemPanel.SetActive(false);
			coinPanel.SetActive(false);
			heartPanel.SetActive(false);
			spadePanel.SetActive(false);
			requestHeart.SetActive(false);
			jagumTermObj.SetActive(false);
			teukjungTermObj.SetActive(false);
			specialEventImg.SetActive(false);
			specialPanel.SetActive(false);
		}

		private IEnumerator Show() {
			SceneManager.instance.ShowLoading();

			// Polls the store product count every 0.1 s for at most ten waits. timer reaches 11 on
			// the eleventh check and breaks, so the loading indicator stays up for about one
			// second at most even if no products appear.
			int timer = 0;
			while (SingletonGameobject<IAP>.instance.ProductCount <= 0) {
				timer += 1;
				if (timer > 10)
					break;
				yield return new WaitForSeconds(0.1f);
			}
			SceneManager.instance.HideLoading();

			// Battle modes drop the heart tab and the mini layer, and every other mode drops the
			// spade tab, so only one of the two is offered.
			if (ZenleTiaUtils.IsBattleWorld() || ZenleTiaUtils.IsBattleIngame()) {
                _tabHeart.gameObject.SetActive(false);
                SceneManager.instance.RemoveMiniMiniLayer();
            }
            else {
				_tabSpade.gameObject.SetActive(false);
			}

			// The success callback fills all four catalogue fields; an error closes the layer
			// instead.
			ApiRequest.NewShop().Call(delegate(Result result) {
				productsMap = result.productsMap;

				luckyBagMap = result.luckyBagMap;

				specialShop = result.specialShop;

				luckyBagAvailable = result.luckyBagAvailable;

				Debug.Log("SuccessLoadShop");
			}, delegate(ApiErrorType apiErrorType) {
				Close();
			});

			// Polls until the success callback has set productsMap, because the panels below read
			// it and specialShop.
			while (productsMap == null)
				yield return new WaitForSeconds(0.1f);

			// Every group's rows are built before any tab is clicked, because the Select methods
			// only toggle panels and never build rows.
			AttachProduct(ProductGroup.DIAMOND, "ShopGemItem_preb", gemPanel);
			AttachProduct(ProductGroup.COIN, "ShopCoinItem_preb", coinPanel);
			AttachProduct(ProductGroup.HEART, "ShopHeartItemPreb", heartPanel);
			AttachProduct(ProductGroup.SPADE, "ShopSpadeItemPreb", spadePanel);
			AttachProduct(ProductGroup.SPECIAL, "ShopSpecialItem_preb", specialPanel);

			// Clicking the tab that matches the requested group fires _onClickTab, which shows
			// that panel and its banner text.
			switch (productGroup)
			{
				case ProductGroup.DIAMOND :
					_tabGem.OnClick();
					break;
				case ProductGroup.COIN :
					_tabCoin.OnClick();
					break;
				case ProductGroup.HEART :
					_tabHeart.OnClick();
					break;
				case ProductGroup.SPADE :
					_tabSpade.OnClick();
					break;
                case ProductGroup.SPECIAL:
                    _tabSpecial.OnClick();
                    break;
			}

            GetComponent<UIPanel>().depth = 200;

            Debug.Log("Show전까지 들어오니???");

            Show(null, null);
		}

		/// <summary>
		/// Adds one prefab instance per product to the panel and stacks the rows downward by
		/// frameHeight. A product whose id already names a child of the panel is skipped.
		/// </summary>
		void AttachProduct(ProductGroup productGroup, string prefabName, GameObject panel) {
			if (ProductGroup.SPECIAL.Equals(productGroup))
            {
                GameObject shopItemPreb = AssetBundleManager.instance.LoadFrom<GameObject>("world", prefabName);

				// specialShop comes from the shop response and must be non-null here. Rows are
				// placed by their index in specialShop, so skipped or diverted entries leave their
				// slot empty: if only i = 0 and i = 2 are drawn, they sit at y = 0 and y = -260.
				for(int i = 0 ; i < specialShop.Count ; i++)
				{
                    if (null != panel.transform.Find(specialShop[i].product.productId)) {
                        continue;
                    }

					// Ids must be at least two characters long for Substring. An entry whose id
					// starts with "TP" is appended to luckyBagLimitedSale instead of getting a
					// row, but only when that list already holds something.
					if("TP".Equals(specialShop[i].product.productId.Substring(0, 2)) && 0 < luckyBagLimitedSale.Count)
					{
						luckyBagLimitedSale.Add(specialShop[i]);
						continue;
					}

					GameObject itemObj = NGUITools.AddChild(panel, shopItemPreb);
					itemObj.GetComponent<ShopSpecialItem>().Init(specialShop[i], this);
					itemObj.transform.localPosition = new Vector3(0, -(i * frameHeight), 0);
				}
			}
			else
			{
				// A group missing from productsMap gets no rows.
				if (productsMap.ContainsKey(productGroup.ToString()))
				{
					List<Product> products = productsMap[productGroup.ToString()];
					GameObject shopItemPreb = AssetBundleManager.instance.LoadFrom<GameObject>("world", prefabName);
					for (int i = 0; i < products.Count; i++)
					{
						// DP010 is removed from the list stored in productsMap itself, so later
						// banner checks for this group no longer see it. If it was the last item
						// the loop ends; otherwise the next product moves into index i and is
						// handled in this pass.
						if("DP010"==products[i].productId) {
							products.Remove(products[i]);
							if (i >= products.Count)
								break;
						}
						if (null != panel.transform.Find(products[i].productId))
							continue;

						GameObject itemObj = NGUITools.AddChild(panel, shopItemPreb);
						switch (productGroup)
						{
						case ProductGroup.DIAMOND:
							itemObj.GetComponent<ShopGemItem>().Init(products[i], this);
							// Gem rows: DP009 is pinned to the top (y = 0) and DP001 to the second
							// slot (y = -130), whatever their index. Any other id except DP010
							// uses its index, so i = 3 gives y = -390, and a DP010 row keeps the
							// prefab's position.
							if ("DP001".Equals(products[i].productId))
							{
		                        itemObj.transform.localPosition = new Vector3(0, -frameHeight, 0);
							}
							else if("DP009".Equals(products[i].productId)) {
								itemObj.transform.localPosition = new Vector3(0, 0, 0);
							}
							else if(!"DP010".Equals(products[i].productId))
							{
								itemObj.transform.localPosition = new Vector3(0, -(i * frameHeight), 0);
							}
							break;
						case ProductGroup.COIN:
							itemObj.GetComponent<ShopCoinItem>().Init(products[i], this);
							itemObj.transform.localPosition = new Vector3(0, -(i * frameHeight), 0);
							break;
						case ProductGroup.HEART:
							itemObj.GetComponent<ShopHeartItem>().Init(products[i], this);
							itemObj.transform.localPosition = new Vector3(0, -(i * frameHeight), 0);
							break;
						case ProductGroup.SPADE:
							itemObj.GetComponent<ShopSpadeItem>().Init(products[i], this);
							itemObj.transform.localPosition = new Vector3(0, -(i * frameHeight), 0);
							break;
						}
					}
				}
			}
		}

		public void ShowGemShop(){
			_tabGem.OnClick();
		}

		/// <summary>
		/// Each of these Select methods shows only its own panel, resets its scroll view to the
		/// start and rebuilds the banner text from that group's products.
		/// </summary>
		public void SelectGem() {
			gemPanel.SetActive(true);
			coinPanel.SetActive(false);
			heartPanel.SetActive(false);
			requestHeart.SetActive(false);
			spadePanel.SetActive(false);
			specialPanel.SetActive(false);

			gemPanel.GetComponent<UIScrollView>().ResetPosition();
			DisplayDescriptionMsg(productsMap[ProductGroup.DIAMOND.ToString()]);
		}

		public void SelectCoin() {
			gemPanel.SetActive(false);
			coinPanel.SetActive(true);
			heartPanel.SetActive(false);
			spadePanel.SetActive(false);
			requestHeart.SetActive(false);
			specialPanel.SetActive(false);

			coinPanel.GetComponent<UIScrollView>().ResetPosition();
			DisplayDescriptionMsg(productsMap[ProductGroup.COIN.ToString()]);
		}

		/// <summary>
		/// Only the heart tab also shows the heart-request button.
		/// </summary>
		public void SelectHeart() {
			gemPanel.SetActive(false);
			coinPanel.SetActive(false);
			heartPanel.SetActive(true);
			spadePanel.SetActive(false);
			requestHeart.SetActive(true);
			specialPanel.SetActive(false);

			heartPanel.GetComponent<UIScrollView>().ResetPosition();
			DisplayDescriptionMsg(productsMap[ProductGroup.HEART.ToString()]);
		}

		void SelectSpade() {
			gemPanel.SetActive(false);
			coinPanel.SetActive(false);
			heartPanel.SetActive(false);
			spadePanel.SetActive(true);
			requestHeart.SetActive(false);
			specialPanel.SetActive(false);

			spadePanel.GetComponent<UIScrollView>().ResetPosition();
			DisplayDescriptionMsg(productsMap[ProductGroup.SPADE.ToString()]);
		}

		/// <summary>
		/// The special tab sets no banner text, so it keeps whatever the previous tab wrote. The
		/// no-item notice shows when specialShop is null or empty.
		/// </summary>
		void SelectSpecial() {
			gemPanel.SetActive(false);
			coinPanel.SetActive(false);
			heartPanel.SetActive(false);
			spadePanel.SetActive(false);
			requestHeart.SetActive(false);
			specialPanel.SetActive(true);

			specialPanel.GetComponent<UIScrollView>().ResetPosition();

			if (null == specialShop || 0 >= specialShop.Count) {
				noItemObj.SetActive(true);
			}
		}

		private enum MSG_TYPE
		{
			NONE, BONUS, PAYBACK, DISCOUNT, BOUNS_ITEM
		}

		/// <summary>
		/// The first product with a nonzero bonusAmount, discountRate or bundleGoodsType decides
		/// the message, and each product is checked in that order. For example, [{bonus 0, discount
		/// 10}, {bonus 50}] stops at the first product with DISCOUNT. Special messages sit at y =
		/// -20 with the event image shown; the normal message sits at y = 0 with the image hidden.
		/// </summary>
		private void DisplayDescriptionMsg(List<Product> products) {
			MSG_TYPE descriptionType = MSG_TYPE.NONE;
			
			foreach (Product product in products) {
				if (0 != product.bonusAmount) {
					descriptionType = MSG_TYPE.BONUS;
					break;
				}
				
				if (0 != product.discountRate) {
					descriptionType = MSG_TYPE.DISCOUNT;
					break;
				}
				
				if (0 != (int)product.bundleGoodsType) {
					descriptionType = MSG_TYPE.BOUNS_ITEM;
					break;
				}
			}
			
			switch (descriptionType) {
			case MSG_TYPE.BONUS:
				description.text = ScriptLocalization.Get("Text.Shop.Message.Bonus");
				description.gameObject.transform.localPosition = new Vector3(-270, -20, 0);
				specialEventImg.SetActive(true);
				break;
			case MSG_TYPE.DISCOUNT:
				description.text = ScriptLocalization.Get("Text.Shop.Message.Discount");
				description.gameObject.transform.localPosition = new Vector3(-270, -20, 0);
				specialEventImg.SetActive(true);
				break;
			case MSG_TYPE.PAYBACK:
				description.text = ScriptLocalization.Get("Text.Shop.Message.Payback");
				description.gameObject.transform.localPosition = new Vector3(-270, -20, 0);
				specialEventImg.SetActive(true);
				break;
			case MSG_TYPE.BOUNS_ITEM:
				description.text = ScriptLocalization.Get("Text.Shop.Message.Bonus");
				description.gameObject.transform.localPosition = new Vector3(-270, -20, 0);
				specialEventImg.SetActive(true);
				break;
			case MSG_TYPE.NONE :
				description.text = ScriptLocalization.Get("Text.Shop.Message.Normal");
				description.gameObject.transform.localPosition = new Vector3(-270, 0, 0);
				specialEventImg.SetActive(false);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Purchase handling is left to CoinManager. Its callback opens the costume result layer
		/// with results[1] when the results list has a non-null second entry.
		/// </summary>
		public void Buy(Product product, string message) {
			CoinManager.instance.BuyProduct(product, message, delegate(List<PurchaseResult> results) {
				if (results != null && 1 < results.Count && null != results[1])
				{
					// In game, the result layer hides only one previous layer and gets a callback
					// that runs onCancel; elsewhere it hides all previous layers and gets no
					// callback.
					if (ZenleTiaUtils.IsIngame()) {
						SceneManager.instance.ShowLayer("CostumeSpinResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] {product, results[1], null, (Action)delegate () {
							onCancel();
						}});
					} else {
                        SceneManager.instance.ShowLayer("CostumeSpinResultLayer", SceneManager.HidePrevLayerType.ALL, new object[] {product, results[1], null, null });
                    }
				}

				var productId = product.productId;

				// For these three ids the same amount is logged as bought and then as used
				// (negated), so the two entries net to zero in the item log.
				if ("HP003".Equals(productId) || "HP004".Equals(productId) || "MP004".Equals(productId)) {
					ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.BUY_ITEM, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(product.goodsType), product.totalGoodsAmount, "");
					ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.USE_ITEM, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(product.goodsType), -product.totalGoodsAmount, "");
				}
		},  () => {
			}, SceneManager.HidePrevLayerType.NONE);
		}

		/// <summary>
		/// Destroys each panel child named after one of the given product ids; ids with no matching
		/// child are ignored.
		/// </summary>
		private void DestoryOldProduct(List<Product> products, GameObject panel) {
			foreach (Product product in products) {
				Transform target = panel.transform.Find(product.productId);

				if (target != null)
					NGUITools.Destroy(target.gameObject);
			}
		}

		private void RequestHeart() {
			MenuManager.instance.ShowRequestHeart();
		}

		/// <summary>
		/// The callbacks run after the layer is hidden. onCancel takes precedence when both are
		/// set, and with neither set only the hide happens.
		/// </summary>
		public void Close() {
            SceneManager.instance.HideLayer(() =>
                {
					if (null != onCancel)
					{
						onCancel();
					}
					else if (null != onClose)
					{
                    	onClose();
					}
                });
		}

		/// <summary>
		/// Touch input stays disabled until the World response is handled. On error the game goes
		/// to the Intro scene with the intro animation skipped, and touch is not re-enabled here.
		/// </summary>
		public void UpdateMenu() {
			SceneManager.instance.DisableTouchScreen();

			var param = new Hashtable();
			param.Add("petHash", PetInspector.instance.petHash);
			param.Add("costumeHash", CostumeInspector.instance.costumeHash);
			UserMagicTower tempMagicTower = null;
			// The magic tower state is deep-copied before the request and written back after
			// SetMenu, so SharedData.magicTower ends the call with its pre-request contents.
			if (ZenleTiaUtils.IsMagicTower()) {
				tempMagicTower = SharedData.instance.magicTower.DeepCopy();
			}

			Debug.Log("ShopLayer World호출");
			ApiRequest.World(param).Call(delegate(Result result) {
				SharedData.instance.isShopNewTag = result.isShopNewTag;
				SharedData.instance.isShopPackageTag = result.isShopPackageTag;
				if (MenuManager.instance != null) {
					MenuManager.instance.SetMenu(result);
				}

				if (ZenleTiaUtils.IsMagicTower()) {
					SharedData.instance.magicTower = tempMagicTower;
				}
				SceneManager.instance.EnableTouchScreen();
			}, apiErrorType => {
				SharedData.instance.skipIntroAnimation = true;
				SceneManager.instance.GoToScene("Intro");
			});
		}

		/// <summary>
		/// The menu refresh is requested before the base release runs.
		/// </summary>
		public override void Release(Action action)
		{
			UpdateMenu();
			base.Release(action);
		}

		private void ShowLineJagumTerms() {
			SingletonGameobject<SNS>.instance.ShowSNSJagumTerms();
		}

		private void ShowLineTeukjungTerms() {
			SingletonGameobject<SNS>.instance.ShowSNSTeukjungTerms();
		}

		public void SpecialItemTimer(LimitedSale limitedSale, UILabel timeLabel)
		{
			StartCoroutine(ItemTimer(limitedSale, timeLabel));
		}

		/// <summary>
		/// Counts down the LimitedSale object itself, so every holder of it sees remainSeconds
		/// drop. The loop runs while remainSeconds is at least zero, so a value of 0 is still shown
		/// once.
		/// </summary>
		public IEnumerator ItemTimer(LimitedSale limitedSale, UILabel timeLabel)
		{
			if (null == timeLabel)
			{
				yield break;
			}

			float oneSec = 1f;

			while (0 <= limitedSale.remainSeconds)
			{
				TimeSpan timeSpan = new TimeSpan(0, 0, (int)limitedSale.remainSeconds);

				// TotalHours is fractional, so anything over 23 hours uses the day format. 5400 s
				// shows hours 1, minutes 30; 84600 s (23.5 h) shows days 0, hours 23; 90000 s
				// shows days 1, hours 1.
				if (23 >= timeSpan.TotalHours)
				{
					timeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Hour"), timeSpan.Hours, timeSpan.Minutes);
				}
				else
				{
					timeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Day"), timeSpan.Days, timeSpan.Hours);
				}

				yield return new WaitForSeconds(oneSec);
				// The decrement comes after the wait, so the first label shows the value at call
				// time.
				limitedSale.remainSeconds -= (long)oneSec;
			}
		}
	}
}
