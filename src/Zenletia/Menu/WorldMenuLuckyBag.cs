/*
 * Shows the lucky bag event's countdown on a world menu button and opens LuckyBagShopLayer when
 * clicked. The timer keeps no local count: each second it reads luckyBagEvent.remainSeconds from
 * SharedData, which this class never changes. It closes the button once the event is null or its
 * seconds fall below zero.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;

namespace Zenletia.Menu
{
    public class WorldMenuLuckyBag : WorldMenuBase
    {
        protected override void SetWorldMenu()
        {
            // The timer starts here and not from the base SetRemainTime, because remainTime is
            // left at its default of -1.
            if (SharedData.instance.luckyBagEvent != null && SharedData.instance.luckyBagEvent.remainSeconds > 0)
                StartRemainTimeTimer();
        }

        protected override IEnumerator RemainTimeTimer()
        {
            while (SharedData.instance.luckyBagEvent != null && SharedData.instance.luckyBagEvent.remainSeconds > -1)
            {
                if (remainTimeLabel != null)
                {
                    if (remainTimeLabel.gameObject.activeSelf == false)
                        remainTimeLabel.gameObject.SetActive(true);

                    System.TimeSpan remainTimeSpan = new System.TimeSpan(0, 0, SharedData.instance.luckyBagEvent.remainSeconds);
                    // Example: 3000 seconds is under 23 hours, so the hour format gets 0 hours and
                    // 50 minutes.
                    if (remainTimeSpan.TotalHours <= 23)
                    {
                        remainTimeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Hour"), remainTimeSpan.Hours, remainTimeSpan.Minutes);
                    }
                    else
                    {
                        remainTimeLabel.text = string.Format(ScriptLocalization.Get("Text.DateTime.Day"), remainTimeSpan.Days, remainTimeSpan.Hours);
                    }
                }

                yield return new UnityEngine.WaitForSeconds(1);
            }

            Close();
        }

        private void ShowLuckyBagShop()
        {
            SceneManager.instance.ShowLayer("LuckyBagShopLayer", SceneManager.HidePrevLayerType.ONE);
        }

        protected override void OnClick()
        {
            ShowLuckyBagShop();
        }
    }
}
