using System;
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// The banner over the board when a stage ends: the "Clear" or "TimeOver" child is shown for
	/// its animation's time, then onEnd runs. After a clear the "Loading" mark stays on while the
	/// result is fetched, until ResultManager calls HideLoadingAnimation.
	/// </summary>
	public class ResultAnimation : MonoBehaviour
	{
		public enum AnimationType
		{
			CLEAR,
			TIMEOVER
		}

		private const float BANNER_TIME = 1.5f;

		public void PlayAnimation(AnimationType type, Action onEnd)
		{
			gameObject.SetActive(true);
			StartCoroutine(Play(type, onEnd));
		}

		private IEnumerator Play(AnimationType type, Action onEnd)
		{
			GameObject banner = transform.Find(type == AnimationType.CLEAR ? "Clear" : "TimeOver").gameObject;
			banner.SetActive(true);
			yield return new WaitForSeconds(BANNER_TIME);
			banner.SetActive(false);

			if (type == AnimationType.CLEAR)
			{
				transform.Find("Loading").gameObject.SetActive(true);
			}
			if (onEnd != null)
			{
				onEnd();
			}
		}

		public void HideLoadingAnimation()
		{
			transform.Find("Loading").gameObject.SetActive(false);
		}
	}
}
