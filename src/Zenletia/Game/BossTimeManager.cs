using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// The boss stage's clock. TimeManager hands every state change to it in boss mode. It counts
    /// down only while playing; a frozen boss (hit by a time block) stops the clock.
    /// </summary>
    public class BossTimeManager : MonoBehaviour
    {
        enum TimeType
        {
            READY,
            PLAY_FREEZED,
            PLAY,
            PAUSE,
            STOP,
            TRANSITION,
            CLEAR,
            FAIL,
        }

        public float remainTime;

        TimeManager timeManager;
        TimeType timeStatus = TimeType.READY;
        float passedTime;
        int totalTime;

        void Start()
        {
            timeManager = SingletonGameobject<BoardController>.instance.TimeManager;
            totalTime = MapData.instance.GetTime();
            remainTime = totalTime;
        }

        void Update()
        {
            // Only PLAY counts down. In PLAY_FREEZED, PAUSE and the other states both remainTime
            // and passedTime stand still.
            if (timeStatus != TimeType.PLAY)
            {
                return;
            }

            remainTime -= Time.deltaTime;
            passedTime += Time.deltaTime;
            if (remainTime > 0)
            {
                // Checked on every frame, so an ExtendTime that lifts the time above hurryUpTime
                // releases the hurry-up again.
                if (remainTime <= timeManager.hurryUpTime)
                {
                    timeManager.SetHurryUp();
                }
                else
                {
                    timeManager.ReleaseHurryUp();
                }
            }
            else
            {
                // Clamped so the time never shows below zero.
                remainTime = 0;
                timeManager.ReleaseHurryUp();
                timeManager.TimeOver();
            }
        }

        public void ExtendTime(float seconds)
        {
            // Capped at the stage's time: with 60 in total and 50 left, adding 20 gives 60.
            remainTime = Mathf.Min(remainTime + seconds, totalTime);
        }

        public int GetPassedTime()
        {
            // Whole seconds, truncated: 12.9 gives 12.
            return (int)passedTime;
        }

        public bool IsPlay() { return timeStatus == TimeType.PLAY; }
        public bool IsFreezed() { return timeStatus == TimeType.PLAY_FREEZED; }
        /// <summary>Plus time is kept by TimeManager itself (SetTimePlus); the boss clock never has it.</summary>
        public bool IsPlusTime() { return false; }
        public bool IsPause() { return timeStatus == TimeType.PAUSE; }
        public bool IsStop() { return timeStatus == TimeType.STOP; }
        public bool IsTransition() { return timeStatus == TimeType.TRANSITION; }
        public bool IsClear() { return timeStatus == TimeType.CLEAR; }
        public bool IsFail() { return timeStatus == TimeType.FAIL; }

        public void SetPlay() { timeStatus = TimeType.PLAY; }
        public void SetTimerFreezed() { timeStatus = TimeType.PLAY_FREEZED; }
        public void SetPause() { timeStatus = TimeType.PAUSE; }
        public void SetStop() { timeStatus = TimeType.STOP; }
        public void SetTransition() { timeStatus = TimeType.TRANSITION; }
        public void SetClear() { timeStatus = TimeType.CLEAR; }
        public void SetFail() { timeStatus = TimeType.FAIL; }
    }
}
