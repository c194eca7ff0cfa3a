using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>The banner shown between the phases of a stage.</summary>
    public class ChangeStageAnimation : MonoBehaviour
    {
        public IEnumerator ShowChangeStage()
        {
            bool done = false;
            AnimGroup group = gameObject.GetOrAddCompopent<AnimGroup>();
            group.Play(() => { done = true; });
            while (!done)
            {
                yield return null;
            }
            // The banner stays half a second after its animation ends, then hides itself; a caller
            // yielding on this waits for both.
            yield return new WaitForSeconds(0.5f);
            gameObject.SetActive(false);
        }
    }
}
