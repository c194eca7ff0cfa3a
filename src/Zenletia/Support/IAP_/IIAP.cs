/*
 * Declares in-app purchase operations: initialization, a product list request, a purchase that
 * reports a success flag with a PurchaseResultInfo, and price string formatting.
 */
using System;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Support.IAP_
{
	internal interface IIAP
	{
		void Initialize();

		void RequestProductList(Action onResponse);

		void InAppPurchase(IosIapProduct iapProduct, string orderId, Action<bool, IAP.PurchaseResultInfo> onResponse);

		string GetPriceString(Product product, string space);

		void SuccessPurchase();
	}
}
