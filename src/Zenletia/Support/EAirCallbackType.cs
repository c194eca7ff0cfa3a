namespace Zenletia.Support
{
	/// <summary>
	/// Result an anti-tamper check reports.
	/// </summary>
	public enum EAirCallbackType
	{
		AIR_CALLBACK_NONE,
		AIR_CALLBACK_DETECTED_ROOTING,
		AIR_CALLBACK_DETECTED_SUSPICIOUS_TOOL,
		AIR_CALLBACK_FAILED_CALLING,
		AIR_CALLBACK_REPACKAGED_SUSPICIOUS_APP
	}
}
