using System;
using System.Collections;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Util
{
    /// <summary>
    /// Buying a product with coins or diamonds from a screen that has no shop of its own (the
    /// gacha screens): the balance check with its shortage prompt, and the purchase call.
    /// </summary>
    public static class UtilCommonBehaviour
    {
        /// <summary>
        /// True when the player can pay the product's price; otherwise the shortage prompt, which
        /// offers the shop, is shown. Products paid at the store always pass.
        /// </summary>
        public static bool CanBuyProduct(Product product)
        {
            if (product == null)
                return false;

            User user = SingletonGameobject<LocalInfo>.instance.User;
            int price = (int)product.salePrice;
            switch (product.purchaseMethod)
            {
                case PurchaseMethod.COIN:
                    if (user.totalCoin >= price)
                        return true;
                    ShowShortage("Text.CoinLack", ProductGroup.COIN);
                    return false;
                case PurchaseMethod.DIAMOND:
                    if (user.totalDiamond >= price)
                        return true;
                    ShowShortage("Text.DiamondLack", ProductGroup.DIAMOND);
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Buys the product on the game server (limited and special products through their own
        /// call) once CanBuyProduct passes; onSuccess gets the server's result after the counters are refreshed.
        /// </summary>
        public static void BuyProduct(Product product, Action<ApiErrorType> onError, Action<Result> onSuccess)
        {
            if (!CanBuyProduct(product))
                return;
            Hashtable param = new Hashtable();
            param.Add("productId", product.productId);

            ApiRequest request = (product.productGroup == ProductGroup.LIMITED || product.productGroup == ProductGroup.SPECIAL)
                ? ApiRequest.PurchaseLimited(param)
                : ApiRequest.Purchase(param);

            request.Call(result =>
            {
                if (CoinManager.instance != null)
                    CoinManager.instance.UpdateCoins();
                if (onSuccess != null)
                    onSuccess(result);
            }, onError);
        }

        private static void ShowShortage(string messageKey, ProductGroup shop)
        {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get(messageKey), UIWidget.Pivot.Center,
                () => SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, new object[] { shop }), null);
        }
    }
}
