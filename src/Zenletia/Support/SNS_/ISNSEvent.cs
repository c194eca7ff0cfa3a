/*
 * The event sink passed to ISNS.Initialize; one method carries a purchase success flag and its
 * result info.
 */
namespace Zenletia.Support.SNS_
{
	public interface ISNSEvent
	{
		void CallGameExit();

		void CallResponseReverseCallbackFromCore();

		void CallInAppBillingResult(bool isSuccess, IAP.PurchaseResultInfo resultInfo);
	}
}
