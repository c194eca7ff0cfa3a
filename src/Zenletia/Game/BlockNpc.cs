/*
 * Drives an NPC block's sprites and one-shot effects on top of the base Block. Initialize sets
 * depths and marks the block NINJA when it has a Hand child; PlayAnim then loops idle frames for
 * other NPCs, MoveAnim lays a fading trail, and DestroyAnim fades a separate piece, handing off to
 * NinjaLogAnim when that piece has an AfterEffect child, which also scatters dust through
 * PlayNpcBlockDustAnim and resets it when done.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using System.Collections.Generic;
using System;

namespace Zenletia.Game
{
    public class BlockNpc : Zenletia.Model.Block
    {
        public enum NpcType {
            NORMAL,
            NINJA,
            RUNAWAY
        }
        UISprite hand;
        NpcType npcType;
	
        public void Initialize(int frameDepth, int imageDepth, string sprite = null) {
		Transform t = transform.Find ("Hand");
		if (t) {
			hand = t.GetComponent<UISprite> ();
			npcType = NpcType.NINJA;
		}

		if(frame){
			frame.depth = frameDepth;
		}
		if(image){
			image.depth = imageDepth;
		}
		if(hand){
			// The hand draws one depth above the image so it sits over the NPC.
			hand.depth = imageDepth+1;
		}
		if (sprite != null) {
			image.spriteName = sprite;
		}
	}

        /// <summary>
        /// Runs forever once started, so the caller must stop the coroutine; a NINJA block, or a
        /// NINJA type argument, ends it at once. Frames alternate suffix 1 and 2: with the default
        /// name it shows sblock_10_boss_normal_01, then _02, _01, _02, waiting 0.1 s after each of
        /// the first three and 0.7 s after the fourth.
        /// </summary>
        public IEnumerator PlayAnim(NpcType type, string sprite = null) {
		if (type == NpcType.NORMAL || type == NpcType.RUNAWAY) {
			if (npcType == NpcType.NINJA)
				yield break;

			yield return new WaitForSeconds (0.2f);
			string imageName = "sblock_10_boss_normal_0";
			if (type == NpcType.RUNAWAY) {
				imageName = sprite;
			}

			int count = 0;
			int index = 0;
			while(true){
				count++;
				index = (index%2)+1;
				image.spriteName = imageName+index;

				if(count >= 4 ){
					count = 0;
					yield return new WaitForSeconds(0.7f);
				}else{
					yield return new WaitForSeconds(0.1f);
				}
			}


		}
	}

        protected override void Hide() {
		base.Hide ();
		if(hand){
			hand.gameObject.SetActive(false);
		}
	}

        protected override void Show() {
		base.Show ();
		if(hand){
			hand.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Spreads the trail objects out from this block's position along prev minus next, one equal
	/// step each, with each axis step clamped to ±80. Example: a difference of (300, 0) over three
	/// objects gives 100 per step, clamped to 80, so offsets 80, 160 and 240. Each object's depth
	/// is lowered by its index, and after 0.1 s they hide from the last back to the first, 0.04 s
	/// apart.
	/// </summary>
	public IEnumerator MoveAnim(GameObject[] go,Vector3 prev,Vector3 next) {
		Vector3 distance = prev-next;
		float divX = distance.x / go.Length;
		float divY = distance.y / go.Length;
		float posX = 0;
		float posY = 0;
		float maxDistance = 80;
		if(divX > maxDistance){
			divX = maxDistance;
		}else if(divX < -maxDistance){
			divX = -maxDistance;
		}
		if(divY > maxDistance){
			divY = maxDistance;
		}else if(divY < -maxDistance){
			divY = -maxDistance;
		}

		for(int i=0;i<go.Length;++i){
			posX += divX;
			posY += divY;
			go[i].transform.localPosition = transform.localPosition + new Vector3(posX,posY,0);
			go[i].GetComponent<UISprite>().depth = go[i].GetComponent<UISprite>().depth-i;
			go[i].SetActive(true);
		}
		yield return new WaitForSeconds (0.1f);
		for(int i=0;i<go.Length;++i){
			go[go.Length-i-1].SetActive(false);
			yield return new WaitForSeconds (0.04f);
		}
	}
	/// <summary>
	/// Each dust piece i flies from offset from[i] to to[i] around this block in 0.5 s, so dust may
	/// hold at most six pieces. The finish handler is set on the last piece only, and it resets and
	/// hides every piece.
	/// </summary>
	public void PlayNpcBlockDustAnim(GameObject[] dust) {
		List<Vector3> from = new List<Vector3> () {
			new Vector3(-15,15,0), new Vector3(5,15,0), new Vector3(-15,0,0), new Vector3(5,0,0),
			new Vector3(-15,-10,0), new Vector3(5,-10,0)
		};
		List<Vector3> to = new List<Vector3> () {
			new Vector3(-55,65,0), new Vector3(45,65,0), new Vector3(-75,0,0), new Vector3(75,0,0),
			new Vector3(-55,-60,0), new Vector3(45,-60,0)
		};
		for (int i = 0; i < dust.Length; i++) {
			dust [i].SetActive (true);
			dust [i].GetComponent<TweenPosition> ().from = transform.localPosition + from [i];
			dust [i].GetComponent<TweenPosition> ().to = transform.localPosition + to [i];
			dust [i].GetComponent<TweenPosition> ().duration = 0.5f;
			EventDelegate.Set (dust [dust.Length - 1].GetComponent<TweenPosition> ().onFinished, () => {
				RemoveNpcBlockDustAnim(dust);
			});
			dust [i].GetComponent<TweenPosition> ().PlayForward ();
			dust [i].GetComponent<TweenAlpha> ().PlayForward ();
			dust [i].GetComponent<TweenScale> ().PlayForward ();
		}
	}

	void RemoveNpcBlockDustAnim(GameObject[] dust) {
		for (int i = 0; i < dust.Length; i++) {
			dust [i].GetComponent<TweenPosition> ().ResetToBeginning ();
			dust [i].GetComponent<TweenAlpha> ().ResetToBeginning ();
			dust [i].GetComponent<TweenScale> ().ResetToBeginning ();
			dust [i].SetActive (false);
		}
	}

	public void DestroyAnim(GameObject block, GameObject[] dust, System.Action onComplete) {
		block.SetActive (true);
		block.transform.localPosition = transform.localPosition;
		EventDelegate.Set (block.GetComponent<TweenAlpha> ().onFinished, () => {
			if(block.transform.Find("AfterEffect")){
				NinjaLogAnim(block, dust, onComplete);
			}else{
				block.SetActive(false);
				if(onComplete != null) onComplete.Invoke();
			}
		});

		block.GetComponent<TweenAlpha> ().PlayForward ();
	}

	void NinjaLogAnim(GameObject block, GameObject[] dust, System.Action onComplete) {
		UISprite sprite = block.GetComponent<UISprite>();
		UISprite afterEffectSprite = null;
		TweenPosition afterEffectTween = null;
		if(sprite){
			sprite.enabled = false;
		}
		if(dust != null){
			PlayNpcBlockDustAnim (dust);
		}
		Transform trans = block.transform.Find("AfterEffect");
		if (trans) {
			afterEffectSprite = trans.GetComponent<UISprite> ();
			afterEffectTween = trans.GetComponent<TweenPosition> ();
		}
		if (afterEffectTween != null) {
			afterEffectTween.method = UITweener.Method.BounceIn;

			if (afterEffectSprite) {
				afterEffectSprite.gameObject.SetActive (true);
			}
			EventDelegate.Set (afterEffectTween.onFinished, () => {
				block.SetActive (false);
				if (onComplete != null)
					onComplete.Invoke ();
			});
		}
	}
}
}
