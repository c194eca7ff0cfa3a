/*
 * Holds the store's product list and runs purchases through a store backend chosen by CreateIAP,
 * which here is always IAPNone. InAppPurchase looks up the product and calls Verify with the
 * encrypted local info. It then calls IapReserve with the product, country, currency, price and a
 * SHA-1 checksum, and only after that runs onPrevIAP and the backend purchase with the reserved
 * order id. onResponse reports success first and, second, whether verification passed. IAPNone
 * logs, answers product requests at once, always reports a failed purchase, and formats prices
 * from originalPriceMMR.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.World.Purchaser;
using Zenletia.Support.IAP_;

namespace Zenletia.Support
{
    public class IAP : SingletonGameobject<IAP>
    {
        /// <summary>
        /// Created and initialized in Awake; every store call goes through it.
        /// </summary>
        private IIAP iap;

        public class PurchaseResultInfo
        {
            public string transactionId;
            public string transactionReceipt;
            public string returnMessage;
        }

        /// <summary>
        /// ProductList exists only from here on, so the list methods need Awake to have run.
        /// </summary>
        void Awake()
        {
            this.ProductList = new Dictionary<string, IosIapProduct>();
            this.iap = this.CreateIAP();
            this.iap.Initialize();
            _dontDestroyOnLoad();
        }

        public Dictionary<String, IosIapProduct> ProductList { get; private set; }
        public int ProductCount
        {
            get { return this.ProductList.Count; }
        }

        public void Initialize()
        {
            
        }

        public void RequestProductList(Action onResponse = null)
        {
            this.iap.RequestProductList(onResponse);
        }

        public IosIapProduct FindProduct(string productId)
        {
            IosIapProduct retVal = null;

            // Returns null for an unknown id.
            this.ProductList.TryGetValue(productId, out retVal);

            return retVal;
        }

        public void AppendProduct(string productId, IosIapProduct product)
        {
            // The first product stored under an id is kept; later ones are logged and dropped.
            if (this.ProductList.ContainsKey(productId))
            {
                TLog.LogWarning("IAP> fail to append. duplicated product id: ", productId);
				return;
            }

            this.ProductList.Add(productId, product);
        }

        public void ResetProductList()
        {
            this.ProductList.Clear();
        }

        public void ReplaceProductList(Dictionary<string, IosIapProduct> productList)
        {
            // Stores the given dictionary itself, so the caller's later changes to it show up
            // here.
            this.ProductList = productList;
        }

        public void SuccessPurchase()
        {
            iap.SuccessPurchase();
        }

		public void InAppPurchase(string productId, Action onPrevIAP, Action<bool, bool, PurchaseResultInfo> onResponse)
        {
            var iapProduct = this.FindProduct(productId);

            // A missing product is reported as a failure with verification not passed, and nothing
            // is sent.
            if (iapProduct == null)
            {
                TLog.LogWarning("IAP> fail to purchase. invalid product: ", productId);

                if (onResponse != null)
                    onResponse(false, false, null);
                
                return;                
            }

			var verifyParams = new System.Collections.Hashtable();
			verifyParams.Add("encryptedInfo", LocalInfo.instance.EncryptedInfo);
			var reserveParams = new System.Collections.Hashtable();
			reserveParams.Add("iapProductId", productId);
			reserveParams.Add("location", SharedData.instance.deviceCountry);
			reserveParams.Add("currency", iapProduct.currency);
			reserveParams.Add("price", iapProduct.price);
			// The checksum is the SHA-1 hex of id, country, currency and price joined by colons,
			// e.g. "gem_10:US:USD:0.99"; changing the order or the separator changes the hash.
			reserveParams.Add("checksum",
				HashUtil.digest(productId + ":" + SharedData.instance.deviceCountry + ":" + iapProduct.currency + ":" + iapProduct.price));
			ApiRequest.Verify (verifyParams).Call ((result) => 
				{
					ApiRequest.IapReserve(reserveParams).Call((r) =>
						{
							// Runs only after both server steps succeed, just before the backend
							// purchase.
							onPrevIAP();
							iap.InAppPurchase(iapProduct, r.iapReserveOrderId, (success, resultInfo) =>
							{
								onResponse(success, true, resultInfo);
							});
						},
						(ApiErrorType errorType) =>
						{
							TLog.LogWarning("IAP> iap reserve fail... ", errorType.ToString());
							// Reserve failed after verification passed, so the second flag is
							// true.
							onResponse(false, true, null);
						});
				}, (ApiErrorType errorType) =>
					{
						TLog.LogWarning("IAP> verify fail... ", errorType.ToString());
						onResponse(false, false, null);
					}
			);

        }

        public string GetPriceString(Product product, string space = " ")
        {
            return this.iap.GetPriceString (product, space);
        }

        private IIAP CreateIAP()
        {
            return this.CreateIAPNative ();
        }

        private IIAP CreateIAPNative()
        {
            // Always the no-store backend.
            return new IAPNone ();
        }
    }


}

namespace Zenletia.Support.IAP_
{
    public class IAPNone : IIAP
    {
        public void Initialize()
        {
            TLog.Log("initialize IAP: None");
        }

        public void RequestProductList(Action onResponse)
        {
			if (onResponse != null)
				onResponse ();
        }

        /// <summary>
        /// Always reports failure with no result info.
        /// </summary>
        public void InAppPurchase(IosIapProduct iapProduct, string orderId, Action<bool, IAP.PurchaseResultInfo> onResponse)
        {
            bool isSucceed = false;
                        
            if( onResponse != null)
                onResponse(isSucceed, null);
        }

        public string GetPriceString(Product product, string space)
        {
            // With space " " and an originalPriceMMR of 1000 this gives "K 1000".
            return "K" + space + product.originalPriceMMR.ToString();
        }
        
        public void SuccessPurchase()
        {
            TLog.Log("IAP:SuccessPurchase");
        }
    }
        
}
