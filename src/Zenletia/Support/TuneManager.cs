namespace Zenletia.Support
{
    /// <summary>
    /// Bridge to the install-attribution SDK: it is set up once, then told of sessions, of a new
    /// player's registration and of cleared stages. No SDK is linked here; the bridge logs what
    /// it was told.
    /// </summary>
    public class TuneManager : SingletonGameobject<TuneManager>
    {
        public bool isInitialized { get; private set; }
        public int sessionCount { get; private set; }

        private void Awake()
        {
            _dontDestroyOnLoad();
        }

        public void Initialize()
        {
            if (isInitialized)
                return;
            isInitialized = true;
            TLog.Log("TuneManager> initialized");
        }

        /// <summary>Measures a session start (app launch).</summary>
        public void StartTune()
        {
            if (!isInitialized)
                return;
            sessionCount++;
            TLog.Log("TuneManager> session ", sessionCount.ToString());
        }

        /// <summary>Measures a session again when the app comes back to the front.</summary>
        public void ResumeTune()
        {
            StartTune();
        }

        /// <summary>Reports that a new player has registered.</summary>
        public void Registration()
        {
            TLog.Log("TuneManager> registration");
        }

        /// <summary>Reports a cleared stage.</summary>
        public void ClearStage(int stageNum)
        {
            TLog.Log("TuneManager> clear stage ", stageNum.ToString());
        }
    }
}
