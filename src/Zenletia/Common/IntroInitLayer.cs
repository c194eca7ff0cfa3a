using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Common
{
    /// <summary>
    /// The progress line of the intro's start-up: step 1 preparing the login, 2 logged in,
    /// 3 checking the service, 4 logging in to the game server, 5 loading the resources. Each
    /// step shows its text ("Text.Intro.Init.{step}") and fills the gauge to step of five.
    /// </summary>
    public class IntroInitLayer : MonoBehaviour
    {
        private const int LAST_STEP = 5;

        public UILabel message;
        public UIProgressBar gauge;

        public void Show(int step)
        {
            gameObject.SetActive(true);
            message.text = ScriptLocalization.Get("Text.Intro.Init." + step);
            gauge.value = Mathf.Clamp01((float)step / LAST_STEP);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
