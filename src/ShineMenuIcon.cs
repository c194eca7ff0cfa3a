/*
 * Plays a periodic shine on a menu icon. A repeating timer calls Play every few seconds, and
 * Update then steps the shine sprite down through numbered frames at 25 per second. When the
 * frames run out, the shine is hidden and the twinkle object is shown with its tweens restarted.
 */
using UnityEngine;

using Zenletia.Extensions;

public class ShineMenuIcon : MonoBehaviour
{
    private const int MAX_INDEX = 6;
    /// <summary>
    /// Sprite names come from the frame index padded to two digits, so index 6 gives the suffix 06.
    /// </summary>
    private const string format = "wm_ub_ef_{0:D2}";

    public UISprite shine = null;
    public GameObject twinkle = null;

    public bool randomDelay = true;

    private float deltaTime = 0f;
    private bool isPlaying = false;
    private float fps = 25f;
    private float delay = 4f;
    private int index = 6;

    void Awake()
    {
        shine.gameObject.SetActive(false);
        twinkle.SetActive(false);
    }

    void OnEnable()
    {
        StartShining();
    }

    public void StartShining()
    {
        if (randomDelay)
        {
            delay = Random.Range(3f, 5f);
        }

        // Cancelling first stops repeated OnEnable or StartShining calls from stacking several
        // timers.
        CancelInvoke("Play");
        InvokeRepeating("Play", delay, delay);
    }

    public void StopShining()
    {
        CancelInvoke("Play");
    }

    void Play()
    {
        deltaTime = 0f;
        index = MAX_INDEX;
        twinkle.SetActive(false);
        shine.spriteName = string.Format(format, index--);
        shine.gameObject.SetActive(true);
        isPlaying = true;
    }

    void Update()
    {
        deltaTime += Time.deltaTime;

        if (isPlaying)
        {
            // At 25 fps each step lasts 0.04 s. Subtracting it, rather than zeroing, carries
            // leftover time into the next step.
            float delay = 1f / fps;
            if (deltaTime > delay)
            {
                deltaTime -= delay;
                shine.spriteName = string.Format(format, index);
                if (--index < 0)
                {
                    isPlaying = false;
                    shine.gameObject.SetActive(false);
                    twinkle.SetActive(true);
                    twinkle.ResetPlayTweeners(true);
                }
            }
        }
    }

    public void OnCompleteTween()
    {
        twinkle.SetActive(false);
    }
}
