namespace Zenletia.World {
  using System;
  using UnityEngine;
  using Zenletia.Model;
  using Zenletia.Support;

  /// <summary>
  /// One lucky bag of LuckyBagShopLayer: its name and text, its diamond price and, for a bag with
  /// a purchase limit, how many the player bought of it. The detail and buy buttons hand the sale
  /// to the layer (OnDetail, OnBuy); a bag bought up to its limit can no longer be bought.
  /// </summary>
  public class LuckyBagShopItem : MonoBehaviour {

    public Action<LimitedSale> OnDetail;
    public Action<LuckyBagShopItem, LimitedSale> OnBuy;

    private LimitedSale _limitedSale;

    private UILabel _title;
    private UILabel _description;
    private UILabel _price;
    private UILabel _boughtCount;
    private GameObject _buyButton;
    private GameObject _soldOut;

    public void Init(LimitedSale limitedSale) {
      Transform t = this.transform;
      _title = t.Find("Title").GetComponent<UILabel>();
      _description = t.Find("Description").GetComponent<UILabel>();
      _price = t.Find("BuyButton/Price").GetComponent<UILabel>();
      _boughtCount = t.Find("BoughtCount").GetComponent<UILabel>();
      _buyButton = t.Find("BuyButton").gameObject;
      _soldOut = t.Find("SoldOut").gameObject;

      gameObject.name = limitedSale.product.productId;
      _title.text = ScriptLocalization.Get("Text.SpecialShop." + limitedSale.product.productId + ".Name");
      _description.text = ScriptLocalization.Get("Text.SpecialShop." + limitedSale.product.productId + ".Description");
      _price.text = limitedSale.product.salePrice.ToString();

      Refresh(limitedSale);
    }

    /// <summary>
    /// Counts the purchase just made and shows the bag's new state.
    /// </summary>
    public void UpdateLuckyBagShopItem(LimitedSale limitedSale) {
      limitedSale.userBoughtCount++;
      Refresh(limitedSale);
    }

    private void Refresh(LimitedSale limitedSale) {
      _limitedSale = limitedSale;

      bool limited = 0 < limitedSale.limitedBuyCount;
      bool soldOut = limited && limitedSale.userBoughtCount >= limitedSale.limitedBuyCount;
      _boughtCount.gameObject.SetActive(limited);
      _boughtCount.text = string.Format("{0}/{1}", limitedSale.userBoughtCount, limitedSale.limitedBuyCount);
      _buyButton.SetActive(!soldOut);
      _soldOut.SetActive(soldOut);
    }

    /// <summary>
    /// Turns the item's buttons on or off while a purchase is pending.
    /// </summary>
    public void SetActive(bool isActive) {
      foreach (BoxCollider collider in GetComponentsInChildren<BoxCollider>(true)) {
        collider.enabled = isActive;
      }
    }

    void Detail() {
      SoundManager.instance.PlaySound("input_common");
      if (OnDetail != null) {
        OnDetail(_limitedSale);
      }
    }

    void Buy() {
      SoundManager.instance.PlaySound("input_common");
      if (OnBuy != null) {
        OnBuy(this, _limitedSale);
      }
    }
  }
}
