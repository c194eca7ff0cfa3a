/*
 * Shows a pet's intro card before a battle stage and then hides it again. ShowBattlePetInfo is a
 * coroutine: unless infinite block mode is on, it looks up the pet for slot stage + 1, sets its
 * large texture and skill icons, places the card with SetPosition, waits for PlayPetAnimation,
 * then turns the icons and card off. SetRefObject must run before SetPosition and
 * PlayPetAnimation, because both read the references it caches. The stageNum field, shared by
 * both, picks the first-slot layout or the layout used for every other slot. The optional callback
 * runs on every path, including when no pet is found.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenletia.Model;

namespace Zenletia.Game {
	public class BattlePetInformation : MonoBehaviour {
		/// <summary>
		/// Holds stage + 1 once ShowBattlePetInfo has run. The value 1 selects the side-by-side
		/// layout and the fly-to-header animation; any other value selects the centred pop-in and
		/// pop-out.
		/// </summary>
		private int stageNum = 1; 
		
		private BattleGameManager battleGameManager;
		
		private GameObject pet;
		private GameObject skill;
		private GameObject blocks;
		private GameObject skillBomb;
		private GameObject skillCombo;
		private GameObject skillExp;
		private GameObject skillHint;
		private GameObject skillNpc;
		private GameObject header;
		private GameObject timeBar;

		private Pet petInfo;
		
		/// <summary>
		/// Looks up the child objects by hierarchy path each time the card is shown. Every named
		/// path must exist, because a missing child makes the .gameObject access throw. header and
		/// timeBar supply the target point for the first-slot flight.
		/// </summary>
		private void SetRefObject() {
			battleGameManager = SceneManager.instance.FindGameObject("GameManager").GetComponent<BattleGameManager>();
			pet = transform.Find("Pet").gameObject;
			skill = transform.Find("Skill").gameObject;
			blocks = transform.Find("Skill/Blocks").gameObject;
			skillBomb = transform.Find("Skill/Blocks/Bomb").gameObject;
			skillCombo = transform.Find("Skill/Blocks/Combo").gameObject;
			skillExp = transform.Find("Skill/Blocks/Exp").gameObject;
			skillHint = transform.Find("Skill/Blocks/Hint").gameObject;
			skillNpc = transform.Find("Skill/Blocks/Npc").gameObject;
			
			header = SceneManager.instance.FindGameObject("Header/Battle");
			timeBar = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Friends");
		}
		
		public IEnumerator ShowBattlePetInfo(int stage, Action action = null) {
			// In infinite block mode nothing is shown and the callback runs at once, so the caller
			// still continues.
			if (Zenletia.Support.ZenleTiaUtils.IsInfiniteBlockMode()) {
				if (action != null) {
					action();
				}

				yield break;
			}
			
			SetRefObject();
			
			// For example, stage 0 becomes slot 1 and gets the first-slot layout.
			stageNum = stage + 1; 
			petInfo = PetInspector.instance.GetPetBySlotIndex(stageNum, true);
			
		  	// A null pet or a negative num skips the whole display; the callback below still runs.
		  	if (petInfo != null && -1 < petInfo.num) {
				gameObject.SetActive(true);
				
				SetPosition();
				pet.GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureLarge(petInfo.petString);

				// Only the "dummy" pet has its rotation reset to zero.
				if (string.Equals(petInfo.petString, "dummy")) {
					pet.transform.localRotation = Quaternion.Euler(0,0,0);
				}

			  	if (petInfo.matchSkills != null) {
				  	int count = 0;
					
			  		// Each recognised skill type turns on its icon and adds one to count; any
			  		// other type is ignored. A repeated type counts twice but shows one icon.
			  		for (int i=0; i<petInfo.matchSkills.Length; i++) {
					  	switch (petInfo.matchSkills[i].skillType) {
						  case PET_SKILL_TYPE.PVP_BOMB_ATTACK:
							skillBomb.SetActive(true);
							count++;
							break;
						  case PET_SKILL_TYPE.PVP_COMBO:
							skillCombo.SetActive(true);
							count++;
							break;
						  case PET_SKILL_TYPE.PVP_CREATE_HINT:
							skillHint.SetActive(true);
							count++;
							break;
						  case PET_SKILL_TYPE.PVP_EXP:
							skillExp.SetActive(true);
							count++;
							break;
						  case PET_SKILL_TYPE.PVP_NPC_ATTACK:
							skillNpc.SetActive(true);
							count++;
							break;
					  	}
				  	}
					// Shifts the icon row left by 50 units for each icon after the first. For
					// example, 3 icons give x = -100, and 0 icons give x = 50.
					blocks.transform.localPosition = new Vector3((count-1)*-50, 0, 0);
			  	}

				blocks.GetComponent<UIGrid>().Reposition();
					
			  	yield return StartCoroutine(PlayPetAnimation());

				// Turning the icons off here means the next showing starts with none active.
				skillBomb.SetActive(false);
				skillCombo.SetActive(false);
				skillHint.SetActive(false);
				skillExp.SetActive(false);
				skillNpc.SetActive(false);
				gameObject.SetActive(false);
		  	}
			
		  	if (action != null) {
			  	action();
		  	}
		}
		
		private void SetPosition() {
			if (stageNum == 1) {
				gameObject.transform.localPosition = new Vector3(0, -300, 0);
				pet.transform.localPosition = new Vector3(-200, -128, 0);
				skill.transform.localPosition = new Vector3(130, 0, 0);
			} else {
				gameObject.transform.localPosition = new Vector3(0, -50, 0);
				pet.transform.localPosition = new Vector3(0, -128, 0);
				skill.transform.localPosition = new Vector3(0, -250, 0);
			}
		}
		
		/// <summary>
		/// Collects the TweenScale components on the card and on its Pet child into two-slot arrays
		/// indexed by tweenGroup, so those groups must be 0 or 1.
		/// </summary>
		IEnumerator PlayPetAnimation() {
			TweenScale[] gameObjectScale = new TweenScale[2];
			UITweener[] gameObjectTweener = gameObject.GetComponents<UITweener>();
			TweenScale[] petScale = new TweenScale[2];
			UITweener[] petTweener = gameObject.transform.Find("Pet").GetComponents<UITweener>();
			
			for (int i=0; i<gameObjectTweener.Length; i++) {
				if (gameObjectTweener[i].GetType() == typeof(TweenScale)) {
					gameObjectScale[gameObjectTweener[i].tweenGroup] = gameObjectTweener[i] as TweenScale;
				}
			}
			
			for (int i=0; i<petTweener.Length; i++) {
				if (petTweener[i].GetType() == typeof(TweenScale)) {
					petScale[petTweener[i].tweenGroup] = petTweener[i] as TweenScale;
				}
			}
			
			// First slot: the card scales in; after 1 s the skill panel and pet tween; then the
			// card flies to the time bar's position plus the header's position, offset by (200,
			// 128). The waits add up to 1 + 0.1 + 0.15 + 0.1 + 0.2 = 1.55 s.
			if (stageNum == 1) {
				gameObjectScale[0].PlayForward();
				
				yield return new WaitForSeconds(1);
				
				skill.GetComponent<TweenPosition>().PlayForward();
				skill.GetComponent<TweenScale>().PlayForward();
				petScale[0].PlayForward();
				
				yield return new WaitForSeconds(0.1f);
				
				SoundManager.instance.PlaySound("ingame_start_pet_2", false);
				
				yield return new WaitForSeconds(0.15f);
				
				gameObject.GetComponent<TweenPosition>().ResetToBeginning();
				// The flight starts from wherever SetPosition left the card.
				gameObject.GetComponent<TweenPosition>().from = transform.localPosition;
				gameObject.GetComponent<TweenPosition>().to = header.transform.localPosition + timeBar.transform.localPosition + new Vector3(200, 128, 0);
				gameObject.GetComponent<TweenPosition>().PlayForward();
				petScale[1].PlayForward();
				
				yield return new WaitForSeconds(0.1f);
				
				SoundManager.instance.PlaySound("ingame_start_pet", false);
				
				yield return new WaitForSeconds(0.2f);
				
				// Rewinds these tweens so they play from the start the next time the card is
				// shown.
				skill.GetComponent<TweenPosition>().ResetToBeginning();
				skill.GetComponent<TweenScale>().ResetToBeginning();
				petScale[0].ResetToBeginning();
			} else {
				// Other slots: the card starts at zero scale. After 0.5 s scale group 0 plays,
				// after 1 s more group 1 plays, and there is a final 1 s wait, 2.5 s in all.
				gameObject.transform.localScale = Vector3.zero;
				
				yield return new WaitForSeconds(0.5f);
				
				gameObjectScale[0].ResetToBeginning();
				gameObjectScale[0].PlayForward();
				
				yield return new WaitForSeconds(1);
				
				gameObjectScale[1].ResetToBeginning();
				gameObjectScale[1].PlayForward();
				
				yield return new WaitForSeconds(1);
			}
		}
	}
}
