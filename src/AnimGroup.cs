using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays every tween under this object from the start and calls back when the longest ends.
/// </summary>
public class AnimGroup : MonoBehaviour
{
    public void Play(Action onDone = null)
    {
        gameObject.SetActive(true);
        StartCoroutine(PlayAll(onDone));
    }

    IEnumerator PlayAll(Action onDone)
    {
        float longest = 0f;
        foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
        {
            tween.ResetToBeginning();
            tween.PlayForward();
            longest = Mathf.Max(longest, tween.delay + tween.duration);
        }
        yield return new WaitForSeconds(longest);
        if (onDone != null)
        {
            onDone();
        }
    }
}
