using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;

namespace Zenletia.Menu
{
    public class WorldMenuLimitShop : WorldMenuBase
    {
        protected override void SetWorldMenu()
        {
            // Only the first sale in the list is checked, for both starting and keeping the
            // countdown.
            if (SharedData.instance.limitedSales != null && 0 < SharedData.instance.limitedSales.Count && 0 < SharedData.instance.limitedSales[0].remainSeconds)
            {
                StartRemainTimeTimer();
            }
        }

        protected override IEnumerator RemainTimeTimer()
        {
            // The loop and the label depend only on the first sale's shared seconds, which this
            // class never decrements.
            while (SharedData.instance.limitedSales != null && 0 < SharedData.instance.limitedSales.Count && -1 < SharedData.instance.limitedSales[0].remainSeconds)
            {
                if (remainTimeLabel != null)
                {
                    if (remainTimeLabel.gameObject.activeSelf == false)
                        remainTimeLabel.gameObject.SetActive(true);

                    System.TimeSpan remainTimeSpan = System.TimeSpan.FromSeconds(SharedData.instance.limitedSales[0].remainSeconds);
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

        private void ShowLimitedShop()
        {
            // The layer is opened with an empty string list as its argument.
            SceneManager.instance.ShowLayer("LimitedShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { new List<string>() });
        }

        protected override void OnClick()
        {
            ShowLimitedShop();
        }
    }
}
