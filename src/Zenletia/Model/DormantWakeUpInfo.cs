/*
 * Pairs a wakeup member id with its remaining seconds.
 */
namespace Zenletia.Model
{
    public class DormantWakeUpInfo
    {
        public string wakeupMid;
        public int remainSeconds;
    }
}
