/*
 * Builds one entry of the shop's special list from a LimitedSale and handles its buttons. Init
 * must run after Awake has cached the icon sprite and the optional URL texture. It picks a display
 * mode from the first two characters of the product id ("MK", "TP", "LP" or other) and from the
 * goods type, records that mode in three flags, and adds lucky-bag sales to the ShopLayer. Buy and
 * the Open methods read those flags: month packages do nothing on Buy, and lucky-bag and limited
 * entries open their own layers. Every other entry goes through CoinManager.BuyProduct with a
 * confirm message and a callback chosen by goods type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
  public class ShopSpecialItem : MonoBehaviour
  {
    /// <summary>
    /// Optional: stays null when the prefab has no url_image child, which is why the download
    /// callback checks it before use.
    /// </summary>
    private UITexture uiTexture;
    private UISprite iconSprite;
    public UILabel priceLabel;
    [SerializeField]
    private GameObject discount;

    /// <summary>
    /// Set in Init and read by every other method, so Init has to be called before Buy, ShowDetail
    /// or any Open method.
    /// </summary>
    private LimitedSale limitedSale;
    private ShopLayer shopLayer;
    /// <summary>
    /// Mode flags set in Init; a single Init call sets at most one of them, and Buy tests them in
    /// this order.
    /// </summary>
    private bool isMonthPackage;
    private bool isLuckyBag;
    private bool isLimitedShop;

    void Awake()
    {
      // Awake throws if the special_item_icon child or its UISprite is missing, because the Find
      // result is used without a null check.
      iconSprite = transform.Find("special_item_icon").GetComponent<UISprite>();

      Transform urlImage = transform.Find("url_image");
      if (null != urlImage)
      {
        uiTexture = urlImage.GetComponent<UITexture>();
      }
    }

    public void Init(LimitedSale limitedSale, ShopLayer shopLayer)
    {
      this.limitedSale = limitedSale;
      this.shopLayer = shopLayer;

      gameObject.name = this.limitedSale.product.productId;
      isMonthPackage = false;
      // Keys are built from the product id, e.g. id AB3 reads Text.SpecialShop.AB3.Name; LP
      // products overwrite both texts further down.
      transform.Find("text_group/title").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.SpecialShop." + this.limitedSale.product.productId + ".Name");
      transform.Find("text_group/content").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.SpecialShop." + this.limitedSale.product.productId + ".Description");

      Transform limitCount = transform.Find("special_item_icon/count");
      if (null != limitCount)
      {
        // The counter shows only for a positive purchase limit on non-TP products, e.g. limit 3
        // with 1 bought shows 1/3; the text is written even when the counter is hidden. The
        // product id must have at least two characters, or Substring throws.
        limitCount.gameObject.SetActive(0 < this.limitedSale.limitedBuyCount && !"TP".Equals(this.limitedSale.product.productId.Substring(0, 2)));
        limitCount.GetComponent<UILabel>().text = string.Format("{0}/{1}", this.limitedSale.userBoughtCount, this.limitedSale.limitedBuyCount);
      }

      Transform normal = transform.Find("buy_button/Normal");
      Transform buy = transform.Find("buy_button/buy");
      if(null != normal && null != buy)
      {
        // TP and LP entries show the buy child and hide Normal; every other prefix gets the
        // reverse.
        bool isPrice = "TP".Equals(this.limitedSale.product.productId.Substring(0, 2)) || "LP".Equals(this.limitedSale.product.productId.Substring(0, 2));
        buy.gameObject.SetActive(isPrice);
        normal.gameObject.SetActive(!isPrice);
      }

      // The detail button is shown for exactly the types that ShowDetail reacts to: the three
      // special packages and the mystery box.
      Transform detail = transform.Find("special_item_icon/detail");
      if (null != detail)
      {
        switch (this.limitedSale.product.goodsType)
        {
          case GoodsType.SPECIAL_PACKAGE_A:
          case GoodsType.SPECIAL_PACKAGE_B:
          case GoodsType.SPECIAL_PACKAGE_C:
          case GoodsType.MYSTERIOUS_RANDOMBOX:
            detail.gameObject.SetActive(true);
            break;
          default:
            detail.gameObject.SetActive(false);
            break;
        }
      }

      // For random box and random pet, the types ShowProbabilityTable handles, the button keeps
      // its prefab state; all other types hide it.
      Transform ratioButton = transform.Find("special_item_icon/ratio_button");
      if (null != ratioButton)
      {
        switch (this.limitedSale.product.goodsType)
        {
          case GoodsType.MYSTERIOUS_RANDOMBOX:
          case GoodsType.SPECIAL_RANDOM_PET:
            break;
          default:
            ratioButton.gameObject.SetActive(false);
            break;
        }
      }

      // MK products are drawn only from a downloaded title image: the button, icon and text groups
      // are hidden, and the price label is never set.
      if ("MK".Equals(this.limitedSale.product.productId.Substring(0, 2)))
      {
        Transform buttonGroup = transform.Find("buy_button");
        if (null != buttonGroup)
        {
          buttonGroup.gameObject.SetActive(false);
        }

        Transform icon = transform.Find("special_item_icon");
        if (null != icon)
        {
          icon.gameObject.SetActive(false);
        }

        Transform textGroup = transform.Find("text_group");
        if (null != textGroup)
        {
          textGroup.gameObject.SetActive(false);
        }

        // Base path, then the localized texture name, then a .png extension.
        string textureUrl = string.Format("{0}.{1}", "http://cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(limitedSale.titleTextureName), "png");
        // The callback can run later; the texture stays hidden if the download yields null or the
        // prefab has no UITexture.
        MainController.instance.webImageDownloader.Request(textureUrl, null, (Texture2D texture) =>
        {
          if(null != texture && null != uiTexture)
          {
            uiTexture.mainTexture = texture;
            uiTexture.gameObject.SetActive(true);
          }
        });

        // Makes Buy return at once and allows OpenMonthPackageSale to open the package layer.
        isMonthPackage = true;
      }
      else
      {
        switch (this.limitedSale.product.goodsType)
        {
          case GoodsType.SPECIAL_PACKAGE_A:
          case GoodsType.SPECIAL_PACKAGE_B:
          case GoodsType.SPECIAL_PACKAGE_C:
            // Package icons use the last character of the product id, e.g. an id ending in B gives
            // shop_special_package_icon_B.
            iconSprite.spriteName = string.Format("shop_special_package_icon_{0}", this.limitedSale.product.productId.Substring(this.limitedSale.product.productId.Length - 1));
            break;
          default:
            if ("TP".Equals(this.limitedSale.product.productId.Substring(0, 2)))
            {
              // Appends to the ShopLayer's shared list, which OpenLuckyBagShop later passes on; a
              // second Init on the same entry adds the sale again.
              this.shopLayer.luckyBagLimitedSale.Add(this.limitedSale);
              isLuckyBag = true;

              iconSprite.spriteName = "shop_special_icon_lucky_bag";
            }
            else if ("LP".Equals(this.limitedSale.product.productId.Substring(0, 2)))
            {
              isLimitedShop = true;

              iconSprite.spriteName = "shop_special_icon_limited";
              // LP entries swap the per-product texts for one shared limited-shop title and
              // description.
              transform.Find("text_group/title").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.Shop.Limited.Name");
              transform.Find("text_group/content").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.Shop.Limited.Description");
            }
            else
            {
              iconSprite.spriteName = string.Format("shop_special_icon_{0}", this.limitedSale.product.productId.Substring(this.limitedSale.product.productId.Length - 1));                            
            }
            break;
        }
        // Resizes the widget to the newly chosen sprite; only non-MK entries reach this and the
        // price label below.
        iconSprite.MakePixelPerfect();
        priceLabel.text = this.limitedSale.product.salePrice.ToString();
      }

      UILabel labelTime = null;
      Transform transformTime = transform.Find("special_item_icon/time");
      if (null != transformTime)
      {
        labelTime = transformTime.GetComponent<UILabel>();
        // The two extenders and the freezer hide the time label; every other type passes it to
        // ShopLayer.SpecialItemTimer along with the sale.
        switch (this.limitedSale.product.goodsType)
        {
          case GoodsType.HEART_EXTENDER:
          case GoodsType.GAME_FREEZER:
          case GoodsType.SPADE_EXTENDER:
            labelTime.gameObject.SetActive(false);
            break;
          default:
            this.shopLayer.SpecialItemTimer(this.limitedSale, labelTime);
            break;
        }
      }

      discount.SetActive(!0.Equals(limitedSale.product.discountRate));
    }

    /// <summary>
    /// Routes a purchase by mode. Month-package entries return at once, and lucky-bag and limited
    /// entries open their own shops. The rest call CoinManager.BuyProduct with the confirm message
    /// and a callback that presents the result for the goods type.
    /// </summary>
    private void Buy()
    {
      if (isMonthPackage)
      {
        return;
      }
      else if (isLuckyBag)
      {
        OpenLuckyBagShop();
        return;
      }
      else if (isLimitedShop)
      {
        OpenLimitedShop();
        return;
      }

      string message = GetBuyConfirmMessage(limitedSale);

      if (GoodsType.MYSTERIOUS_RANDOMBOX.Equals(limitedSale.product.goodsType))
      {
        CoinManager.instance.BuyProduct(limitedSale.product, message, (List<PurchaseResult> purchaseResult) =>
        {
          ShowRandomBoxBProduct(limitedSale.product, purchaseResult);
        });
      }
      else if(GoodsType.SPECIAL_RANDOM_PET.Equals(limitedSale.product.goodsType))
      {
        // A random pet can be bought only while neither the sale nor PetInspector reports all pets
        // maxed; otherwise the all-maxed popup opens instead.
        if(!limitedSale.petAllMax && !PetInspector.instance.petPremiumSpinAllMax)
        {
          CoinManager.instance.BuyProduct(limitedSale.product, message, (List<PurchaseResult> results) =>
          {
            ShowRandomPetProduct(limitedSale.product, results);
          });
        }
        else
        {
          SceneManager.instance.ShowLayer("PetAllPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { "TP001" });
        }
      }
      else if (GoodsType.SPECIAL_PACKAGE_A.Equals(limitedSale.product.goodsType) || GoodsType.SPECIAL_PACKAGE_B.Equals(limitedSale.product.goodsType) || GoodsType.SPECIAL_PACKAGE_C.Equals(limitedSale.product.goodsType))
      {
        CoinManager.instance.BuyProduct(limitedSale.product, message, (List<PurchaseResult> purchaseResults) => {

          // In a game, bought board items go to the running game and the game resumes after the
          // layer hides. Outside a game the action stays null and the layer only hides.
          System.Action action = null;
          if(ZenleTiaUtils.IsIngame())
          {
            if (null != purchaseResults && 0 < purchaseResults.Count)
            {
              for (int i = 0; i < purchaseResults.Count; i++)
              {
                // Only missile, hint, shuffle and hammer results are given to the board; any other
                // goods in the results are skipped here.
                if (GoodsType.MISSILE_ITEM == purchaseResults[i].goodsType || GoodsType.HINT_ITEM == purchaseResults[i].goodsType || GoodsType.SHUFFLE_ITEM == purchaseResults[i].goodsType || GoodsType.HAMMER_ITEM == purchaseResults[i].goodsType)
                {
                  BoardController.instance.GameManager.AddItem(purchaseResults[i].goodsType, purchaseResults[i].amount);
                }
              }
            }            
            action = () => { BoardController.instance.GameManager.Continue(true); };
          }
          SceneManager.instance.HideLayer(action);
        });
      }
      else
      {
        CoinManager.instance.BuyProduct(limitedSale.product, message, (List<PurchaseResult> purchaseResult) =>
        {
          // Logs one bought item of the product's goods type, then closes the shop.
          ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.BUY_ITEM, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(limitedSale.product.goodsType), 1);
          shopLayer.Close();
        });
      }
    }

    /// <summary>
    /// Stores the sale in SharedData for the package layer to read, then opens that layer hiding
    /// all others; does nothing unless Init marked this entry as a month package.
    /// </summary>
    public void OpenMonthPackageSale()
    {
      if (isMonthPackage)
      {
        SharedData.instance.monthPackageSale = limitedSale;
        SceneManager.instance.ShowLayer("PackageShopLayer", SceneManager.HidePrevLayerType.ALL);
      }
    }

    /// <summary>
    /// Fills Text.Question.BuyItem with the total amount, the localized item name, the price and
    /// the localized price type, in that order; a null sale gives an empty string.
    /// </summary>
    public string GetBuyConfirmMessage(LimitedSale limitedSale)
    {
      if (null == limitedSale)
      {
        return string.Empty;
      }

      string message = string.Empty;
      string priceType = ScriptLocalization.Get("Text.Buy.Price.Type." + (int)limitedSale.product.purchaseMethod);

      switch (limitedSale.product.purchaseMethod)
      {
        case PurchaseMethod.IAP:
          {
            // The IAP price depends on the saved LANGUAGE: Japanese shows the yen price, Chinese
            // the TWD price, and anything else, including an unset key, the dollar price.
            if(PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Japanese.ToString()))
            {
              message = limitedSale.product.originalPriceYen.ToString();
            }
            else if (PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Chinese.ToString()))
            {
              message = limitedSale.product.originalPriceTwd.ToString();
            }
            else
            {
              message = limitedSale.product.originalPriceDollar.ToString();
            }
          }
          break;
        case PurchaseMethod.DIAMOND:
        case PurchaseMethod.COIN:
          {
            // Diamond and coin purchases show the sale price; any other purchase method leaves the
            // price text empty.
            message = limitedSale.product.salePrice.ToString();
          }
          break;
        default:
          break;
      }
      string product = ScriptLocalization.Get("Text.Item." + (int)limitedSale.product.goodsType + ".Name");

      return string.Format(ScriptLocalization.Get("Text.Question.BuyItem"), limitedSale.product.totalGoodsAmount, product, message, priceType);
    }

    public void ShowRandomPetProduct(Product product, List<PurchaseResult> purchaseResults)
    {
      // Only the first purchase result is used, so the list needs at least one entry carrying a
      // userPet.
      UserPet userPet = PetInspector.instance.GetUserPet(purchaseResults[0].userPet.pet);
      List<UserPet> spinPets = new List<UserPet>();
      spinPets.Add(userPet);
      SceneManager.instance.ShowLayer("PetSimpleGachaLayer", SceneManager.HidePrevLayerType.ALL,
        new object[] { SpecialGachaType.PREMIUM_PET, product.productId, spinPets});
    }

    public void ShowRandomBoxBProduct(Product product, List<PurchaseResult> purchaseResults)
    {
      // The spin layer receives the product and only the first purchase result.
      SceneManager.instance.ShowLayer("MysterySpinLayer", SceneManager.HidePrevLayerType.ALL, new object[] { product, purchaseResults[0] });
    }

    public void OpenLuckyBagShop()
    {
      if (isLuckyBag)
      {
        // Passes the ShopLayer's lucky-bag map, the sale list that Init filled, and the
        // availability data.
        SceneManager.instance.ShowLayer("LuckyBagShopLayer", SceneManager.HidePrevLayerType.ALL,
          new object[] { shopLayer.luckyBagMap, shopLayer.luckyBagLimitedSale, shopLayer.luckyBagAvailable });
      }
    }

    public void OpenLimitedShop()
    {
      if(isLimitedShop)
      {
        // Opens the limited shop with an empty string list and this sale.
        SceneManager.instance.ShowLayer("LimitedShopLayer", SceneManager.HidePrevLayerType.ALL, new object[] { new List<string>(), limitedSale });
      }
    }

    public void ShowDetail()
    {
      switch (limitedSale.product.goodsType)
      {
        case GoodsType.SPECIAL_PACKAGE_A:
        case GoodsType.SPECIAL_PACKAGE_B:
        case GoodsType.SPECIAL_PACKAGE_C:
        case GoodsType.MYSTERIOUS_RANDOMBOX:
          bool isWorldScene = false;
          // isWorldScene is always false here; the callback reopens ShopLayer on the special
          // group, hiding one layer.
          SceneManager.instance.ShowLayer("SpecialShopDetailLayer", SceneManager.HidePrevLayerType.ALL, new object[] { shopLayer, limitedSale, isWorldScene, new Action(() => 
          {
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ProductGroup.SPECIAL});
          })});
          break;
      }
    }

    private void ShowProbabilityTable()
    {
      if (GoodsType.MYSTERIOUS_RANDOMBOX.Equals(limitedSale.product.goodsType) || GoodsType.SPECIAL_RANDOM_PET.Equals(limitedSale.product.goodsType))
      {
        // Reacts to the same two random goods types for which Init keeps the ratio button.
        SingletonGameobject<Zenletia.Support.SNS>.instance.ShowSNSGachaProbabilityTable();
      }
    }
  }
}
