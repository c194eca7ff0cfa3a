/*
 * Wraps a stop overlay; Initialize caches the Image renderer that Scale needs to enlarge it 1.7
 * times and draw at sorting order 2.
 */
using UnityEngine;
using Spine.Unity;

namespace Zenletia.Game
{
    public class BlockStop : MonoBehaviour
    {
        MeshRenderer meshRenderer;

        public void Initialize()
        {
            SetRefObject();
        }

        void SetRefObject()
        {
            meshRenderer = transform.Find("Image").GetComponent<MeshRenderer>();
        }

        public void Scale()
        {
            transform.localScale = new Vector3(1.7f, 1.7f, 0);
            meshRenderer.sortingOrder = 2;
        }
    }
}
