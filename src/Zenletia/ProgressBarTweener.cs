/*
 * Animates a UIProgressBar's value from its current value to a target over a set time, one step
 * per frame, and swaps the bar's foreground sprite to match the value range it falls in. SetValue
 * starts a run that Update advances until the target is reached; ResetValue jumps to a value and
 * stops any run.
 */
using UnityEngine;

namespace Zenletia
{
    [RequireComponent(typeof(UIProgressBar))]
    public class ProgressBarTweener : MonoBehaviour
    {
        [System.Serializable]
        public class StepBarImage
        {
            public float fromRate;
            public float toRate;
            public UISprite sprite;

            public bool Contains(float rate)
            {
                // Ranges are half-open, so a rate equal to toRate belongs to the next step.
                return fromRate <= rate && rate < toRate;
            }

            public void Selected(bool selected)
            {
                sprite.gameObject.SetActive(selected);
            }
        }

        public StepBarImage[] stepBarImages;

        StepBarImage currentStepBar;

        UIProgressBar progressBarUi;
        bool update;
        float startValue;
        float targetValue;
        float moveTime;
        float timer;

        void Awake()
        {
            progressBarUi = gameObject.GetComponent<UIProgressBar>();
        }

        void Update()
        {
            if (!update) return;

            timer += Time.deltaTime;
            // A zero moveTime finishes in one frame; with moveTime 0.5 and timer 0.25, w is 0.5
            // and the bar sits halfway.
            var w = moveTime == 0f ? 1f : timer / moveTime;
            if (w >= 1f)
            {
                w = 1f;
                update = false;
            }
            progressBarUi.value = Mathf.Lerp(startValue, targetValue, w);
            RefreshStepBarImage();
        }

        void RefreshStepBarImage()
        {
            // With zero or one step image nothing is swapped.
            if(stepBarImages != null && stepBarImages.Length > 1)
            {
                if (progressBarUi == null)
                    return;
                float rate = progressBarUi.value;
                StepBarImage current = null;
                foreach (var stepBarImage in stepBarImages)
                {
                    if (stepBarImage.Contains(rate))
                    {
                        current = stepBarImage;
                        break;
                    }
                }

                if (current == null)
                    current = stepBarImages[stepBarImages.Length - 1];

                if(currentStepBar != current)
                {
                    if (currentStepBar != null)
                        currentStepBar.Selected(false);

                    currentStepBar = current;
                    currentStepBar.Selected(true);
                    progressBarUi.foregroundWidget = currentStepBar.sprite;
                    progressBarUi.ForceUpdate();
                }
            }
        }

        public void ResetValue(float resetValue = 0f)
        {
            if (progressBarUi != null) progressBarUi.value = resetValue;
            update = false;
        }

        public void SetValue(float targetValue, float moveTime = 0.1f)
        {
            update = true;
            // Starting from the shown value lets a new call interrupt a running animation without
            // jumping.
            startValue = progressBarUi != null ? progressBarUi.value : 0f;
            this.targetValue = targetValue;
            this.moveTime = moveTime;
            timer = 0f;
        }
    }
}
