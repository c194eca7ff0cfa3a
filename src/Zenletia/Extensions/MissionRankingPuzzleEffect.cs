using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Extensions
{
    /// <summary>
    /// The puzzle-piece effect shown over the mission ranking when a step is achieved: the piece
    /// of that step (the child named after it under "Pieces") is shown and played, then the
    /// effect removes itself.
    /// </summary>
    public class MissionRankingPuzzleEffect : MonoBehaviour
    {
        private const float PLAY_TIME = 2f;

        public void Initialize(RankingMissionStep step)
        {
            Transform pieces = transform.Find("Pieces");
            for (int i = 0; i < pieces.childCount; i++)
                pieces.GetChild(i).gameObject.SetActive(false);

            GameObject piece = pieces.Find(step.ToString()).gameObject;
            piece.SetActive(true);
            Animator animator = piece.GetComponent<Animator>();
            if (animator != null)
                animator.Play(step.ToString());

            gameObject.SetDestroyTimer(PLAY_TIME);
        }
    }
}
