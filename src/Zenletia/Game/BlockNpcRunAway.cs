/*
 * Adds a staged status to a runaway NPC block that picks its sprite set and how a hit plays out.
 * Status starts at RARE and ChangeStatus advances it, so Initialize and PlayAnim build names from
 * the current status, and RemoveBlock plays either the final Destroy fade or a flying Move piece.
 */
using UnityEngine;
using Zenletia.Support;
using System;

namespace Zenletia.Game
{
    public class BlockNpcRunAway : BlockNpc
    {
        public enum BlockStatus {
		RARE = 1,
		MEDIUM = 2,
		WELLDONE = 3,
		DESTROY = 4
	    }
        BlockStatus blockStatus = BlockStatus.RARE;
        Coroutine anim;

        public void Initialize(int frameDepth, int imageDepth) {
		// With RARE (1) the starting sprite is sblock_3tutu_01_01.
		Initialize (frameDepth, imageDepth, "sblock_3tutu_0" + (int)blockStatus + "_01");
	}

        public void PlayAnim() {
		// Stopping the previous coroutine keeps a single frame loop running, and restarting picks
		// up any status changed since; the prefix sblock_3tutu_01_0 gets 1 or 2 appended by the
		// base loop.
		if(anim != null)
			StopCoroutine (anim);
		anim = StartCoroutine (PlayAnim(NpcType.RUNAWAY, "sblock_3tutu_0" + (int)blockStatus + "_0"));
	}

        public void RemoveBlock(GameObject destroyEffect, System.Action onComplete = null)
        {
            destroyEffect.SetActive(true);
            destroyEffect.transform.localPosition = transform.localPosition;
            if (IsTotallyDestroyedBlock())
            {
                gameObject.SetActive(false);
                Transform trans = destroyEffect.transform.Find("Destroy");
                trans.gameObject.SetActive(true);
                trans.GetComponent<TweenAlpha>().ResetToBeginning();
                EventDelegate.Set(trans.GetComponent<TweenAlpha>().onFinished, () => {
                    trans.gameObject.SetActive(false);
                    destroyEffect.SetActive(false);
                    if(onComplete != null) onComplete.Invoke();
                });
                trans.GetComponent<TweenAlpha>().PlayForward();
            }
            else {
			Transform trans = destroyEffect.transform.Find("Move");
			trans.gameObject.SetActive(true);
			// The piece uses one less than the current status, e.g. MEDIUM (2) gives
			// sblock_3tutu_ef_01.
			trans.GetComponent<UISprite>().spriteName = "sblock_3tutu_ef_0"+((int)blockStatus-1);
			trans.GetComponent<UISprite>().MakePixelPerfect();
			trans.GetComponent<TweenPosition>().ResetToBeginning();
			trans.GetComponent<TweenRotation360>().ResetToBeginning();
			trans.GetComponent<TweenAlpha>().ResetToBeginning();
                EventDelegate.Set(trans.GetComponent<TweenAlpha>().onFinished, () => {
                    trans.gameObject.SetActive(false);
                    destroyEffect.SetActive(false);
                });
			trans.GetComponent<TweenPosition>().PlayForward();
			trans.GetComponent<TweenRotation360>().PlayForward();
			trans.GetComponent<TweenAlpha>().PlayForward();
			// Unlike the Destroy branch, onComplete here runs right away, not after the tween.
			if(onComplete != null) onComplete.Invoke();
			StillAlive();
		}
	}

        public void ChangeStatus() {
		try{
		blockStatus = ZenleTiaUtils.GetEnumNextValues (blockStatus);
		}catch{
			blockStatus = BlockStatus.DESTROY;
		}
	}

        public bool IsTotallyDestroyedBlock() {
		if (blockStatus == BlockStatus.DESTROY)
			return true;
		return false;
	}
}
}
