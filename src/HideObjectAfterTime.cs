/*
 * Deactivates its GameObject after waitTime, which, when useTweenerTime is set, is first raised to
 * the longest UITweener duration on the same object.
 */
using UnityEngine;
using Zenletia.Util;

public class HideObjectAfterTime : MonoBehaviour {

    public float waitTime;
    public bool useTweenerTime;

	void Start () {
        if(useTweenerTime)
        {
            var _tweeners = this.GetComponents<UITweener>();
            if (_tweeners != null)
            {
                foreach (UITweener tweener in _tweeners)
                {
                    // Keeps the maximum, so tweeners shorter than the configured waitTime never
                    // lower it.
                    if (tweener.duration > waitTime)
                    {
                        waitTime = tweener.duration;
                    }
                }
            }
        }

        UtilFunc.CallAfterTime(this, waitTime, () => {
           
            this.gameObject.SetActive(false);
        });
	}
}
