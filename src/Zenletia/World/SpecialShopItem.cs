/*
 * Shows one page of the special shop for a LimitedSale. Init stores the sale and its
 * SpecialShopLayer, fills the texts and hides the optional widgets. ShowSpecialShop then picks an
 * atlas, sprite and glow color from the goods type and decides which widgets to show. Init also
 * starts a once-per-second countdown coroutine, and discounted sales get a frame-flicker coroutine
 * as well. Update spins the glow sprite once effectOn is set, while paging and price updates are
 * passed to the page indicator and the layer.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
  public class SpecialShopItem : MonoBehaviour
  {
    public UILabel itemName;
    public UILabel itemDescription;
    public GameObject itemLimitBuyCount;
    public UILabel itemLimitBuyCountText;
    public UISprite itemIcon;
    public UISprite effect;
    public UILabel amount;
    public GameObject detailButton;
    [SerializeField]
    private GameObject ratioButton;
    public GameObject eventGo;
    public UISprite eventFrame;

    private LimitedSale limitedSale;
    private SpecialShopLayer specialShopLayer;
    /// <summary>
    /// The On sprite under the page indicator given to Init; PageOn and PageOff toggle it.
    /// </summary>
    private UISprite pageOn;
    private bool effectOn = false;
    private long remainSeconds;
    /// <summary>
    /// Each component is divided by 255 to get Unity's 0–1 color range.
    /// </summary>
    private Color pinkEffectColor = new Color(255f / 255f, 208f / 255f, 253f / 255f);
    private Color whiteEffectColor = new Color(255f / 255f, 255f / 255f, 255f / 255f);
    private Color yellowEffectColor = new Color(255f / 255f, 239f / 255f, 131f / 255f);

    public void Update()
    {
      if (effectOn)
      {
        // Turns the glow one degree per second about the z axis; deltaTime makes the speed
        // independent of frame rate.
        effect.transform.Rotate(Vector3.forward, 1 * Time.deltaTime);
      }
    }

    public void Init(LimitedSale limitedSale, SpecialShopLayer specialShopLayer, GameObject page)
    {
      this.limitedSale = limitedSale;
      this.specialShopLayer = specialShopLayer;
      // The page object must have an On child with a UISprite, or Init throws here.
      this.pageOn = page.transform.Find("On").GetComponent<UISprite>();

      itemName.text = ScriptLocalization.Get("Text.SpecialShop." + this.limitedSale.product.productId + ".Name");
      itemDescription.text = ScriptLocalization.Get("Text.SpecialShop." + this.limitedSale.product.productId + ".Description");
      // These widgets start hidden, and ShowSpecialShop turns them on by goods type, so this order
      // matters.
      itemLimitBuyCount.SetActive(false);
      amount.text = "x" + this.limitedSale.product.totalGoodsAmount.ToString();
      detailButton.SetActive(false);
      ratioButton.SetActive(false);
      StartCoroutine(StartTimer());
      ShowSpecialShop();
    }

    private void ShowSpecialShop()
    {
      // These goods types load from Item2Atlas and all others from ItemAtlas; if the load returns
      // nothing, the icon keeps its current atlas.
      if (GoodsType.MYSTERIOUS_RANDOMBOX == limitedSale.product.goodsType || GoodsType.SPECIAL_RANDOM_PET == limitedSale.product.goodsType || GoodsType.COSTUME_ONEHUNDRED_GACHA == limitedSale.product.goodsType || GoodsType.SPECIAL_PACKAGE_A == limitedSale.product.goodsType || GoodsType.SPECIAL_PACKAGE_B == limitedSale.product.goodsType || GoodsType.SPECIAL_PACKAGE_C == limitedSale.product.goodsType || GoodsType.SPADE_EXTENDER == limitedSale.product.goodsType)
      {
        UIAtlas atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "Item2Atlas", true);
        if ((bool)atlas)
        {
          itemIcon.atlas = atlas;
        }
      }
      else
      {
        UIAtlas atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "ItemAtlas", true);
        if ((bool)atlas)
        {
          itemIcon.atlas = atlas;
        }
      }

      switch (limitedSale.product.goodsType)
      {
        case GoodsType.HEART_EXTENDER:
          itemIcon.spriteName = "sshop_maxhar";
          effect.color = pinkEffectColor;
          break;
        case GoodsType.SPADE_EXTENDER:
          itemIcon.spriteName = "spade_icon";
          effect.color = pinkEffectColor;
          break;
        case GoodsType.GAME_FREEZER:
          itemIcon.spriteName = "sshop_time";
          effect.color = whiteEffectColor;
          break;
        case GoodsType.HEART_FREE_PASS:
          itemIcon.spriteName = "sshop_1day";
          effect.color = pinkEffectColor;
          break;
        case GoodsType.MYSTERIOUS_RANDOMBOX:
          itemIcon.spriteName = "sshop_mgc";
          effect.color = yellowEffectColor;
          detailButton.SetActive(true);
          ratioButton.SetActive(true);
          break;
        case GoodsType.DIAMOND:
          itemIcon.spriteName = "gem_l";
          // Currency icons are scaled to 0.8 in x and y.
          itemIcon.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
          effect.color = whiteEffectColor;
          break;
        case GoodsType.COIN:
          itemIcon.spriteName = "coin_l";
          itemIcon.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
          effect.color = whiteEffectColor;
          break;
        case GoodsType.SPECIAL_RANDOM_PET:
          itemIcon.spriteName = "special_random_egg";
          effect.color = yellowEffectColor;
          if (limitedSale.limitedBuyCount > 0)
          {
            itemLimitBuyCount.SetActive(true);
            // The label's own text is the format, e.g. {0}/{1} with 2 bought of 5 gives 2/5; this
            // replaces the format text with the result.
            itemLimitBuyCountText.text = string.Format(itemLimitBuyCountText.text, limitedSale.userBoughtCount, limitedSale.limitedBuyCount);
          }
          break;
        case GoodsType.COSTUME_ONEHUNDRED_GACHA:
          itemIcon.spriteName = "costume_capsule";
          effect.color = yellowEffectColor;
          if (limitedSale.limitedBuyCount > 0)
          {
            itemLimitBuyCount.SetActive(true);
            itemLimitBuyCountText.text = string.Format(itemLimitBuyCountText.text, limitedSale.userBoughtCount, limitedSale.limitedBuyCount);
          }
          break;
        case GoodsType.SPECIAL_PACKAGE_A:
          itemIcon.spriteName = "specialshop_package_a";
          effect.color = yellowEffectColor;
          if (limitedSale.limitedBuyCount > 0)
          {
            itemLimitBuyCount.SetActive(true);
            itemLimitBuyCountText.text = string.Format(itemLimitBuyCountText.text, limitedSale.userBoughtCount, limitedSale.limitedBuyCount);
          }
          detailButton.SetActive(true);
          break;
        case GoodsType.SPECIAL_PACKAGE_B:
          itemIcon.spriteName = "specialshop_package_b";
          effect.color = yellowEffectColor;
          if (limitedSale.limitedBuyCount > 0)
          {
            itemLimitBuyCount.SetActive(true);
            itemLimitBuyCountText.text = string.Format(itemLimitBuyCountText.text, limitedSale.userBoughtCount, limitedSale.limitedBuyCount);
          }
          detailButton.SetActive(true);
          break;
        case GoodsType.SPECIAL_PACKAGE_C:
          itemIcon.spriteName = "specialshop_package_c";
          effect.color = yellowEffectColor;
          if (limitedSale.limitedBuyCount > 0)
          {
            itemLimitBuyCount.SetActive(true);
            itemLimitBuyCountText.text = string.Format(itemLimitBuyCountText.text, limitedSale.userBoughtCount, limitedSale.limitedBuyCount);
          }
          detailButton.SetActive(true);
          break;
      }
      itemIcon.MakePixelPerfect();
      // Lets Update start spinning the glow.
      effectOn = true;

      if (limitedSale.product.discountRate != 0)
      {
        eventGo.SetActive(true);
        // Started by name so that StopCoroutine with the same name can end it.
        StartCoroutine("FlickerEventFrame");
      }
      else
      {
        eventGo.SetActive(false);
        StopCoroutine("FlickerEventFrame");
      }
    }

    /// <summary>
    /// Alternates the frame between specialshop_light_1 and specialshop_light_2 every half second,
    /// and ends once eventGo is inactive.
    /// </summary>
    private IEnumerator FlickerEventFrame()
    {
      int i = 1;
      while (true)
      {
        if (!eventGo.activeSelf)
        {
          break;
        }
        eventFrame.spriteName = "specialshop_light_" + i;
        if (i == 2)
        {
          i = 1;
        }
        else
        {
          i++;
        }
        yield return new WaitForSeconds(0.5f);
      }
    }

    public LimitedSale GetLimitedSale()
    {
      return limitedSale;
    }

    public void UpdatePrice()
    {
      // Passes this page's sale to the layer.
      specialShopLayer.UpdatePrice(limitedSale);
    }

    public void PageOff()
    {
      pageOn.gameObject.SetActive(false);
    }

    public void PageOn()
    {
      pageOn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Decrements the sale's remainSeconds once per second.
    /// </summary>
    IEnumerator StartTimer()
    {
      while (remainSeconds >= 0)
      {
        limitedSale.remainSeconds--;
        yield return new WaitForSeconds(1);
      }
    }

    /// <summary>
    /// The mystery box and the three packages open the detail layer, hiding one layer; its callback
    /// reopens SpecialShopLayer.
    /// </summary>
    private void ShowDetail()
    {
      if (limitedSale.product.goodsType == GoodsType.MYSTERIOUS_RANDOMBOX || limitedSale.product.goodsType == GoodsType.SPECIAL_PACKAGE_A || limitedSale.product.goodsType == GoodsType.SPECIAL_PACKAGE_B || limitedSale.product.goodsType == GoodsType.SPECIAL_PACKAGE_C)
      {
        bool isWorldScene = false;
        SceneManager.instance.ShowLayer("SpecialShopDetailLayer", SceneManager.HidePrevLayerType.ONE, new object[] { specialShopLayer, limitedSale, isWorldScene , new Action(()=>{ 
          SceneManager.instance.ShowLayer("SpecialShopLayer", SceneManager.HidePrevLayerType.ONE);})});
      }
    }

    private void ShowProbabilityTable()
    {
      // Opens the gacha probability table for any goods type; Init shows its button only for the
      // mystery box.
      SingletonGameobject<Support.SNS>.instance.ShowSNSGachaProbabilityTable();
    }
  }
}
