/// <summary>
/// Forwards each animation event received by AnimationTrigger to OnAnimationTrigger subscribers,
/// and ignores it when none are attached.
/// </summary>
public class AnimationEventReceiver : UnityEngine.MonoBehaviour
{
    public delegate void OnAnimationTriggerDelegate(UnityEngine.AnimationEvent e);
    public event OnAnimationTriggerDelegate OnAnimationTrigger;

    public void AnimationTrigger(UnityEngine.AnimationEvent e)
    {
        if (this.OnAnimationTrigger != null)
            this.OnAnimationTrigger(e);
    }
}
