/*
 * Relays SNS callbacks to subscribers. Each Call method invokes its matching public delegate field
 * only when that field is non-null, so a call with nothing subscribed does nothing. Assigning a
 * field with = replaces any handler set earlier.
 */
using System;

namespace Zenletia.Support.SNS_
{
	public class SNSEvent : ISNSEvent
	{
		public SNSEvent()
		{
		}

		public void CallGameExit()
		{
			if (this.onGameExit != null)
			{
				this.onGameExit();
			}
		}

		public void CallResponseReverseCallbackFromCore()
		{
			if (this.onResponseReverseCallbackFromCore != null)
			{
				this.onResponseReverseCallbackFromCore();
			}
		}

		public void CallInAppBillingResult(bool isSuccess, IAP.PurchaseResultInfo resultInfo)
		{
			if (this.onCallInAppBillingResult != null)
			{
				this.onCallInAppBillingResult(isSuccess, resultInfo);
			}
		}

		public Action onGameExit;

		public Action onResponseReverseCallbackFromCore;

		public Action<bool, IAP.PurchaseResultInfo> onCallInAppBillingResult;
	}
}
