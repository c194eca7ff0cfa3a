/*
 * Fades the alpha of a renderer's "_TintColor" colour from its value at Awake to the alpha of `to`
 * over `duration` seconds, shaped by animationCurve. Red, green and blue stay at the starting
 * colour.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Support
{
    public class ShaderColor : MonoBehaviour
    {
        public float duration;
        public AnimationCurve animationCurve;
        public Color to = Color.white;

        private Color from = Color.white;
        private float time;
        private float factor;
        private float r;
        private float g;
        private float b;
        private float a;

        public ShaderColor()
        {
            // This curve is a straight line from 0 to 1, so the default fade is linear.
            animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        }

        void Awake()
        {
            SetRefObject();
            // Sets the speed in normalized units per second. Duration 2 gives 0.5, so `time`
            // reaches 1 after 2 seconds; zero or negative duration uses 1000 and finishes on the
            // first frame.
            factor = Mathf.Abs(duration > 0 ? 1 / duration : 1000);
        }

        void Update()
        {
            // time is normalized; the fade runs until the frame on which it reaches 1, and that
            // frame applies the final value.
            time += Time.deltaTime * factor;
            if (time - Time.deltaTime * factor < 1f)
            {
                r = from.r;
                g = from.g;
                b = from.b;
                a = Mathf.Lerp(from.a, to.a, animationCurve.Evaluate(Mathf.Min(time, 1f)));
                GetComponent<Renderer>().material.SetColor("_TintColor", new Color(r, g, b, a));
            }
        }
        void SetRefObject()
        {
            // The start colour is captured once here, so later changes to the material's tint are
            // overwritten by the fade.
            from = GetComponent<Renderer>().material.GetColor("_TintColor");
        }
    }
}
