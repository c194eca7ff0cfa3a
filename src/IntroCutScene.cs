using UnityEngine;

/// <summary>
/// One cut of the intro movie. When its animation has played out it tells the IntroMoviePlayer
/// (OnIntroCutSceneComplete with cutNo), which ends the movie after the last cut.
/// </summary>
public class IntroCutScene : MonoBehaviour
{
    public int cutNo;

    private Animator animator;
    private bool completed;

    private void OnEnable()
    {
        animator = GetComponent<Animator>();
        completed = false;
    }

    private void Update()
    {
        if (completed || animator == null)
            return;
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            completed = true;
            IntroMoviePlayer player = FindObjectOfType<IntroMoviePlayer>();
            if (player != null)
                player.SendMessage("OnIntroCutSceneComplete", cutNo);
        }
    }
}
