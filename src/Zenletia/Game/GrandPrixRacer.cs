/*
 * Steps one racer's sprite through READY, RUNNING and FINISH. Each start or finish call acts only
 * once, because each checks the current status before changing it. Only the user racer has its
 * body TweenPosition played and reset, but after finishing every racer runs the endless two-frame
 * sprite loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Game
{
    public class GrandPrixRacer : MonoBehaviour
    {
        private GrandPrixRacerType racerType;
        private UISprite body;
        private enum STATUS
        {
            READY,
            RUNNING,
            FINISH
        };
        private STATUS racerStatus;

        void Start()
        {
            SetRefObject();
        }

        private void SetRefObject ()
        {
            body = transform.Find("Body").GetComponent<UISprite>();
        }

        public void SetRacerType(GrandPrixRacerType type)
        {
            racerType = type;
        }

        public void StartRacerAnimation()
        {
            if (racerStatus == STATUS.READY)
            {
                if (racerType == GrandPrixRacerType.USER)
                {
                    body.GetComponent<TweenPosition>().PlayForward();
                }
                // Being called every frame is harmless, because only the first call while READY
                // does anything.
                racerStatus = STATUS.RUNNING;
            }
        }

        public void FinishRacerAnimation()
        {
            if (racerStatus == STATUS.RUNNING)
            {
                if (racerType == GrandPrixRacerType.USER)
                {
                    // The tween is disabled and rewound so the body stops moving before the
                    // finishing loop starts.
                    body.GetComponent<TweenPosition>().enabled = false;
                    body.GetComponent<TweenPosition>().ResetToBeginning();
                }
                StartCoroutine(RacerAnimation());
                racerStatus = STATUS.FINISH;
            }
        }

        private IEnumerator RacerAnimation()
        {
            // Drops the last character of the sprite name and appends 2 and then 1 alternately
            // every 0.5 s, so "run1" becomes "run2", "run1" and so on. diff flips to -2 and then
            // 2, raising depth by 2 and then lowering it by 2. The loop only ends when the
            // coroutine is stopped.
            string imageName = body.spriteName.Substring(0, body.spriteName.Length - 1);
            int diff = 2;
            int i = 1;
            while (true)
            {
                i = (i % 2) + 1;
                body.spriteName = imageName + i;
                diff *= -1;
                body.depth = body.depth - diff;
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
