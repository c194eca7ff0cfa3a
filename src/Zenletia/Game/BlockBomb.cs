/*
 * A countdown bomb drawn over a board block. SetBlock sets the start time and sprites.
 * StartBombBlock then runs StartTimer, which ticks every 0.1 s and skips ticks while a battle
 * isn't playing or the time manager is paused. Each counted tick switches between the calm (Relax)
 * and warning (HurryUp) visuals. When the time drops below zero it asks GameManager to detonate
 * the origin block and hides itself. TIME4 is the PvP variant and uses its own sprites. Scale and
 * RestoreScale move the draw depths up and back, and SetGray greys the bomb out while keeping the
 * label colour it should return to.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game {
	public class BlockBomb : MonoBehaviour {
		/// <summary>
		/// TIME1 to TIME3 are normal bombs whose ordinal indexes the MapData bomb-time table. TIME4
		/// is the PvP bomb.
		/// </summary>
		public enum BombType {
			TIME1,
			TIME2,
			TIME3,
			TIME4,
		}
		
		public GameObject effect;
		public GameObject image;
		public GameObject image2;
		public GameObject image3;
		public UILabel time;
		public GameObject change;
		
		private GameObject originBlock;
		private BombType bombType;
		
		private bool isInitHurryUpAnim;
		private bool isInitRelaxAnim;
		private bool isGray;
		
		/// <summary>
		/// The warning phase starts when the remaining time is at or below hurryUpTime + 1, which
		/// is 6 s.
		/// </summary>
		private float hurryUpTime = 5;
		/// <summary>
		/// The label colour the bomb should show when not grey. HurryUp and Relax store red or
		/// yellow here while grey, and SetGray(false) applies it.
		/// </summary>
		private Color timeColor = Color.yellow;
		
		private GameManager gameManager;
		private TimeManager timeManager;
		private BattleGameManager battleGameManager;
		
		[HideInInspector] public float bombTime;
		
		/// <summary>
		/// Stops StartBombBlock from launching a second timer.
		/// </summary>
		private bool timerStarted = false;
		
		/// <summary>
		/// Must run before StartBombBlock, because the timer uses the managers fetched here.
		/// </summary>
		public void SetBlock(BombType type, Vector3 pos, GameObject go) {
			gameManager = BoardController.instance.GameManager;
			timeManager = BoardController.instance.TimeManager;
			battleGameManager = SceneManager.instance.FindGameObject("GameManager").GetComponent<BattleGameManager>();
			
			gameObject.SetActive(true);
			
			originBlock = go;
			bombType = type;
			
			// A non-negative per-block time from GameManager overrides the defaults. Otherwise a
			// PvP bomb gets 5 s, and a normal bomb reads the MapData entry at its ordinal, so
			// TIME1 reads index 0.
			int changeBombTime = gameManager.GetBombBlockTime(go);
			
			if (-1 < changeBombTime) {
				bombTime = changeBombTime;
			} else {
				if (IsPvpBomb()) {
					bombTime = 5;
				} else {
					bombTime = MapData.instance.GetBomb()[(int)bombType];
				}
			}
			time.text = bombTime.ToString();
			
			// Chooses the sprite suffix for normal bombs; for example, TIME2 gives "sblock_09_03".
			int bombtypeNum = 2;
			
			switch (bombType) {
			  case BombType.TIME1:
				bombtypeNum = 2;
				break;
			  case BombType.TIME2:
				bombtypeNum = 3;
				break;
			  case BombType.TIME3:
				bombtypeNum = 4;
				break;
			  case BombType.TIME4:		// PVP BOMB
				bombtypeNum = 16;
				break;
			}
			
			if (IsPvpBomb()) {
				effect.GetComponent<UISprite>().spriteName = "sblock_16_1";
				image.SetActive(false);
				image2.SetActive(true);
				image3.SetActive(true);
				time.gameObject.transform.localPosition = new Vector3(-9, -5);
			} else {
				effect.GetComponent<UISprite>().spriteName = "sblock_09_01";
				image.SetActive(true);
				image2.SetActive(false);
				image3.SetActive(false);
				image.GetComponent<UISprite>().spriteName = "sblock_09_0" + bombtypeNum;
				image.GetComponent<TweenScale>().PlayForward();
				
				time.gameObject.transform.localPosition = new Vector3(-9, 12);
			}
			
			transform.localPosition = pos;
		}
		
		private bool IsNormalBomb() {
			// True for ordinals 0 to 2, that is TIME1 to TIME3.
			if((int)bombType >= 0 && (int)bombType <= 2) {
				return true;
			} else {
				return false;
			}
		}
		
		private bool IsPvpBomb() {
			if(bombType == BombType.TIME4) {
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// Returns true for a PvP bomb even when it is inactive, but shows the change overlay only
		/// if it is active. Returns false for every normal bomb.
		/// </summary>
		public bool StartChangeEffect() {
			if (IsPvpBomb()) {
				if (gameObject.activeSelf) {
					change.SetActive(true);
				}
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// A coroutine can't start on an object that is inactive in the hierarchy. In that case the
		/// call does nothing and timerStarted stays false.
		/// </summary>
		public void StartBombBlock() {
			if(timerStarted) { return; }
			
			if(gameObject.activeInHierarchy) {
				// Started by name so that StopBombBlock can stop it by the same name.
				StartCoroutine("StartTimer");
				timerStarted = true;
			}
		}
		
		private IEnumerator StartTimer() {
			while(true) {
				yield return new WaitForSeconds(0.1f);
				
				// While a battle isn't playing, or the game is paused, the tick is skipped and the
				// remaining time doesn't change.
				if (ZenleTiaUtils.IsBattleIngame() && !battleGameManager.IsPlay()) {
					continue;
				}
				
				if (timeManager.IsPause()) {
					continue;
				}
				
				// Subtracts 0.1 from bombTime and shows the truncated value. From 5.0, the first
				// counted tick gives 4.9 and shows "4". The label reads 0 for the last second,
				// until the value goes below zero.
				float leftTime = bombTime -= 0.1f;
				time.text = ((int)leftTime).ToString();   
				
				if(leftTime < 0) {
					BombBlock();
					StopBombBlock();	
				} else if(leftTime <= hurryUpTime + 1) {
					HurryUp();
				} else {
					Relax();
				}
			}
		}
		
		public void StopBombBlock() {
			StopCoroutine("StartTimer");
			timerStarted = false;
		}
		
		/// <summary>
		/// Called on every warning tick, but the flags let the setup run only when the phase
		/// changes from calm to warning.
		/// </summary>
		private void HurryUp() {
			if(!isInitHurryUpAnim) {
				if (IsPvpBomb()) {
					image3.GetComponent<TweenAlpha>().ResetToBeginning();
					image3.GetComponent<TweenAlpha>().PlayForward();
				} else {
					TweenScale image_TweenScale = image.GetComponent<TweenScale>();
					image_TweenScale.from = new Vector3(1, 0.9f, 0);
					image_TweenScale.to = new Vector3(1, 1, 0);
					image_TweenScale.duration = 0.2f;
					
					// While grey, the label stays grey and the red is kept for SetGray(false).
					if(!isGray) {
						time.color = Color.red;	
					} else {
						timeColor = Color.red;	
					}
				}

				effect.SetActive(true);
				effect.GetComponent<TweenAlpha>().ResetToBeginning();
				effect.GetComponent<TweenAlpha>().PlayForward();
			}
			
			isInitHurryUpAnim = true;
			isInitRelaxAnim = false;
		}
		
		/// <summary>
		/// Mirrors HurryUp with a slower, wider squash and a yellow label. A PvP bomb only hides
		/// its effect.
		/// </summary>
		private void Relax() {
			if(!isInitRelaxAnim) {
				if (IsPvpBomb()) {
				} else {
					TweenScale image_TweenScale = image.GetComponent<TweenScale>();
					image_TweenScale.from = new Vector3(1.03f, 0.95f, 0);
					image_TweenScale.to = new Vector3(0.97f, 1.05f, 0);
					image_TweenScale.duration = 0.6f;
				
					if(!isGray) {
						time.color = Color.yellow;
					} else {
						timeColor = Color.yellow;
					}
				}
				
				effect.SetActive(false);	
			}
			
			isInitHurryUpAnim = false;
			isInitRelaxAnim = true;
		}
		
		/// <summary>
		/// GameManager handles the explosion on the origin block; this overlay then deactivates
		/// itself.
		/// </summary>
		private void BombBlock() {
			if (IsPvpBomb()) {
				gameManager.ShowPvpBomb(originBlock);
			} else {
				gameManager.ShowBomb(originBlock);
			}
		
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Copies the given block's position and image scale, and raises the depths into the 10020
		/// to 10023 range: effect at the back, then images, with the label on top.
		/// </summary>
		public void Scale(GameObject go) {
			transform.localPosition = go.transform.localPosition;
			transform.localScale = go.GetComponent<Block>().image.transform.localScale;
			image.GetComponent<UISprite>().depth = 10021;
			image2.GetComponent<UISprite>().depth = 10021;
			image3.GetComponent<UISprite>().depth = 10022;
			effect.GetComponent<UISprite>().depth  = 10020;
			time.depth = 10023;
		}
		
		/// <summary>
		/// Puts the depths back into the 5000 to 5003 range in the same order.
		/// </summary>
		public void RestoreScale(GameObject go, Vector3 pos) {
			transform.localPosition = pos;
			transform.localScale = go.transform.localScale;
			image.GetComponent<UISprite>().depth = 5001;
			image2.GetComponent<UISprite>().depth = 5001;
			image3.GetComponent<UISprite>().depth = 5002;
			effect.GetComponent<UISprite>().depth  = 5000;
			time.depth = 5003;
		}
		
		/// <summary>
		/// Greys all four sprites. Ungreying restores timeColor rather than a fixed colour.
		/// </summary>
		public void SetGray(bool isGray) {
			this.isGray = isGray;
			effect.GetComponent<UISprite>().GrayScale(isGray);
			image.GetComponent<UISprite>().GrayScale(isGray);
			image2.GetComponent<UISprite>().GrayScale(isGray);
			image3.GetComponent<UISprite>().GrayScale(isGray);
			
			if(isGray) {
				time.color = Color.gray;
			} else {
				time.color = timeColor;
			}
		}
	}
}
