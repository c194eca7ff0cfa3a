using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Menu
{
    /// <summary>
    /// The binding to the device's store for products paid with real money. CoinManager sets the
    /// product, the friend it is for and the two outcome callbacks, then buys through
    /// m_IAPpurchase. A paid purchase leaves its receipt (order id, token, package) here for the
    /// server's verification; no store is reachable here, so every purchase answers unpaid.
    /// </summary>
    public class IAP_Manager : SingletonGameobject<IAP_Manager>
    {
        /// <summary>
        /// The store side: it is set up for a product, then asked to buy it.
        /// </summary>
        public class IAPPurchase
        {
            private IAP_Manager owner;

            /// <summary>The store's controller and its extensions, which CoinManager lets go after a purchase.</summary>
            public object m_StoreController;
            public object m_StoreExtensionProvider;

            public IAPPurchase(IAP_Manager owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Sets the store up for the product; no store is reachable here.
            /// </summary>
            public void InitializePurchasing(Product product)
            {
            }

            /// <summary>
            /// Asks the store for the product; the store answers in a later frame.
            /// </summary>
            public void Buy(string productId)
            {
                owner.StartCoroutine(owner.AnswerPurchase(productId));
            }
        }

        public Action InAppPurchase_Success;
        public Action InAppPurchase_Fail;

        public Product m_CurProduct;
        public GameFriend m_GameFriend;

        /// <summary>The receipt of the last paid purchase.</summary>
        public string iap_id;
        public string token;
        public string packageName;

        public IAPPurchase m_IAPpurchase;

        private void Awake()
        {
            _dontDestroyOnLoad();
            m_IAPpurchase = new IAPPurchase(this);
        }

        private IEnumerator AnswerPurchase(string productId)
        {
            yield return null;

            // No store answers here: the purchase is not paid and no receipt is kept.
            TLog.LogWarning("IAP_Manager> purchase not paid: ", productId);
            iap_id = null;
            token = null;
            packageName = null;
            if (InAppPurchase_Fail != null)
                InAppPurchase_Fail();
        }
    }
}
