/*
 * Plays a frame animation by activating one entry of objects at a time at framesPerSecond and
 * deactivating the previous one. Update adds elapsed time to mDelta and steps mIndex once per
 * frame interval. After the last object it either stops, leaving that object visible, or, with
 * loop set, hides it and waits delay seconds before starting again from the first.
 * ResetToBeginning, called from Start, hides every object and rewinds, so the first object appears
 * only after one frame interval.
 */
using UnityEngine;

public class ObjectRotateEanbler : MonoBehaviour
{
    protected float mDelta;
    protected int mIndex;
    protected bool mActive = true;

    public int framesPerSecond;
    public bool loop;
    public float delay;
    private bool isDelaying = false;
    private float delayTimer = 0f;
    public GameObject[] objects;

    private GameObject lastObject;

    /// <summary>
    /// Total number of frames in the animation.
    /// </summary>

    public int frames { get { return objects.Length; } }

    /// <summary>
    /// Whether the tweener is currently playing.
    /// </summary>

    public bool isPlaying { get { return mActive; } }


    void Start()
    {
        ResetToBeginning();
    }

    /// <summary>
    /// Advance the timer by the specified delta and perform the tween.
    /// </summary>

    protected virtual void Update()
    {
        // Needs at least two objects and a positive framesPerSecond; otherwise nothing advances.
        if (mActive && objects.Length > 1 && Application.isPlaying && framesPerSecond > 0)
        {
            if(isDelaying)
            {
                this.delayTimer += RealTime.deltaTime;

                //> Delay...
                if (this.delayTimer < delay)
                    return;

                this.isDelaying = false;
            }

            // Each frame's delta is capped at one second; the while loop then catches up several
            // frames when mDelta spans more than one interval, e.g. at 10 fps and a 0.25 s delta
            // it steps twice and keeps 0.05 s.
            mDelta += Mathf.Min(1f, RealTime.deltaTime);
            float rate = 1f / framesPerSecond;

            while (rate < mDelta)
            {
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                if (++mIndex >= objects.Length)
                {
                    mIndex = 0;
                    mActive = loop;

                    if (loop)
                    {
                        if (lastObject != null)
                        {
                            lastObject.SetActive(false);
                        }

                        // Set to -1 so the pre-increment on the next step lands on index 0 once
                        // the delay has passed.
                        this.mIndex = -1;
                        this.isDelaying = true;
                        this.delayTimer = 0f;

                        break;
                    }
                }
                    
                if (mActive)
                {
                    if(lastObject != null)
                    {
                        lastObject.SetActive(false);
                    }

                    lastObject = objects[mIndex];
                    lastObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Resume the animation.
    /// </summary>
    public void Play()
    {
        mActive = true;
    }

    /// <summary>
    /// Pause the animation.
    /// </summary>
    public void Pause()
    {
        mActive = false;
    }

    /// <summary>
    /// Reset the animation to the initial state.
    /// </summary>
    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = -1;

        if (lastObject != null)
        {
            lastObject.SetActive(false);
            lastObject = null;
        }

        if (objects.Length > 0)
        {
            for(int i = 0; i < this.objects.Length; ++i)
            {
                this.objects[i].SetActive(false);
            }
        }
        
        isDelaying = false;
        delayTimer = 0f;
    }
}
