namespace Zenletia.Support
{
    /// <summary>
    /// Progress of a stage's missions; MissionElementStatus is the state of one mission element.
    /// </summary>
    public class MissionStatus
    {
        public class MissionElementStatus
        {
        }
    }
}
