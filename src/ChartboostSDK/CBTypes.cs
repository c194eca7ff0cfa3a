/*
 * Enumerations for the ad SDK: click error reasons, level kinds, personal data consent and status
 * bar handling.
 */
namespace ChartboostSDK
{
    public enum CBClickError
    {
        UriInvalid = 0,
        UriUnrecognized,
        AgeGateFailure,
        Internal
    }

    public enum CBLevelType
    {
        HIGHEST_LEVEL_REACHED = 1,
        CURRENT_AREA,
        CHARACTER_LEVEL,
        OTHER_SEQUENTIAL,
        OTHER_NONSEQUENTIAL
    }

    public enum CBPIDataUseConsent
    {
        /// <summary>
        /// Unknown is -1 so that zero and one stay the no and yes consent values.
        /// </summary>
        Unknown = -1,
        NoBehavioral = 0,
        YesBehavioral = 1
    }

    public enum CBStatusBarBehavior
    {
        Ignore = 0,
        RespectButtons,
        Respect
    }
}
