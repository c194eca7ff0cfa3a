/*
 * Wraps a Spine spin overlay: Initialize caches the Image child's animation and renderer, which
 * Change needs in order to play block_rotate_click once at sorting order 2, so Initialize must run
 * before Change.
 */
using UnityEngine;
using Spine.Unity;

namespace Zenletia.Game
{
    public class BlockSpin : MonoBehaviour
    {
        SkeletonAnimation skeletonAnimation;
        MeshRenderer meshRenderer;
        public void Initialize()
        {
            SetRefObject();
        }

        void SetRefObject()
        {
            skeletonAnimation = transform.Find("Image").GetComponent<SkeletonAnimation>();
            meshRenderer = transform.Find("Image").GetComponent<MeshRenderer>();
        }

        public void Change()
        {
            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = "block_rotate_click";
            meshRenderer.sortingOrder = 2;
        }
    }
}
