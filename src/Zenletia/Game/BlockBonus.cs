/*
 * A bonus block overlay. SetBlock records the type, sends it to one of four initialisers by
 * category to set the main image or the two-part image, the three pulse effect sprites and the
 * change overlay, then places and activates the object and turns on the pulse animation. While the
 * flag is set, Update pulses effect[0], effect[1] and effect[2] in turn after random waits.
 * StopEffectAnim clears the flag and hides every effect. The effect array needs at least three
 * entries, because several loops index 0 to 2 directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game {
	public class BlockBonus : MonoBehaviour {
	  	public UISprite image;
		public UISprite image2;
		public UISprite image3;
	  	public GameObject[] effect;
	  	public GameObject change;
	  	public UISprite moneyItemEffect;
		
	  	/// <summary>
	  	/// Set by StartEffectAnim and cleared by StopEffectAnim; Update only pulses while it is
	  	/// true.
	  	/// </summary>
	  	private bool isStartAnim;
	  	/// <summary>
	  	/// Time.time of the last pulse.
	  	/// </summary>
	  	private float currentTime;
	  	/// <summary>
	  	/// Index of the next effect to pulse; it cycles 0, 1, 2.
	  	/// </summary>
	  	private int i;
	  	private BonusType myType;

		public enum BonusType{TIME = 0, SCORE = 1, COIN = 2, EXP = 3, TIME_TREASURE = 4, SCORE_TREASURE = 5, COIN_TREASURE = 6, HEART_TREASURE = 7, SPADE_TREASURE = 8, EXP_TREASURE = 9, TIME_DESTINY = 10, BOSS_ATTACK = 11, TIME_SPIN = 12, SCORE_SPIN = 13, COIN_SPIN = 14, EXP_SPIN = 15, HEART_SPIN = 16, SPADE_SPIN = 17}
		private enum PongEffectColor {GREEN, WHITE, YELLOW, RED}
		private Dictionary<PongEffectColor, string> pongEffectSpriteName = new Dictionary<PongEffectColor, string>{
			{PongEffectColor.GREEN, "sblock_06_2"},
			{PongEffectColor.WHITE, "sblock_07_2"},
			{PongEffectColor.YELLOW, "sblock_08_2"},
			{PongEffectColor.RED, "sblock18_2"},
		};

	  	/// <summary>
	  	/// Sets and activates only the first three effects, with the sprite mapped to the colour.
	  	/// </summary>
	  	private void _setEffectColor(PongEffectColor c)
	  	{
			for (int i=0; i<3; ++i) {
				effect[i].GetComponent<UISprite>().spriteName = this.pongEffectSpriteName[c];
				effect[i].SetActive(true);
			}
	  	}

	  	void Update()
	  	{
		  	if (isStartAnim) {
			  	// A new interval in [0, 10) is drawn every frame, and a pulse fires as soon as the
			  	// time since the last one exceeds that frame's draw. Because each frame draws
			  	// again, the wait is usually well under 10 s. For example, 0.5 s after a pulse, a
			  	// draw of 0.3 fires, while a draw of 7.2 waits.
			  	double interval = new System.Random().NextDouble() * 10;
			  	if (Time.time - this.currentTime > interval) {
				  	PlayEffectAnim(i, 1f);
				  	this.currentTime = Time.time;
				  	this.i = (this.i+1) % 3;
			  	}
		  	}
	  	}		
		
	  	/// <summary>
	  	/// moneyItemEffect is hidden first; only the spade and heart types turn it back on. The
	  	/// spin types go to InitializeSpinBonusBlock, not to the treasure initialiser.
	  	/// </summary>
	  	public void SetBlock(BonusType type, Vector3 pos) {
		  	this.myType = type;
		  	this.moneyItemEffect.gameObject.SetActive(false);
		  	switch(type)
		  	{
			  	case BonusType.TIME:
			  	case BonusType.SCORE:
			  	case BonusType.COIN:
			  	case BonusType.EXP:
					InitializeOriginalBonusBlock(type);
			  	break;
			  	case BonusType.TIME_TREASURE:
			  	case BonusType.SCORE_TREASURE:
			  	case BonusType.COIN_TREASURE:
			  	case BonusType.HEART_TREASURE:
			  	case BonusType.SPADE_TREASURE:
			  	case BonusType.EXP_TREASURE:
			  	case BonusType.TIME_DESTINY:
				  	InitializeTreasureBonusBlock(type);
			  	break;
			  	case BonusType.BOSS_ATTACK:
				  	InitializeBossBonusBlock(type);
			  	break;
					case BonusType.TIME_SPIN:
			  	case BonusType.SCORE_SPIN:
			  	case BonusType.COIN_SPIN:
			  	case BonusType.EXP_SPIN:
			  	case BonusType.HEART_SPIN:
			  	case BonusType.SPADE_SPIN:
				  	InitializeSpinBonusBlock(type);
			  	break;
		  	}
		  	transform.localPosition = pos;
		  	gameObject.SetActive(true);
		  	// Runs after activation so the pulses can play.
		  	StartEffectAnim();
	  	}

	  	/// <summary>
	  	/// Maps the type to a two-digit sprite number, so TIME gives "sblock_06" and EXP gives
	  	/// "sblock_14". The image uses suffix _3, EXP uses the two-part image (_3 and _5), and the
	  	/// effects use _2. The effects' active state isn't changed here.
	  	/// </summary>
	  	private void InitializeOriginalBonusBlock(BonusType type) {
			int bombtypeNum = 0;
			switch (type) 
			{
			case BonusType.TIME:
				bombtypeNum = 6;
				break;
			case BonusType.SCORE:
				bombtypeNum = 7;
				break;
			case BonusType.COIN:
				bombtypeNum = 8;
				break;
			case BonusType.EXP:
				bombtypeNum = 14;
				break;
			}
			string bonusType = "sblock_" + string.Format("{0:D2}", bombtypeNum);
			
			if (type == BonusType.EXP) {
				this.image.gameObject.SetActive(false);
				this.image2.gameObject.SetActive(true);
				this.image3.gameObject.SetActive(true);
				
				this.image2.spriteName = bonusType + "_3";
				this.image3.spriteName = bonusType + "_5";
			} else {
				this.image.gameObject.SetActive(true);
				this.image2.gameObject.SetActive(false);
				this.image3.gameObject.SetActive(false);
				this.image.spriteName = bonusType + "_3";
			}
			
			for (int i=0; i<3; ++i) {
				this.effect[i].GetComponent<UISprite>().spriteName = bonusType + "_2";
			}			
			
			this.change.transform.Find("Image").GetComponent<UISprite>().spriteName = "vs_ingame_start_effect_petskill_my";
			this.change.transform.Find("Image").GetComponent<UISprite>().MakePixelPerfect();
	  	}

	  	/// <summary>
	  	/// Chooses the image and effect colour per type. TIME_DESTINY and the spade treasure keep
	  	/// their own sprites, but share colours with other types.
	  	/// </summary>
	  	private void InitializeTreasureBonusBlock(BonusType type) {
			switch (type) 
			{
			case BonusType.TIME_TREASURE:
			case BonusType.TIME_SPIN:
				this.image.spriteName = "sblock_treasure_time";
				this._setEffectColor(PongEffectColor.GREEN);
				break;
			case BonusType.SCORE_TREASURE:
			case BonusType.SCORE_SPIN:
				this.image.spriteName = "sblock_treasure_score";
				this._setEffectColor(PongEffectColor.WHITE);
				break;
			case BonusType.COIN_TREASURE:
			case BonusType.COIN_SPIN:
				this.image.spriteName = "sblock_treasure_coin";
				this._setEffectColor(PongEffectColor.YELLOW);
				break;
			case BonusType.SPADE_TREASURE:
			case BonusType.SPADE_SPIN:
				this.image.spriteName = "sblock20_spade";
				this._setEffectColor(PongEffectColor.GREEN);
				break;
			case BonusType.HEART_TREASURE:
			case BonusType.HEART_SPIN:
				this.image.spriteName = "sblock20_heart";
				this._setEffectColor(PongEffectColor.RED);
				break;
			case BonusType.EXP_TREASURE:
			case BonusType.EXP_SPIN:
				this.image.gameObject.SetActive(false);
				this.image2.gameObject.SetActive(true);
				this.image3.gameObject.SetActive(true);
				this.image2.spriteName = "sblock_treasure_exp_icon";
				this.image3.spriteName = "sblock_treasure_exp_text";
				this._setEffectColor(PongEffectColor.WHITE);
				break;
			case BonusType.TIME_DESTINY:
				this.image.spriteName = "sblock_18_icon";
				this._setEffectColor(PongEffectColor.RED);
				break;
			}
			// Every type except EXP_TREASURE gets the single image, resized to its native sprite
			// size, and the two-part image is hidden.
			if (type != BonusType.EXP_TREASURE) {
				this.image.gameObject.SetActive(true);
				this.image.MakePixelPerfect();
				this.image2.gameObject.SetActive(false);
				this.image3.gameObject.SetActive(false);
			}
			
			// Only spade and heart treasures get the sparkle animation, with a prefix such as
			// "sblock20_effect_spade_". Without a UISpriteAnimation component the sparkle stays
			// hidden.
			if (type == BonusType.SPADE_TREASURE || type == BonusType.HEART_TREASURE) {
				UISpriteAnimation ani = this.moneyItemEffect.GetComponent<UISpriteAnimation>();
				if (ani) {
					ani.namePrefix = string.Format("sblock20_effect_{0}_", type == BonusType.SPADE_TREASURE ? "spade": "heart");
					this.moneyItemEffect.gameObject.SetActive(true);
				}
			}
			
			// TIME_DESTINY keeps whatever sprite the change overlay already has. The other
			// treasures get the treasure sprite and turn on a "particle" child if one exists.
			if (type != BonusType.TIME_DESTINY) {
				this.change.transform.Find("Image").GetComponent<UISprite>().spriteName = "treasure_ingame_start_effect_skill";
				this.change.transform.Find("Image").GetComponent<UISprite>().MakePixelPerfect();
				var bonusEffect = this.change.transform.Find("particle");
				if (bonusEffect) {
					bonusEffect.gameObject.SetActive(true);
				}
			}
	  	}

	  	/// <summary>
	  	/// BOSS_ATTACK uses "sblock_boss_1" for the image and "sblock_boss_2" for every effect, and
	  	/// uses its own change sprite.
	  	/// </summary>
	  	private void InitializeBossBonusBlock(BonusType type) {
			var imgName = "sblock_boss";
			switch (type) 
			{
			case BonusType.BOSS_ATTACK:
				this.image.spriteName = imgName + "_1";
				this.change.transform.Find("Image").GetComponent<UISprite>().spriteName = "spblock18_zenletia_02";
				this.change.transform.Find("Image").GetComponent<UISprite>().MakePixelPerfect();
				break;
			}
			
			for (int i=0; i<3; ++i) {
				this.effect[i].GetComponent<UISprite>().spriteName = imgName + "_2";
			}
	  	}

	  	/// <summary>
	  	/// Reuses the normal bonus sprites for time, score, coin and exp. Only EXP_SPIN sets the
	  	/// visibility of image, image2 and image3; every other spin type leaves it as it was.
	  	/// </summary>
	  	private void InitializeSpinBonusBlock(BonusType type) {
			switch (type) 
			{
			case BonusType.TIME_SPIN:
				this.image.spriteName = "sblock_06_3";
				this._setEffectColor(PongEffectColor.GREEN);
				break;
			case BonusType.SCORE_SPIN:
				this.image.spriteName = "sblock_07_3";
				this._setEffectColor(PongEffectColor.WHITE);
				break;
			case BonusType.COIN_SPIN:
				this.image.spriteName = "sblock_08_3";
				this._setEffectColor(PongEffectColor.YELLOW);
				break;
			case BonusType.SPADE_SPIN:
				this.image.spriteName = "sblock20_spade";
				this._setEffectColor(PongEffectColor.GREEN);
				break;
			case BonusType.HEART_SPIN:
				this.image.spriteName = "sblock20_heart";
				this._setEffectColor(PongEffectColor.RED);
				break;
			case BonusType.EXP_SPIN:
				this.image.gameObject.SetActive(false);
				this.image2.gameObject.SetActive(true);
				this.image3.gameObject.SetActive(true);
				this.image2.spriteName = "sblock_14_3";
				this.image3.spriteName = "sblock_14_5";
				this._setEffectColor(PongEffectColor.WHITE);
				break;
			}
			
			// Spade and heart spins also get the sparkle, set up the same way as for the
			// treasures.
			switch (type) {
			case BonusType.SPADE_SPIN:
			case BonusType.HEART_SPIN:
				UISpriteAnimation ani = this.moneyItemEffect.GetComponent<UISpriteAnimation>();
				if (ani) {
					ani.namePrefix = string.Format("sblock20_effect_{0}_", type == BonusType.SPADE_SPIN ? "spade": "heart");
					this.moneyItemEffect.gameObject.SetActive(true);
				}
				break;
			}
			
	  	}
		
	  	/// <summary>
	  	/// Shows the change overlay only while the block is active.
	  	/// </summary>
	  	public void StartChangeEffect() {
		  	if (gameObject.activeSelf) {
			  	change.SetActive(true);
		  	}
	  	}
		
	  	/// <summary>
	  	/// Every listed BonusType sets the flag; a value outside the enum leaves the pulses off.
	  	/// </summary>
	  	public void StartEffectAnim() {
		  	switch(myType){
			  	case BonusType.TIME:
			  	case BonusType.SCORE:
			  	case BonusType.COIN:
			  	case BonusType.EXP:
			  	case BonusType.TIME_TREASURE:
			  	case BonusType.SCORE_TREASURE:
			  	case BonusType.COIN_TREASURE:
			  	case BonusType.HEART_TREASURE:
			  	case BonusType.SPADE_TREASURE:
			  	case BonusType.EXP_TREASURE:
			  	case BonusType.TIME_DESTINY:
			  	case BonusType.BOSS_ATTACK:
			  	case BonusType.TIME_SPIN:
			  	case BonusType.SCORE_SPIN:
			  	case BonusType.COIN_SPIN:
			  	case BonusType.EXP_SPIN:
			  	case BonusType.HEART_SPIN:
				case BonusType.SPADE_SPIN:
				isStartAnim = true;
				break;
		  	}
	  	}
	  	
	  	/// <summary>
	  	/// Restarts the position, alpha and scale tweens of one effect with the given duration;
	  	/// Update passes 1 s.
	  	/// </summary>
	  	private void PlayEffectAnim(int index, float time) {
		  	effect[index].SetActive(true);
		  	effect[index].GetComponent<TweenPosition>().ResetToBeginning();
		  	effect[index].GetComponent<TweenPosition>().duration = time;
		  	effect[index].GetComponent<TweenPosition>().PlayForward();
		  	effect[index].GetComponent<TweenAlpha>().ResetToBeginning();
		  	effect[index].GetComponent<TweenAlpha>().duration = time;
		  	effect[index].GetComponent<TweenAlpha>().PlayForward();
		  	effect[index].GetComponent<TweenScale>().ResetToBeginning();
		  	effect[index].GetComponent<TweenScale>().duration = time;
		  	effect[index].GetComponent<TweenScale>().PlayForward();
		}
		
	  	/// <summary>
	  	/// Disables the tweens and hides all entries in effect, not just the first three.
	  	/// </summary>
	  	public void StopEffectAnim() {
		  	isStartAnim = false;
		  	for(int i = 0; i < effect.Length; i++){
			  	effect[i].GetComponent<TweenPosition>().enabled = false;
			  	effect[i].GetComponent<TweenAlpha>().enabled = false;
			  	effect[i].GetComponent<TweenScale>().enabled = false;
			  	effect[i].SetActive(false);
		  	}
	  	}
	  
	  	/// <summary>
	  	/// Moves to the given block and raises the depths: images at 10020 and 10021, effects at
	  	/// 10022 above them, and moneyItemEffect on top at 10025.
	  	/// </summary>
	  	public void Scale(GameObject go) {
		  	transform.localPosition = go.transform.localPosition;
		  	transform.localScale = go.GetComponent<Block>().image.transform.localScale;
			
		  	image.depth = 10020;
		  	image2.depth = 10020;
		  	image3.depth = 10021;
			
		  	for (int i=0; i<effect.Length; ++i) {
			  	effect[i].GetComponent<UISprite>().depth = 10022;
		  	}
			
		  	moneyItemEffect.depth = 10025;
	  	}
		
	  	/// <summary>
	  	/// Puts the depths back into the 10005 to 10010 range in the same order.
	  	/// </summary>
	  	public void RestoreScale(GameObject go, Vector3 pos) {
		  	transform.localPosition = pos;
		  	transform.localScale = go.transform.localScale;
		  	image.depth = 10005;
		  	image2.depth = 10005;
		  	image3.depth = 10006;
		  	for(int i = 0; i < effect.Length; i++){
			  	effect[i].GetComponent<UISprite>().depth = 10007;
		  	}
		  	moneyItemEffect.depth = 10010;
	  	}
	  
	  	/// <summary>
	  	/// Greys the effects and the three images; moneyItemEffect and the change overlay are left
	  	/// as they are.
	  	/// </summary>
	  	public void SetGray(bool isGray) {
			for (int i=0; i<effect.Length; ++i) {
				effect[i].GetComponent<UISprite>().GrayScale(isGray);
			}
			
			this.image.GrayScale(isGray);
			this.image2.GrayScale(isGray);
			this.image3.GrayScale(isGray);
	  	}
	}
}
