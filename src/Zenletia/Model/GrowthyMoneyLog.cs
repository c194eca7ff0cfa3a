/*
 * One currency-change log entry: MONEY_TAG and MONEY_CODE from GrowthyCode, highest cleared stage,
 * free and paid amounts with their totals, and a description.
 */
namespace Zenletia.Model
{
    /// <summary>
    /// Growthy에 보낼 재화 로그 정보
    /// </summary>
    public class GrowthyMoneyLog
    {
        public GrowthyCode.MONEY_TAG tag;
        public GrowthyCode.MONEY_CODE code;
        public int maxClearedStage;
        public int freeAmount;
        public int freeTotal;
        public int paidAmount;
        public int paidTotal;
        public string desc;
    }
}
