/*
 * Shows the block collection event's countdown on a world menu button and opens
 * AlphabetCollectionLayer when clicked. Unlike the base class, it keeps no local count. Each tick
 * reads the blockCollectionEvent seconds from SharedData, and WorldMenuEventPop's timer lowers
 * those seconds while they are above zero.
 */
using System.Collections;
using Zenletia.Support;

namespace Zenletia.Menu
{
    public class WorldMenuAlphabetCollection : WorldMenuBase
    {
        protected override void SetWorldMenu()
        {
            // Only this check starts the timer here, because the base SetRemainTime leaves it off
            // while remainTime keeps its default of -1.
            if (SharedData.instance.blockCollectionEvent != null && SharedData.instance.blockCollectionEvent.remainSeconds > 0)
                StartRemainTimeTimer();
        }

        protected override IEnumerator RemainTimeTimer()
        {
            while (SharedData.instance.blockCollectionEvent != null && SharedData.instance.blockCollectionEvent.remainSeconds > -1)
            {
                if (remainTimeLabel != null)
                {
                    if (remainTimeLabel.gameObject.activeSelf == false)
                        remainTimeLabel.gameObject.SetActive(true);

                    var remainTimeSpan = new System.TimeSpan(0, 0, SharedData.instance.blockCollectionEvent.remainSeconds);
                    // Example: 5400 seconds gives TotalHours 1.5, so the hour format gets 1 and
                    // 30; 90000 seconds is 25 hours, so the day format gets 1 and 1.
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

        private void ShowAlphabetCollection()
        {
            SceneManager.instance.ShowLayer("AlphabetCollectionLayer", SceneManager.HidePrevLayerType.ONE);
        }

        protected override void OnClick()
        {
            ShowAlphabetCollection();
        }
    }
}
