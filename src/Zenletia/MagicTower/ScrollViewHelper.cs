using UnityEngine;

namespace Zenletia.MagicTower
{
	/**
	 * @details Moves a scroll view to a target position. Begin starts moving a scroll view's content to
	 * a local position: over `interval` seconds when one is set, else easing in by `strength` as
	 * a spring does. onMove runs each step and onFinished once the target is reached.
	 */
	public class ScrollViewHelper : MonoBehaviour
	{
		public delegate void OnFinished();
		public delegate void OnMove();

		public Vector3 target = Vector3.zero;
		public float strength = 10f;
		public float interval = 0f;
		public OnFinished onFinished;
		public OnMove onMove;

		private Vector3 start;
		private float elapsed;
		private UIScrollView scrollView;

		public static ScrollViewHelper Begin(GameObject go, Vector3 pos, float strength)
		{
			ScrollViewHelper scrollHelper = go.GetComponent<ScrollViewHelper>();
			if (scrollHelper == null)
			{
				scrollHelper = go.AddComponent<ScrollViewHelper>();
			}
			scrollHelper.scrollView = go.GetComponent<UIScrollView>();
			scrollHelper.start = go.transform.localPosition;
			scrollHelper.target = pos;
			scrollHelper.strength = strength;
			scrollHelper.interval = 0f;
			scrollHelper.elapsed = 0f;
			scrollHelper.onFinished = null;
			scrollHelper.onMove = null;
			scrollHelper.enabled = true;
			return scrollHelper;
		}

		void Update()
		{
			Vector3 before = transform.localPosition;
			Vector3 after;
			if (interval > 0f)
			{
				elapsed += Time.deltaTime;
				after = Vector3.Lerp(start, target, Mathf.Clamp01(elapsed / interval));
			}
			else
			{
				after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
			}

			bool arrived = (after - target).sqrMagnitude < 0.01f;
			if (arrived)
			{
				after = target;
			}

			if (scrollView != null)
			{
				scrollView.MoveRelative(after - before);
			}
			else
			{
				transform.localPosition = after;
			}

			if (onMove != null)
			{
				onMove();
			}

			if (arrived)
			{
				enabled = false;
				if (onFinished != null)
				{
					onFinished();
				}
			}
		}
	}
}
