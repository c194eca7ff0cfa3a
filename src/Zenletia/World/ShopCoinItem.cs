using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
    /// <summary>
    /// One coin set of the shop: the amount (with its original amount and bonus when the set
    /// carries one), the price (with the struck original price when discounted), the event badge,
    /// and a buy button that asks ShopLayer to buy it.
    /// </summary>
    public class ShopCoinItem : MonoBehaviour
    {
        public UILabel labelAmountNormal;
        public UILabel labelAmountBefore;
        public UILabel labelAmountAfter;
        public UISprite amountCancelBar;

        public UILabel labelPriceNormal;
        public UILabel labelPriceBefore;
        public UILabel labelPriceAfter;
        public UISprite priceCancelBar;

        public UILabel bonusLabel;
        public UISprite badge;

        Zenletia.Model.Product product;

        private ShopLayer shopLayer = null;

        public void Init(Zenletia.Model.Product product, ShopLayer shopLayer)
        {
            this.product = product;
            this.shopLayer = shopLayer;

            this.gameObject.name = this.product.productId;

            // A nonzero bonusAmount or bonusRate counts as a bonus. The bonus label shows only
            // bonusAmount.
            bool hasBonus = product.bonusAmount != 0 || product.bonusRate != 0;
            labelAmountNormal.gameObject.SetActive(!hasBonus);
            labelAmountBefore.gameObject.SetActive(hasBonus);
            labelAmountAfter.gameObject.SetActive(hasBonus);
            amountCancelBar.gameObject.SetActive(hasBonus);
            bonusLabel.gameObject.SetActive(hasBonus);

            if (hasBonus)
            {
                // The "0" format shows no decimals and rounds any fraction.
                labelAmountBefore.text = string.Format("{0:0}", product.originalGoodsAmount);
                labelAmountAfter.text = string.Format("{0:0}", product.totalGoodsAmount);
                // The strike bar takes the width of the "before" label so that it covers the old
                // amount.
                amountCancelBar.width = labelAmountBefore.width;
                bonusLabel.text = string.Format("+{0} {1}", ScriptLocalization.Get("Text.Word.Bonus"), product.bonusAmount);
            }
            else
            {
                labelAmountNormal.text = string.Format("{0:0}", product.totalGoodsAmount);
            }

            // Any nonzero discountRate counts as a discount, whatever its sign.
            bool discounted = product.discountRate != 0;
            labelPriceNormal.gameObject.SetActive(!discounted);
            labelPriceBefore.gameObject.SetActive(discounted);
            labelPriceAfter.gameObject.SetActive(discounted);
            priceCancelBar.gameObject.SetActive(discounted);

            if (discounted)
            {
                labelPriceBefore.text = product.originalPrice.ToString();
                labelPriceAfter.text = product.salePrice.ToString();
                priceCancelBar.width = labelPriceBefore.width;
            }
            else
            {
                labelPriceNormal.text = product.salePrice.ToString();
            }

            // Discounts and promotions get tag 1, other bonuses tag 2.
            badge.gameObject.SetActive(discounted || hasBonus);
            badge.spriteName = (discounted || product.promotionApplied) ? "shop_event_tag_1" : "shop_event_tag_2";
        }

        void Buy()
        {
            // The localized text takes the amount as {0} and the price as {1}.
            shopLayer.Buy(this.product, string.Format(ScriptLocalization.Get("Text.Shop.Buy.Coin"), this.product.totalGoodsAmount.ToString(), this.product.salePrice.ToString()));
        }
    }
}
