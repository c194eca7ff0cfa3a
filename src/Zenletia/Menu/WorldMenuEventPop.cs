/*
 * Drives one world button that stands for many timed events kept in SharedData. Its countdown runs
 * for the longest of the events still active. Its hot icon marks whether any of five particular
 * events is running, and its new badge reflects several reward flags rather than any value passed
 * in. Each timer tick also lowers every shared event's seconds, so other buttons reading those
 * values see them move. A click opens WorldEventPopLayer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Menu
{
    public class WorldMenuEventPop : WorldMenuBase
    {
        public GameObject hotIcon;
        private bool isShowHotIcon = false;

        /// <summary>
        /// Replaces the base Init, which would also call SetNewIcon and SetRemainTime after
        /// SetWorldMenu; SetWorldMenu here already does both, so the base path would repeat them.
        /// </summary>
        public override void Init()
        {
            SetWorldMenu();
        }

        /// <summary>
        /// SetSubWorldMenu must raise remainTime before the check below decides whether to start
        /// the timer.
        /// </summary>
        protected override void SetWorldMenu()
        {
            SetSubWorldMenu();

            SetNewIcon();

            if (remainTime > 0)
                StartRemainTimeTimer();
        }

        private void SetSubWorldMenu()
        {
            // Each check only raises remainTime, so it ends as the largest positive seconds among
            // the events, and a larger value already held is kept. Example: starting from -1 with
            // medal point at 3600 and treasure at 7200, remainTime becomes 7200.
            if (SharedData.instance.medalPointEvent != null && SharedData.instance.medalPointEvent.remainSeconds > 0 && remainTime < SharedData.instance.medalPointEvent.remainSeconds)
                remainTime = SharedData.instance.medalPointEvent.remainSeconds;

            if (SharedData.instance.missionRankingEvent != null && SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd > 0 && remainTime < SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd)
                remainTime = SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd;

            if (SharedData.instance.gateOpenEvent != null && SharedData.instance.gateOpenEvent.remainSeconds > 0 && remainTime < SharedData.instance.gateOpenEvent.remainSeconds)
                remainTime = SharedData.instance.gateOpenEvent.remainSeconds;

            // The five events from here through firstClearRewardHeartEvent also set isShowHotIcon;
            // medal point, mission ranking, gate open and block collection only affect the time.
            if (SharedData.instance.treasureEvent != null && SharedData.instance.treasureEvent.remainSeconds > 0)
            {
                isShowHotIcon = true;
                if (remainTime < SharedData.instance.treasureEvent.remainSeconds)
                    remainTime = SharedData.instance.treasureEvent.remainSeconds;
            }

            if (SharedData.instance.plus3SecEvent != null && SharedData.instance.plus3SecEvent.remainSeconds > 0)
            {
                isShowHotIcon = true;
                if (remainTime < SharedData.instance.plus3SecEvent.remainSeconds)
                    remainTime = SharedData.instance.plus3SecEvent.remainSeconds;
            }

            if (SharedData.instance.autoHintEvent != null && SharedData.instance.autoHintEvent.remainSeconds > 0)
            {
                isShowHotIcon = true;
                if (remainTime < SharedData.instance.autoHintEvent.remainSeconds)
                    remainTime = SharedData.instance.autoHintEvent.remainSeconds;
            }

            if (SharedData.instance.heartFreeEvent != null && SharedData.instance.heartFreeEvent.remainSeconds > 0)
            {
                isShowHotIcon = true;
                if (remainTime < SharedData.instance.heartFreeEvent.remainSeconds)
                    remainTime = SharedData.instance.heartFreeEvent.remainSeconds;
            }

            if (SharedData.instance.firstClearRewardHeartEvent != null && SharedData.instance.firstClearRewardHeartEvent.remainSeconds > 0)
            {
                isShowHotIcon = true;
                if (remainTime < SharedData.instance.firstClearRewardHeartEvent.remainSeconds)
                    remainTime = SharedData.instance.firstClearRewardHeartEvent.remainSeconds;
            }

            if (SharedData.instance.blockCollectionEvent != null && SharedData.instance.blockCollectionEvent.remainSeconds > 0 && remainTime < SharedData.instance.blockCollectionEvent.remainSeconds)
                remainTime = SharedData.instance.blockCollectionEvent.remainSeconds;

            if (hotIcon != null)
                hotIcon.SetActive(isShowHotIcon);
        }

        public override void SetNewIcon()
        {
            // The flag is recomputed from SharedData on every call, so the value given to the base
            // SetNewIcon(bool), which calls this override, is overwritten. The comeback check
            // reads userComebackGift.spinActive only once userComebackInfo is non-null.
            isNewIcon = (
                SharedData.instance.medalPointNew ||
                (SharedData.instance.levelItemDisplay != null && SharedData.instance.levelItemDisplay.newReward) ||
                SharedData.instance.missionRankingNewAchieved ||
                (SharedData.instance.userComebackInfo != null && SharedData.instance.userComebackInfo.userComebackGift.spinActive)
                );

            if (isNewIcon)
            {
                if (newIcon != null)
                {
                    newIcon.SetActive(true);
                    StopCoroutine("FlickerNewIcon");
                    StartCoroutine("FlickerNewIcon");
                }
            }
            else
            {
                if (newIcon != null)
                {
                    newIcon.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows the combined time as the base timer does, then lowers each shared event's seconds
        /// by one while they are above zero, so those stop at 0. The local remainTime keeps
        /// counting to -1, and then Close runs.
        /// </summary>
        protected override IEnumerator RemainTimeTimer()
        {
            while (remainTime > -1)
            {
                if (remainTimeLabel != null)
                {
                    if (remainTimeLabel.gameObject.activeSelf == false)
                        remainTimeLabel.gameObject.SetActive(true);

                    System.TimeSpan remainTimeSpan = new System.TimeSpan(0, 0, remainTime);
                    // Example: 86000 seconds is about 23.9 hours, which is above 23, so the day
                    // format gets Days 0 and Hours 23.
                    if (remainTimeSpan.TotalHours <= 23)
                    {
                        remainTimeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Hour"), remainTimeSpan.Hours, remainTimeSpan.Minutes);
                    }
                    else
                    {
                        remainTimeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Day"), remainTimeSpan.Days, remainTimeSpan.Hours);
                    }
                }

                if (SharedData.instance.medalPointEvent != null && SharedData.instance.medalPointEvent.remainSeconds > 0)
                    SharedData.instance.medalPointEvent.remainSeconds--;

                if (SharedData.instance.missionRankingEvent != null && SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd > 0)
                    SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd--;

                if (SharedData.instance.gateOpenEvent != null && SharedData.instance.gateOpenEvent.remainSeconds > 0)
                    SharedData.instance.gateOpenEvent.remainSeconds--;

                if (SharedData.instance.treasureEvent != null && SharedData.instance.treasureEvent.remainSeconds > 0)
                    SharedData.instance.treasureEvent.remainSeconds--;

                if (SharedData.instance.plus3SecEvent != null && SharedData.instance.plus3SecEvent.remainSeconds > 0)
                    SharedData.instance.plus3SecEvent.remainSeconds--;

                if (SharedData.instance.autoHintEvent != null && SharedData.instance.autoHintEvent.remainSeconds > 0)
                    SharedData.instance.autoHintEvent.remainSeconds--;

                if (SharedData.instance.heartFreeEvent != null && SharedData.instance.heartFreeEvent.remainSeconds > 0)
                    SharedData.instance.heartFreeEvent.remainSeconds--;

                if (SharedData.instance.firstClearRewardHeartEvent != null && SharedData.instance.firstClearRewardHeartEvent.remainSeconds > 0)
                    SharedData.instance.firstClearRewardHeartEvent.remainSeconds--;

                // blockCollectionEvent is the value WorldMenuAlphabetCollection shows, so that
                // label follows this tick while this coroutine runs.
                if (SharedData.instance.blockCollectionEvent != null && SharedData.instance.blockCollectionEvent.remainSeconds > 0)
                    SharedData.instance.blockCollectionEvent.remainSeconds--;

                remainTime--;

                yield return new UnityEngine.WaitForSeconds(1);
            }
            Close();
        }

        protected override void OnClick()
        {
            SceneManager.instance.ShowLayer("WorldEventPopLayer", SceneManager.HidePrevLayerType.ONE);
        }
    }
}
