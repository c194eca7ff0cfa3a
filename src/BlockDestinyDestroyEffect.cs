/*
 * Shows the destroy animation for one outcome: it sets the face sprite and turns on the star set
 * that matches the category, and one second after the first TweenAlpha in its children finishes,
 * the object destroys itself.
 */
using UnityEngine;

using Zenletia;
using Zenletia.Model;

public class BlockDestinyDestroyEffect : MonoBehaviour {
	// アニメーション
	public void ShowAnimation(BlockDestiny.DestinyBlockSetInfo info) {
		this.gameObject.SetActive(true);
		// レフェレンス
		UISprite face = this.transform.Find("Face").GetComponent<UISprite>();
		face.spriteName = info.destroySpriteName;
		this.transform.Find("ZenletiaStar").gameObject.SetActive(info.category == BlockDestiny.BlockCategory.GOOD_BLOCK);
		this.transform.Find("TutuStar").gameObject.SetActive(!(info.category == BlockDestiny.BlockCategory.GOOD_BLOCK));
		// Includes inactive children; if none is found, no destruction is scheduled.
		TweenAlpha[] tweens = this.gameObject.GetComponentsInChildren<TweenAlpha>(true);
		if (tweens.Length > 0) {
			EventDelegate.Add(tweens[0].onFinished, OnFinishTweenAlpha, true);
		}
	}
	
	void OnFinishTweenAlpha() {
		Invoke("DestroyGameobject", 1.0f);
	}
	
	void DestroyGameobject() {
		GameObject.Destroy(this.gameObject);
	}
}
