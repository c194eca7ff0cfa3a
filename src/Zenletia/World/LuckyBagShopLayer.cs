/*
 * Lists the lucky bags on sale and runs their purchase. Initialize can take a reward map keyed by
 * product id and a list of sales, which it sorts by product id. After the store product list
 * request completes, it either shows the sales it was given or fetches them from the shop API, and
 * it closes if that call fails. Show clones one row per sale and wires it to the detail and buy
 * handlers. A purchase disables every row until it is confirmed, cancelled or has failed, then
 * updates the row and opens LuckyBagResultLayer with the product, its reward and the purchase
 * results.
 */
namespace Zenletia.World {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using Zenletia.Common;
  using Zenletia.Support;
  using Zenletia.Model;
  using Zenletia.Extensions;

  public class LuckyBagShopLayer : LayerManager {

    private GameObject _luckyBagList;
    private GameObject _luckyBagListItem;
    private GameObject _jagumTermObj;
    private GameObject _teukjungTermObj;

    private Dictionary<string, LuckyBagReward> _luckyBagMap;

    private List<LuckyBagShopItem> _luckyBagListItems = new List<LuckyBagShopItem>();

    private List<LimitedSale> _products;

    public override void Initialize(object[] param) {
      base.Initialize(param);

      if (param != null && 0 < param.Length) {
        // A direct cast, so a value of the wrong type throws here rather than becoming null.
        _luckyBagMap = (Dictionary<string, LuckyBagReward>)param[0];
      }

      if (param != null && 1 < param.Length) {
        this._products = (List<LimitedSale>)param[1];

        // Sorts only when there are two or more sales, using string comparison of the product ids,
        // so "TP01" comes before "TP02".
        if (this._products != null && 1 < this._products.Count) {
          _products.Sort((LimitedSale a, LimitedSale b) => { return a.product.productId.CompareTo(b.product.productId); });
        }
      }

      // The list is built only after the store product list request completes. Opened with no parameters (the
      // menu's button, the event popup), the bags and their sales come from the shop's reply, as the shop passes them.
      StartCoroutine(ZenleTiaUtils.RequestIapProductList(() => {
        if (this._products != null) {
          Show();
          return;
        }
        ApiRequest.NewShop().Call((Result result) => {
          _luckyBagMap = result.luckyBagMap;
          // Keeps only sales whose product id starts with "TP"; an id shorter than two characters
          // would throw in Substring.
          _products = result.specialShop.FindAll((LimitedSale sale) => "TP".Equals(sale.product.productId.Substring(0, 2)));
          Show();
        }, (ApiErrorType apiErrorType) => {
          Close();
        });
      }));
    }

    protected override void GetRefObject() {
      Transform parentTransform = this.transform;
      this._luckyBagList = parentTransform.Find("Body/LuckyBagList").gameObject;
      this._luckyBagListItem = parentTransform.Find("Body/LuckyBagListItem").gameObject;
      this._jagumTermObj = this.transform.Find("Body/Caution_Text1").gameObject;
      this._teukjungTermObj = this.transform.Find("Body/Caution_Text2").gameObject;
    }

    protected override void SetActiveStatus() {
      _luckyBagListItem.SetActive(false);
    }

    /// <summary>
    /// Needs _products to be set. The tracking list is cleared, and then each sale adds a freshly
    /// cloned, active row under the list.
    /// </summary>
    private void Show() {
      _luckyBagListItems.Clear();
      for (int i = 0; i < _products.Count; i++) {
        GameObject luckyBagShopItem = NGUITools.AddChild(_luckyBagList, _luckyBagListItem);
        luckyBagShopItem.SetActive(true);

        LuckyBagShopItem item = luckyBagShopItem.GetComponent<LuckyBagShopItem>();
        item.Init(_products[i]);
        item.OnDetail = LuckyBagDetail;
        item.OnBuy = LuckyBagBuy;

        _luckyBagListItems.Add(item);
      }

      // Resets the scroll view and lays out the grid after all rows are added.
      this._luckyBagList.GetComponent<UIScrollView>().ResetPosition();
      this._luckyBagList.GetComponent<UIGrid>().Reposition();

      // Both caution texts show only when the saved LANGUAGE preference equals "Japanese"; a
      // missing key gives an empty string, which hides them.
      if (PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Japanese.ToString())) {
        _jagumTermObj.SetActive(true);
        _teukjungTermObj.SetActive(true);
      } else {
        _jagumTermObj.SetActive(false);
        _teukjungTermObj.SetActive(false);
      }

      Show(null, null);
    }

