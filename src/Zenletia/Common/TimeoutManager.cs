namespace Zenletia.Common
{
    /// <summary>
    /// The network timeouts in seconds: connecting to a server, and waiting for its answer.
    /// </summary>
    public class TimeoutManager
    {
        private static TimeoutManager _instance;

        public static TimeoutManager instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TimeoutManager();
                return _instance;
            }
        }

        public float connectTimeout = 10f;
        public float requestTimeout = 20f;
    }
}
