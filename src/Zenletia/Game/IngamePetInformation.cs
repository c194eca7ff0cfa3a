using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>Before a battle phase: shows the pet that plays it, with its picture.</summary>
    public class IngamePetInformation : MonoBehaviour
    {
        public IEnumerator PlayPetInformation()
        {
            // The slot index is the current phase plus one; with no pet there, the Pet texture is
            // left as it was.
            Pet pet = PetInspector.instance.GetPetBySlotIndex(MapData.instance.currentPhase + 1, true);
            if (pet != null)
            {
                transform.Find("Pet").GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
            }

            bool done = false;
            AnimGroup group = gameObject.GetOrAddCompopent<AnimGroup>();
            group.Play(() => { done = true; });
            while (!done)
            {
                yield return null;
            }
            // The picture stays up 1.5 s after the animation.
            yield return new WaitForSeconds(1.5f);
        }
    }
}