    /// <summary>
    /// Opens the detail layer over this one only when the reward map has the product; otherwise the
    /// click does nothing.
    /// </summary>
    private void LuckyBagDetail(LimitedSale limitedSale) {

      if (_luckyBagMap.ContainsKey(limitedSale.product.productId) == true) {
        SceneManager.instance.ShowLayer("LuckyBagDetailLayer", SceneManager.HidePrevLayerType.NONE, new object[] { limitedSale.product, _luckyBagMap[limitedSale.product.productId] });
      }
    }

    private void LuckyBagBuy(LuckyBagShopItem luckyBagShopItem, LimitedSale limitedSale) {

      User user = SingletonGameobject<LocalInfo>.instance.User;

      // Only a strictly smaller balance is refused, so 100 diamonds can still buy a bag priced at
      // 100. The refusal popup offers the diamond shop.
      if (user.totalDiamond < limitedSale.product.salePrice) {
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
                                                                ScriptLocalization.Get("Text.DiamondLack"), UIWidget.Pivot.Center, () => {

                                                                  SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { ProductGroup.DIAMOND });
                                                                });
      } else {
        // Rows stay disabled until the cancel callback, the error callback or the completion
        // popup's callback turns them back on.
        SetLuckyBagListItemsActive(false);

        string description = string.Format(ScriptLocalization.Get("Text.Costume.Buy.Description"), limitedSale.product.salePrice);

        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, description, UIWidget.Pivot.Center, () => {
          Hashtable param = new Hashtable();
          param.Add("productId", limitedSale.product.productId);
          ApiRequest.LuckyBagBuy(param).Call((Result result) => {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.Complete"), UIWidget.Pivot.Center, () => {
              SetLuckyBagListItemsActive(true);

              // Refreshes this row with the sale it was bought from, after the player dismisses
              // the completion popup.
              luckyBagShopItem.UpdateLuckyBagShopItem(limitedSale);

              if (_luckyBagMap.ContainsKey(limitedSale.product.productId) == true) {

                // 보물상자 인게임 진입 전 보유 하고 있던 아이템 수 갱신
                if (ZenleTiaUtils.IsIngame() && result.purchaseResults != null && result.purchaseResults.Count > 0) {
                  for (int i = 0; i < result.purchaseResults.Count; i++) {
                    switch (result.purchaseResults[i].goodsType) {
                      case GoodsType.MISSILE_ITEM:
                      case GoodsType.HINT_ITEM:
                      case GoodsType.SHUFFLE_ITEM:
                      case GoodsType.HAMMER_ITEM:
                        SingletonGameobject<BoardController>.instance.GameManager.AddItem(result.purchaseResults[i].goodsType, result.purchaseResults[i].amount);
                        break;
                    }
                  }
                }

                // The result layer opens only for products in the reward map, and it takes the
                // same three parameters LuckyBagResultLayer.Initialize reads by index.
                SceneManager.instance.ShowLayer("LuckyBagResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { limitedSale.product, _luckyBagMap[limitedSale.product.productId], result.purchaseResults });
              }
            });
          },
          (ApiErrorType apiErrorType) => {
            SetLuckyBagListItemsActive(true);

            // Only the pet and costume max-level errors show a message; other errors just
            // re-enable the rows.
            switch (apiErrorType) {
              case ApiErrorType.PET_ALREADY_MAX_LEVEL:
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE,
                                                                              ScriptLocalization.Get("Text.Pet.Buy.HasFull"), UIWidget.Pivot.Center);
                break;
              case ApiErrorType.COSTUME_ALREADY_MAX_LEVEL:
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE,
                                                                              ScriptLocalization.Get("Text.Costume.Buy.HasFull"), UIWidget.Pivot.Center);
                break;
            }
          });
        }, () => {
          SetLuckyBagListItemsActive(true);
        });
      }
    }

    /// <summary>
    /// Enables or disables every tracked row together, so only one purchase can be pending at a
    /// time.
    /// </summary>
    private void SetLuckyBagListItemsActive(bool isActive) {
      for (int i = 0; i < _luckyBagListItems.Count; i++) {
        _luckyBagListItems[i].SetActive(isActive);
      }
    }

    private void ShowLineJagumTerms() {
      SingletonGameobject<SNS>.instance.ShowSNSJagumTerms();
    }

    private void ShowLineTeukjungTerms() {
      SingletonGameobject<SNS>.instance.ShowSNSTeukjungTerms();
    }

    /// <summary>
    /// In game, the hide callback resumes the board's GameManager; otherwise the layer hides with
    /// no callback.
    /// </summary>
    void Close() {

      Action closeComplete = null;

      if (Zenletia.Support.ZenleTiaUtils.IsIngame()) {
        closeComplete = () => {
          SingletonGameobject<BoardController>.instance.GameManager.Continue(true);
        };
      }

      SceneManager.instance.HideLayer(closeComplete);
    }

    void ShowProbabilityTable() {
      SingletonGameobject<SNS>.instance.ShowSNSGachaProbabilityTable();
    }
  }
}
