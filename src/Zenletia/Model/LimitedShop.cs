/*
 * Holds the pre-discount price of a limited shop item in several currencies and picks which one to
 * show, either from the purchase method and saved language or from a currency code.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class LimitedShop
    {
        public PurchaseMethod purchaseMethod { get; set; }
        
        /// <summary>
        /// 기존 프로덕션 1차개발 사용하던 프로퍼티
        /// </summary>
        public int originalPrice{ get; set; }
        
        public double originalPriceDollor { get; set; }

        public int originalPriceYen { get; set; }
        public int originalPriceNTDollor { get; set; }

        public int discountRate { get; set; }

        public string GetOriginalPrice()
        {
            switch (purchaseMethod)
            {
                case PurchaseMethod.IAP:
                    // Reads the "LANGUAGE" key from PlayerPrefs; only an exact match with the name
                    // of SystemLanguage.Japanese shows yen, and any other stored value shows the
                    // dollar price.
                    if (PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Japanese.ToString()))
                    {
                        return originalPriceYen.ToString();
                    }
                    return originalPriceDollor.ToString();
                default:
                    return originalPrice.ToString();
            }
        }

        /// <summary>
        /// Unknown currency codes return "$0" rather than any stored price; e.g. "TWD" with
        /// originalPriceNTDollor 300 gives "NT$300".
        /// </summary>
        public string GetIapOriginalPrice(string currency)
        {
            switch (currency)
            {
                case "USD":
                    return "$" + originalPriceDollor;
                case "JPY":
                    return "¥" + originalPriceYen;
                case "TWD":
                    return "NT$" + originalPriceNTDollor;
                default:
                    return "$0";
            }
        }
    }
}
