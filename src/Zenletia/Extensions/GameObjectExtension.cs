using UnityEngine;

namespace Zenletia.Extensions
{
    /// <summary>
    /// Helpers the screens call on their objects: short effects and timers.
    /// </summary>
    public static class GameObjectExtension
    {
        /// <summary>
        /// Shakes the object around its current local position for a moment, then puts it back.
        /// </summary>
        public static void Shake(this GameObject go)
        {
            go.GetOrAddCompopent<ObjectShaker>().Begin(0.3f, 10f);
        }

        /// <summary>
        /// Gives a pet picture its idle squash-and-stretch: the widget is pinned at the pivot and
        /// its scale swings between (fromX, fromY) and (toX, toY).
        /// </summary>
        public static void SetPetAni(this GameObject go, UIWidget.Pivot pivot, float fromX, float fromY, float toX, float toY)
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            if (widget != null)
                widget.pivot = pivot;

            TweenScale tween = go.GetOrAddCompopent<TweenScale>();
            tween.from = new Vector3(fromX, fromY, 1f);
            tween.to = new Vector3(toX, toY, 1f);
            tween.duration = 0.5f;
            tween.style = UITweener.Style.PingPong;
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        /// <summary>
        /// The pet pictures' idle wobble, standing on their bottom edge.
        /// </summary>
        public static void MakeObjectSlopping(this GameObject go)
        {
            go.SetPetAni(UIWidget.Pivot.Bottom, 1.06f, 1f, 1f, 1.06f);
        }

        /// <summary>
        /// Restarts every tween on the object and its children from the beginning.
        /// </summary>
        public static void ResetPlayTweeners(this GameObject go, bool forward)
        {
            foreach (UITweener tweener in go.GetComponentsInChildren<UITweener>(true))
            {
                tweener.ResetToBeginning();
                tweener.Play(forward);
            }
        }

        public static void SetDestroyTimer(this GameObject go, float seconds)
        {
            Object.Destroy(go, seconds);
        }
    }

    /// <summary>
    /// Moves its object by random offsets of up to strength units for duration seconds.
    /// </summary>
    public class ObjectShaker : MonoBehaviour
    {
        private Vector3 origin;
        private float remain;
        private float strength;

        public void Begin(float duration, float strength)
        {
            if (remain <= 0f)
                origin = transform.localPosition;
            this.remain = duration;
            this.strength = strength;
        }

        private void Update()
        {
            if (remain <= 0f)
                return;

            remain -= Time.deltaTime;
            if (remain <= 0f)
            {
                transform.localPosition = origin;
                return;
            }
            transform.localPosition = origin + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
        }
    }
}
