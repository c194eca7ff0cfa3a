/*
 * Shows a purchasable item's price on one of three UI variants: a plain price, a discounted
 * in-game currency price, or a discounted store purchase price. SetSalePrice picks the variant
 * from the discount rate and the purchase method, building a LimitedShop from the product when
 * none is passed. It also stores a click callback that OnButtonClicked runs later.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// コイン等の購入型ボタンのUi切り替えクラス
/// </summary>

public class BuyPrizeButtonUi : MonoBehaviour
{
    [Serializable]
    public class UiInfo
    {
        public AnimGroup animGroup;
        public UISprite paymentMethodUi;
        public UILabel salePriceUi;
        public UILabel originalPriceUi;
        public UILabel discountRateUi;
        public UITable priceTable;

        public void Show(PurchaseMethod purchaseMethod, double salePrice, double originalPrice, float discountRate)
        {
            // Both prices are formatted with the default ToString before delegating, so 120.0
            // shows as "120".
            Show(purchaseMethod, salePrice.ToString(), originalPrice.ToString(), discountRate);
        }

        public void Show(PurchaseMethod purchaseMethod, string salePrice, string originalPrice, float discountRate)
        {
            // Every UI field is optional and missing ones are skipped. The table is repositioned
            // last so the layout follows the updated labels.
            if (animGroup != null)
            {
                animGroup.Play();
            }

            SetPaymentTypeIcon(purchaseMethod);

            if (originalPriceUi != null)
            {
                originalPriceUi.text = originalPrice;
            }

            if (salePriceUi != null)
            {
                salePriceUi.text = salePrice;
            }

            if (discountRateUi != null)
            {
                // A rate of 30 is shown as "30%".
                discountRateUi.text = discountRate + "%";
            }

            if (priceTable != null)
            {
                priceTable.Reposition();
            }
        }

        //支払い方法がかわる場合はここを修正してください
        private void SetPaymentTypeIcon(PurchaseMethod purchaseMethod)
        {
            if (paymentMethodUi == null)
                return;

            switch (purchaseMethod)
            {
                case PurchaseMethod.DIAMOND:
                    paymentMethodUi.spriteName = "gem_s";
                    break;
                case PurchaseMethod.COIN:
                    paymentMethodUi.spriteName = "coin_s";
                    break;
                default:
                    // Any other method, such as IAP, only logs a warning and leaves the current
                    // icon unchanged.
                    TLog.LogWarning("invalid purchase method: ", purchaseMethod.ToString());
                    break;
            }
        }
    }

    public UiInfo normalUi;
    public UiInfo discountUi;
    public UiInfo iapUi;

    private Action onClick;

    public void SetSalePrice(LimitedSale limitedSale, LimitedShop limitedShop, Action onClick = null)
    {
        this.onClick = onClick;

        int discountRate = 0;

        // 割引率の表示
        if (limitedSale.product.discountRate != 0) // Mongoから取得
        {
            // The product's own rate is the default.
            discountRate = limitedSale.product.discountRate;
        }

        if (limitedShop != null) // ガチャ導線から取得
        {
            // A passed LimitedShop overrides the product rate, even when its own rate is 0.
            discountRate = limitedShop.discountRate;
        }

        // 価格UIを切り替え
        PurchaseMethod purchaseMethod = limitedSale.product.purchaseMethod;

        if (discountRate == 0)
        {
            // With no discount, the original price and rate are passed as 0.
            normalUi.Show(purchaseMethod, limitedSale.product.salePrice, 0, 0);
        }
        else
        {
            if (limitedShop == null)
            {
                // Builds a LimitedShop from the product's prices. Convert.ToInt32 rounds
                // fractional prices to the nearest integer, with ties going to the even value.
                limitedShop = new LimitedShop();
                limitedShop.purchaseMethod = limitedSale.product.purchaseMethod;
                limitedShop.originalPrice = Convert.ToInt32(limitedSale.product.originalPrice);
                limitedShop.originalPriceDollor = limitedSale.product.originalPriceDollar;
                limitedShop.originalPriceYen = Convert.ToInt32(limitedSale.product.originalPriceYen);
                limitedShop.originalPriceNTDollor = Convert.ToInt32(limitedSale.product.originalPriceTwd);
                limitedShop.discountRate = limitedSale.product.discountRate;
            }
            
            if (purchaseMethod == PurchaseMethod.IAP)
            {
                SetIAPDiscountPrice(limitedSale, limitedShop, discountRate);
            }
            else
            {
                discountUi.Show(purchaseMethod, limitedSale.product.salePrice, limitedShop.originalPrice, discountRate);
            }
        }
    }

    private void SetIAPDiscountPrice(LimitedSale limitedSale, LimitedShop limitedShop, float discountRate)
    {
        string salePrice = string.Empty;
        string originalPrice = string.Empty;

        // IAP の場合はストアの表示価格をセット
        IosIapProduct iosIapProduct = SingletonGameobject<IAP>.instance.FindProduct(limitedSale.product.iapProductId);

        if (iosIapProduct != null)
        {
            // The store-formatted price string is used as-is, and the original price is looked up
            // in the store's currency.
            salePrice = iosIapProduct.displayPrice;
            originalPrice = limitedShop.GetIapOriginalPrice(iosIapProduct.currency);
        }
        else
        {
            // When the product id is not found, dashes are shown instead of prices.
            salePrice = "-";
            originalPrice = "-";
        }

        iapUi.Show(PurchaseMethod.IAP, salePrice, originalPrice, discountRate);
    }

    public void OnButtonClicked()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}
