using System.Collections;
using UnityEngine;

namespace Zenletia.Common
{
    /// <summary>
    /// The intro's title picture. It fades in, with the game logo shown first on the first
    /// start; when the intro animation is skipped (back to the intro from the game) it is shown
    /// at once, and a logo already seen once is not shown again.
    /// </summary>
    public class IntroBackground : MonoBehaviour
    {
        private const float FADE_TIME = 0.5f;
        private const float LOGO_TIME = 1.5f;

        public GameObject background;
        public GameObject logoObject;

        public IEnumerator ShowBackground(bool skipAnimation, bool logoComplete)
        {
            background.SetActive(true);
            if (skipAnimation)
            {
                logoObject.SetActive(false);
                yield break;
            }

            if (!logoComplete)
            {
                logoObject.SetActive(true);
                yield return new WaitForSeconds(LOGO_TIME);
                logoObject.SetActive(false);
            }

            TweenAlpha fade = background.GetComponent<TweenAlpha>();
            if (fade == null)
                fade = background.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.to = 1f;
            fade.duration = FADE_TIME;
            fade.ResetToBeginning();
            fade.PlayForward();
            yield return new WaitForSeconds(FADE_TIME);
        }
    }
}
