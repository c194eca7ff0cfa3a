using System;
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>
    /// The banner over the board when a stage ends ("Clear" or "TimeOver" child, played by its
    /// Animator). When it has played out the loading mark ("Loading") stays on while the result
    /// is fetched, until HideLoadingAnimation.
    /// </summary>
    public class ResultAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            CLEAR,
            TIMEOVER
        }

        public void PlayAnimation(AnimationType type, Action onEnd)
        {
            gameObject.SetActive(true);
            StartCoroutine(Play(type == AnimationType.CLEAR ? "Clear" : "TimeOver", onEnd));
        }

        private IEnumerator Play(string child, Action onEnd)
        {
            yield return AnimationPlayer.Play(transform.Find(child).gameObject);
            transform.Find("Loading").gameObject.SetActive(true);
            if (onEnd != null)
                onEnd();
        }

        public void HideLoadingAnimation()
        {
            transform.Find("Loading").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a child object and waits until its Animator has played its state out (a second
    /// when it has none).
    /// </summary>
    internal static class AnimationPlayer
    {
        public static IEnumerator Play(GameObject go)
        {
            go.SetActive(true);
            Animator animator = go.GetComponent<Animator>();
            if (animator == null)
            {
                yield return new WaitForSeconds(1f);
                yield break;
            }

            animator.Play(go.name);
            yield return null;
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                yield return null;
        }
    }
}
