/*
 * Plays a timed creation effect, then removes itself. Initialize keeps the star particle that
 * matches isGood, hides the other star, hides the pinwheel, star and card, and starts an Invoke
 * chain: the pinwheel after 0.35 s, then 0.2 s later the star, card, sound and block, then 1.0 s
 * later destruction.
 */
using UnityEngine;

using Zenletia;
using Zenletia.Model;

public class BlockDestinyCreateEffect : MonoBehaviour {
	GameObject starParticle;	// パーティクル
	GameObject pinwheel;		// 風車アニメーション
	UISprite card;				// カード
	GameObject block;			// ブロックのゲームオブジェクト
	string playSound;			// 再生するサウンド

	void Awake() {
	}

	public void Initialize (GameObject b, string playSound, bool isGood) {
		block = b;
		this.playSound = playSound;
		// レフェレンス
		if (isGood) {
			starParticle = this.transform.Find("Star").gameObject;
			this.transform.Find("TutuStar").gameObject.SetActive(false);
		} else {
			starParticle = this.transform.Find("TutuStar").gameObject;
			this.transform.Find("Star").gameObject.SetActive(false);
		}
		pinwheel 	= this.transform.Find("Pinwheel").gameObject;
		card 		= this.transform.Find("Card").GetComponent<UISprite>();
		pinwheel.SetActive(false);
		starParticle.gameObject.SetActive(false);
		card.gameObject.SetActive(false);
		// Invoke calls by method name, so renaming ShowEffect, ShowCard or DestroyGameobject
		// breaks the chain.
		Invoke("ShowEffect", 0.35f);
	}
	
	void ShowEffect() {
		pinwheel.SetActive(true);
		Invoke("ShowCard", 0.2f);
	}
	
	void ShowCard() {
		starParticle.gameObject.SetActive(true);
		card.gameObject.SetActive(true);
		if(!string.IsNullOrEmpty(playSound)){
			SoundManager.instance.PlaySound(playSound, false);
		}
		Invoke("DestroyGameobject", 1.0f);
		// A null or destroyed block is skipped; otherwise it is shown along with its sub-blocks.
		if(block){
			var blockModel = block.GetComponent<Block>();
			block.SetActive(true);
			blockModel.SetActiveSubBlocks(true);
		}
	}
	
	void DestroyGameobject() {
		GameObject.Destroy(this.gameObject);
	}
}
