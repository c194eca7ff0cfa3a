/*
 * Counts down the stage timer and drives its header display. Init reads the total time and grade
 * thresholds from MapData and finds the gauge, label, plus-time effect and three deadline markers;
 * the SetTimer coroutine then places the markers and grows the gauge. While the status is PLAY,
 * Update subtracts frame time, redraws label, gauge and markers through TimeEvent, sets or
 * releases hurry-up and calls TimeOver at zero. In boss stages most status queries and setters go
 * to BossTimeManager, and Update returns at once in battle and grand prix stages. Time extension
 * items step through up to three chances, which decide what TimeOver reports.
 */
namespace Zenletia.Game
{
    using System;
    using System.Collections;
    using Zenletia.Support;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class TimeManager : MonoBehaviour
    {
        /// <summary>
        /// Cached in Start from the BoardController singleton; hurry-up, time over and the boss
        /// pause limit all go through it.
        /// </summary>
        private GameManager gameManager;
        /// <summary>
        /// Assigned only when Start runs in a boss stage; in other stages it stays null and the
        /// boss branches below are not taken.
        /// </summary>
        private BossTimeManager bossTimeManager;
        /// <summary>
        /// Assigned only in grand prix stages and used by ExtendTime to resume that timer.
        /// </summary>
        private GrandPrixTimeManager grandPrixTimeManager;

        /// <summary>총 시간</summary>
        [HideInInspector]
        public int totalTime;

        /// <summary>남은시간 타이머(float)</summary>
        [HideInInspector]
        public float remainTime;

        /// <summary>남은시간 타이머(int)</summary>
        private int remainTimeToInt;

        /// <summary>경과시간 타이머(float)</summary>
        private float passedTime;

        /// <summary>경과시간 타이머(int)</summary>
        private int passedTimeToInt;

        /// <summary>이전 타임</summary>
        private int beforeTime;

        /// <summary>제한 시간 / 현재 시간</summary>
        private float timeRatio;

        /// <summary>00:30 / 00:11 / 00:05 중간 지점</summary>
        [HideInInspector]
        public int[] timeGrade;

        /// <summary>게이지바 MAX 길이</summary>
        private const int GAUGE_MAX = 292;

        /// <summary>다 남았을때 급박해짐으로 변하는 시점</summary>
        [HideInInspector]
        public int hurryUpTime = 7;


        /// <summary>타이머 종류</summary>
        private TimeType timeStatus;

        /// <summary>
        /// onTimerStart and onTimerResume are raised by SetPlay, onTimerPause by SetPause, SetStop
        /// and SetTransition, and onTimerEnd by TimeOver with true or by SetClear and SetFail with
        /// false.
        /// </summary>
        public event TimerVoidEvent onTimerStart;
        public event TimerVoidEvent onTimerPause;
        public event TimerVoidEvent onTimerResume;
        public event TimerBoolEvent onTimerEnd;

        /// <summary>타이머 게이지 바</summary>
        private GameObject timeGauge;

        /// <summary>남은 시간</summary>
        private UILabel remainTimeLabel;

        /// <summary>시간 증가 이펙트 표시부</summary>
        private PlusTime plusTime;

        /// <summary>초: 2 or 5 or 10 남은 시점 도달 시 빨간색 이펙트</summary>
        private GameObject[] deadLineEnable = new GameObject[3];
        /// <summary>
        /// Paired by index with deadLineEnable; for each grade one of the pair is shown and the
        /// other hidden. Both arrays have three slots, so timeGrade may hold at most three entries.
        /// </summary>
        private GameObject[] deadLineDisable = new GameObject[3];

        /// <summary>
        /// These five flags are set by UseExtendTimeItem according to the current chance and the
        /// seconds passed in.
        /// </summary>
        [HideInInspector]
        public bool isTimeExtendItem10Used;

        [HideInInspector]
        public bool isTimeExtendItem20Used;

        [HideInInspector]
        public bool isTimeExtend2Item10Used;

        [HideInInspector]
        public bool isTimeExtend2Item20Used;

        [HideInInspector]
        public bool isTimeExtend3Item15Used;

        /// <summary>
        /// READY and PLAY_FREEZED both count as ready; outside boss stages only PLAY makes Update
        /// count down, so every other status holds the time still.
        /// </summary>
        enum TimeType
        {
            READY,
            PLAY_FREEZED,
            PLAY_PLUSTIME,
            PLAY,
            PAUSE,
            STOP,
            TRANSITION,
            TIMEOVER,
            CLEAR,
            FAIL,
        }

        public delegate void TimerBoolEvent(bool boolValue);

        public delegate void TimerVoidEvent();

        /// <summary>
        /// Formats the remaining time for display: whole seconds rounded up and padded to two
        /// digits, except in grand prix, which shows two decimals.
        /// </summary>
        [HideInInspector]
        public string remainSeconds
        {
            get
            {
                if (ZenleTiaUtils.IsBossIngame())
                {
                    // Boss stages read BossTimeManager's time; for example 4.2 seconds rounds up
                    // to 5 and prints as "05".
                    return string.Format("{0:D2}", (int)Math.Ceiling(bossTimeManager.remainTime));
                }
                else if (ZenleTiaUtils.IsGrandPrixIngame())
                {
                    // Grand prix keeps the fraction, so 4.2 prints as "4.20", with the separator
                    // of the current culture.
                    return string.Format("{0:F2}", remainTime);
                }
                else
                {
                    return string.Format("{0:D2}", (int)Math.Ceiling(remainTime));
                }
            }
        }

        /// <summary>
        /// The stage type checked here decides which of the two optional managers gets assigned.
        /// </summary>
        private void Start()
        {
            gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager = SingletonGameobject<BoardController>.instance.BossTimeManager;
            }
            else if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                grandPrixTimeManager = SingletonGameobject<BoardController>.instance.GrandPrixTimeManager;
            }
        }

        //갱신
        private void Update()
        {
            // In battle and grand prix stages this component neither counts down nor redraws
            // anything.
            if (ZenleTiaUtils.IsBattleIngame() || ZenleTiaUtils.IsGrandPrixIngame())
            {
                return;
            }

            // While ready or frozen only the label is refreshed, rounded up; the gauge and markers
            // are left alone.
            if (IsReady())
            {
                if (remainTimeLabel != null)
                {
                    this.remainTimeToInt = (int)Math.Ceiling(remainTime);
                    this.remainTimeLabel.text = this.remainTimeToInt.ToString();
                }
            }
            else if (IsPlay())
            {
                //남은시간 --
                this.remainTime -= Time.deltaTime;
                // Elapsed time grows only while playing, so ready, frozen and paused time is not
                // counted.
                AddPassedTime(Time.deltaTime);
                // Redraws before the zero check, so on the frame that crosses zero the label shows
                // "0" through TimeEvent's clamp.
                TimeEvent();

                // Hurry-up is set or released on every playing frame, not only on crossing; with
                // the default of 7, a remaining 6.5 sets it and 7.5 releases it.
                if (this.remainTime > 0)
                {
                    // 일정 시간 부터 긴박 상태 애니메이션 표시
                    if (this.remainTime <= hurryUpTime)
                    {
                        SetHurryUp();
                    }
                    else
                    {
                        ReleaseHurryUp();
                    }
                }
                else if (this.remainTime <= 0)
                {
                    // Clamped before TimeOver so it and its listeners see exactly zero.
                    this.remainTime = 0;
                    ReleaseHurryUp();
                    TimeOver();
                }
            }
        }

        /// <summary>
        /// 시간 관련 이벤트 정리
        /// </summary>
        private void TimeEvent()
        {
            if (IsReady())
            {
                // noop
            }
            else if (IsPlay())
            {
                // Rounded up so a number shows until that second is fully used; 2.3 seconds left
                // shows 3.
                this.remainTimeToInt = (int)Math.Ceiling(remainTime);

                //텍스트 시간 변경
                if (remainTimeLabel)
                {
                    remainTimeLabel.text = remainTimeToInt < 0 ? "0" : remainTimeToInt.ToString();
                }

                //총 시간과 현재 시간의 비율
                timeRatio = this.remainTime / this.totalTime;
                // Clamped so the gauge never passes GAUGE_MAX; with totalTime 60 and 30 left the
                // ratio is 0.5 and the width 146.
                if (timeRatio > 1)
                {
                    timeRatio = 1;
                }

                //게이지 변경
                if (timeGauge)
                {
                    timeGauge.GetComponent<UISprite>().width = (int)(GAUGE_MAX * timeRatio);
                }

                // Markers refresh only when the displayed whole second changes; beforeTime starts
                // at totalTime, so the first drop triggers it.
                if (remainTimeToInt != beforeTime)
                {
                    ChangeDeadLine(remainTimeToInt);
                }

                beforeTime = remainTimeToInt;
            }
        }

        /// <summary>
        /// 급박한 상태 나타냄
        /// </summary>
        private void ChangeDeadLine(int time)
        {
            // For each grade, a time below the threshold hides Enable and shows Disable; at or
            // above it the reverse holds.
            for (int i = 0; i < timeGrade.Length; i++)
            {
                if (time < timeGrade[i])
                {
                    if (deadLineEnable[i])
                    {
                        deadLineEnable[i].SetActive(false);
                    }

                    if (deadLineDisable[i])
                    {
                        deadLineDisable[i].SetActive(true);
                    }
                }
                else
                {
                    if (deadLineEnable[i])
                    {
                        deadLineEnable[i].SetActive(true);
                    }

                    if (deadLineDisable[i])
                    {
                        deadLineDisable[i].SetActive(false);
                    }
                }
            }

            //초: time[0] 남을 시 애니메이션 표시
            if (time <= timeGrade[0])
            {
                // Covers the equal case for the first grade only: with timeGrade[0] = 5 and time
                // 5, the loop shows Enable and this switches back to Disable. It needs timeGrade
                // to have at least one entry.
                if (deadLineEnable[0])
                {
                    deadLineEnable[0].SetActive(false);
                }

                if (deadLineDisable[0])
                {
                    deadLineDisable[0].SetActive(true);
                }
            }
        }

        //준비상태 체크  
        public bool IsReady()
        {
            // Not forwarded to BossTimeManager like the other checks, so in boss stages this
            // reflects only the local status.
            return this.timeStatus == TimeType.READY
            || this.timeStatus == TimeType.PLAY_FREEZED;
        }

        //플레이상태 체크
        public bool IsPlay()
        {
            // Boss stages ask BossTimeManager, so Update counts down there whenever that manager
            // reports play.
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsPlay() : timeStatus == TimeType.PLAY;
        }

        //프리즈상태 체크
        public bool IsFreezed()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsFreezed() : this.timeStatus == TimeType.PLAY_FREEZED;
        }

        //시간추가상태 체크
        public bool IsPlusTime()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsPlusTime() : this.timeStatus == TimeType.PLAY_PLUSTIME;
        }

        //중지상태 체크
        public bool IsPause()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsPause() : this.timeStatus == TimeType.PAUSE;
        }

        //중지상태 체크
        public bool IsStop()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsStop() : this.timeStatus == TimeType.STOP;
        }

        //전환상태 체크
        public bool IsTransition()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsTransition() : this.timeStatus == TimeType.TRANSITION;
        }

        //클리어상태 체크
        public bool IsClear()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsClear() : this.timeStatus == TimeType.CLEAR;
        }

        //FAIL상태 체크
        public bool IsFail()
        {
            return ZenleTiaUtils.IsBossIngame() ? bossTimeManager.IsFail() : this.timeStatus == TimeType.FAIL;
        }

        /// <summary>
        /// 타이머 초기화
        /// 이 단계에서는 아직 타이머비율 로직은 시작하지 않는다.
        /// </summary>
        public void Init()
        {
            // SetGrade, ChangeDeadLine and TimeEvent divide by or index into these values, so Init
            // must run before SetTimer and before play starts.
            totalTime = MapData.instance.GetTime();
            timeGrade = MapData.instance.GetTimeGrade();
            beforeTime = totalTime;
            // The timer starts full.
            remainTime = totalTime;

            // Header objects are found only here, so before Init the label is null and Update
            // skips its ready-state write.
            SetRefObject();
        }

        private void SetRefObject()
        {
            // Found by fixed header paths; the label and plus-time lookups call GetComponent
            // directly on the found objects.
            timeGauge = SceneManager.instance.FindGameObject("Header/Normal/RemainTime/Gauge");
            remainTimeLabel = SceneManager.instance.FindGameObject("Header/Normal/RemainTime/Text").GetComponent<UILabel>();
            plusTime = SceneManager.instance.FindGameObject("Header/Normal/PlusTime").GetComponent<PlusTime>();

            // Markers DeadLine1 to DeadLine3 in the hierarchy map to indices 0 to 2.
            for (int i = 0; i < deadLineEnable.Length; i++)
            {
                deadLineEnable[i] = SceneManager.instance.FindGameObject("Header/Normal/DeadLine/DeadLine" + (i + 1) + "/Enable");
                deadLineDisable[i] = SceneManager.instance.FindGameObject("Header/Normal/DeadLine/DeadLine" + (i + 1) + "/Disable");
            }
        }

        /// <summary>
        /// 타이머 표시.
        /// </summary>
        public IEnumerator SetTimer()
        {
            // 타이머 그레이드 설정
            SetGrade();

            // 데드라인 설정
            ChangeDeadLine((int)remainTime);

            //남은 시간 
            remainTimeLabel.text = ((int)remainTime).ToString();

            //총 시간과 현재 시간의 비율
            timeRatio = this.remainTime / this.totalTime;

            //게이지 변경 애니메이션
            float timeGaugeStart = 0;
            float timeGaugeEnd = GAUGE_MAX * timeRatio;
            // Grows the gauge from zero by 10 pixels every 0.01 seconds; the loop stops once the
            // step reaches the target, so with a target of 146 the last width set is 140 until
            // TimeEvent redraws it.
            while (timeGaugeStart < timeGaugeEnd)
            {
                timeGauge.GetComponent<UISprite>().width = (int)timeGaugeStart;

                //게이지 증가
                timeGaugeStart += 10;

                //게이지 최대값
                if (timeGaugeStart > GAUGE_MAX)
                {
                    timeGaugeStart = GAUGE_MAX;
                }

                yield return new WaitForSeconds(0.01f);
            }
            //타이머 증가 장비가 있을 시 보상 연출 보여 준다.
            if (SharedData.instance.gameStart_Plus3SecItemEquipped)
            {
                // Runs only after the gauge animation ends, and only when SharedData's starting
                // plus-seconds item flag is set.
                plusTime.Initialize();
            }
        }

        /// <summary>
        /// 시간대 입력
        /// </summary>
        private void SetGrade()
        {
            // Places grade markers 1 and 2 along the gauge; marker 0 is not moved here and keeps
            // its scene position.
            float[] timeGradePos = new float[3];

            for (int i = 1; i < timeGrade.Length; i++)
            {
                // Computed in integers before the float store: with totalTime 60 and a grade of
                // 30, 29 * 292 / 60 is 141, minus 14 gives 127; results below zero become 0.
                timeGradePos[i] = ((timeGrade[i] - 1) * GAUGE_MAX / totalTime) - 14;

                if (timeGradePos[i] < 0)
                {
                    timeGradePos[i] = 0;
                }

                deadLineEnable[i].transform.localPosition = new Vector3(timeGradePos[i], 1f, 0);
                deadLineDisable[i].transform.localPosition = new Vector3(timeGradePos[i], 1f, 0);
            }
        }

        /// <summary>
        /// 타이머 리셋.
        /// </summary>
        public void ResetTimer()
        {
            // Only the time and label are zeroed; status and gauge stay as they were.
            remainTime = 0;
            remainTimeLabel.text = "0";
        }

        public void SetHurryUp()
        {
            gameManager.SetHurryUp();
        }

        public void ReleaseHurryUp()
        {
            gameManager.ReleaseHurryUp();
        }

        public void TimeOver()
        {
            // Passes true while extension chances remain and false once the third chance is used.
            if (!IsFinishedChance())
            {
                gameManager.TimeOver(true);
            }
            else
            {
                gameManager.TimeOver(false);
            }

            if (this.onTimerEnd != null)
            {
                this.onTimerEnd(true);
            }
        }

        public void UseExtendTimeItem(int seconds)
        {
            // Each call advances one chance: the first from NONE, the second and third only when
            // SharedData allows them. Seconds outside the listed cases set no flag but still
            // advance the chance.
            if (IsFirstChance())
            {
                switch (seconds)
                {
                    case 10:
                        isTimeExtendItem10Used = true;
                        break;
                    case 20:
                        isTimeExtendItem20Used = true;
                        break;
                }
                timeExtendItemUsedStatus = TimeExtendItemUsedStatus.FIRST;
            }
            else if (IsSecondChance())
            {
                switch (seconds)
                {
                    case 10:
                        isTimeExtend2Item10Used = true;
                        break;
                    case 20:
                        isTimeExtend2Item20Used = true;
                        break;
                }
                timeExtendItemUsedStatus = TimeExtendItemUsedStatus.SECOND;
            }
            else if (IsThirdChance())
            {
                switch (seconds)
                {
                    case 15:
                        isTimeExtend3Item15Used = true;
                        break;
                }
                timeExtendItemUsedStatus = TimeExtendItemUsedStatus.THIRD;
            }
            else
            {
                // With no chance left, the 20-, 20- and 15-second flags are all set and the chance
                // state stays unchanged.
                isTimeExtendItem20Used = true;
                isTimeExtend2Item20Used = true;
                isTimeExtend3Item15Used = true;
            }

            // The time is added whichever branch ran above.
            ExtendTime(seconds);
        }

        /// <summary>
        /// 타이머 증가.
        /// </summary>
        public void ExtendTime(float seconds)
        {
            this.remainTime += float.Parse(seconds.ToString());
            // Capped at totalTime: with totalTime 60 and 55 left, adding 10 gives 60.
            this.remainTime = this.remainTime > totalTime ? totalTime : this.remainTime;

            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.ExtendTime(seconds);
            }
            else if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                // Grand prix receives the same seconds through ResumeTimer.
                grandPrixTimeManager.ResumeTimer(seconds);
            }

            // Redraws label, gauge and markers at once, but TimeEvent does nothing unless the
            // timer is playing.
            TimeEvent();
        }

        public int GetPassedTime()
        {
            return this.passedTimeToInt;
        }

        public void AddPassedTime(float time)
        {
            this.passedTime += time;
            // Truncated, so 2.9 elapsed seconds report as 2.
            this.passedTimeToInt = (int)this.passedTime;
        }

        public void ResetPassedTime()
        {
            this.passedTime = 0;
            this.passedTimeToInt = 0;
        }

        /// <summary>
        /// 타이머 정지
        /// </summary>
        public void SetPause()
        {
            if (ZenleTiaUtils.IsBossIngame())
            {
                // A boss pause happens only while gameManager has pause uses left; otherwise the
                // boss timer is set to play. onTimerPause fires either way.
                if (gameManager.pauseLimitCount > 0)
                {
                    bossTimeManager.SetPause();
                }
                else
                {
                    bossTimeManager.SetPlay();
                }
            }
            else
            {
                // Non-boss pauses mark the back button as pressed; SetPlay clears the mark.
                SceneManager.instance.backButtonPressed = true;
                SetTimeStatus(TimeType.PAUSE);
            }

            if (this.onTimerPause != null)
            {
                this.onTimerPause();
            }
        }

        /// <summary>
        /// 타이머 STOP
        /// </summary>
        public void SetStop()
        {
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.SetStop();
            }
            else
            {
                SetTimeStatus(TimeType.STOP);
            }

            // Stopping raises the same onTimerPause event as pausing.
            if (this.onTimerPause != null)
            {
                this.onTimerPause();
            }
        }

        /// <summary>
        /// 타이머 Freezed
        /// </summary>
        public void SetTimerFreezed()
        {
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.SetTimerFreezed();
            }
            else
            {
                SetTimeStatus(TimeType.PLAY_FREEZED);
            }
        }

        /// <summary>
        /// 타이머 플레이
        /// </summary>
        public void SetPlay()
        {
            // Captured before the status changes; in boss stages the setters leave the local
            // status alone, so the start-or-resume choice there rests on the local status last
            // set.
            var beforeIsPause = timeStatus == TimeType.PAUSE;
            var beforeIsStop = timeStatus == TimeType.STOP;
            var beforeIsTransition = timeStatus == TimeType.TRANSITION;

            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.SetPlay();
            }
            else
            {
                SceneManager.instance.backButtonPressed = false;
                SetTimeStatus(TimeType.PLAY);
            }

            // Coming from PAUSE, STOP or TRANSITION raises onTimerResume; any other prior status,
            // including READY or PLAY_FREEZED, raises onTimerStart.
            var previousStatus = beforeIsPause || beforeIsStop || beforeIsTransition;
            if (previousStatus)
            {
                if (this.onTimerResume != null)
                {
                    this.onTimerResume();
                }
            }
            else
            {
                if (this.onTimerStart != null)
                {
                    this.onTimerStart();
                }
            }
        }

        public void SetTimePlus()
        {
            // Sets only the local status, even in boss stages; Update does not count down in this
            // state.
            SetTimeStatus(TimeType.PLAY_PLUSTIME);
        }

        /// <summary>
        /// 타이머 Transition
        /// </summary>
        public void SetTransition()
        {
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.SetTransition();
            }
            else
            {
                SetTimeStatus(TimeType.TRANSITION);
            }

            // A transition raises onTimerPause as well.
            if (this.onTimerPause != null)
            {
                this.onTimerPause();
            }
        }

        public void SetClear()
        {
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.SetClear();
            }
            else
            {
                SetTimeStatus(TimeType.CLEAR);
            }

            if (this.onTimerEnd != null)
            {
                // Clear and fail raise onTimerEnd with false, where TimeOver passes true.
                this.onTimerEnd(false);
            }
        }

        public void SetFail()
        {
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossTimeManager.SetFail();
            }
            else
            {
                SetTimeStatus(TimeType.FAIL);
            }

            if (this.onTimerEnd != null)
            {
                this.onTimerEnd(false);
            }
        }

        private void SetTimeStatus(TimeType status)
        {
            this.timeStatus = status;
        }


        /// <summary>
        /// How many extension chances have been used, advancing in order NONE, FIRST, SECOND,
        /// THIRD.
        /// </summary>
        enum TimeExtendItemUsedStatus
        {
            NONE,
            FIRST,
            SECOND,
            THIRD,
        }

        private TimeExtendItemUsedStatus timeExtendItemUsedStatus = TimeExtendItemUsedStatus.NONE;

        public bool IsFirstChance()
        {
            return timeExtendItemUsedStatus == TimeExtendItemUsedStatus.NONE;
        }

        public bool IsSecondChance()
        {
            // The second chance needs the first one used plus SharedData's second-extension flag;
            // the third needs the second plus its own flag.
            return timeExtendItemUsedStatus == TimeExtendItemUsedStatus.FIRST
                    && SharedData.instance.secondTimeExtendAvailable;
        }

        public bool IsThirdChance()
        {
            return timeExtendItemUsedStatus == TimeExtendItemUsedStatus.SECOND
                    && SharedData.instance.thirdTimeExtendAvailable;
        }

        public bool IsFinishedChance()
        {
            // True only after the third chance; TimeOver uses it to choose what it reports.
            return timeExtendItemUsedStatus == TimeExtendItemUsedStatus.THIRD;
        }

    }
}
