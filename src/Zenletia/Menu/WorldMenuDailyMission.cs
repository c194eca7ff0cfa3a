/*
 * Configures the daily mission world button from the user's unclaimed reward flag and the Result.
 * It sets the new badge, starts a countdown from the mission event's seconds, and shows the
 * complete marker only when all missions are cleared; a click opens DailyMissionLayer.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Menu
{
    public class WorldMenuDailyMission : WorldMenuBase
    {
        public GameObject complete;

        protected override void SetWorldMenu()
        {
            SetNewIcon(SingletonGameobject<LocalInfo>.instance.User.hasNewDailyMissionReward);

            // result must arrive through Init(Result), because it is read here directly.
            if (result.dailymissionEvent.remainSeconds > 0)
                SetRemainTime(result.dailymissionEvent.remainSeconds);

            if (result.dailyMissionAllClear)
            {
                if (complete != null)
                {
                    complete.gameObject.SetActive(true);
                }
            }
            else
            {
                if (complete != null)
                {
                    complete.gameObject.SetActive(false);
                }
            }

        }

        private void ShowDailyMission()
        {
            SceneManager.instance.ShowLayer("DailyMissionLayer", SceneManager.HidePrevLayerType.ONE);
        }

        protected override void OnClick()
        {
            ShowDailyMission();
        }
    }
}
