namespace Zenletia.Model
{
    /// <summary>
    /// Growthy에 보낼 소셜 로그 정보
    /// </summary>
    public class GrowthySocialLog
    {
        /// <summary>
        /// Social log entry; friendMid names the friend involved in the action.
        /// </summary>
        public GrowthyCode.SOCIAL_TAG tag;
        public GrowthyCode.SOCIAL_CODE code;
        public int maxClearedStage;
        public string friendMid;
    }
}
