/*
 * Shows a pet reward. ShowPet looks up the pet's data and sets the grade sprite, localized name
 * and large icon. CheckAlreadyOwned then chooses between the new-pet and power-up presentation.
 * The chosen label gets a bounce scale tween, and the sound depends on whether the pet is platinum
 * grade. The skill panel is initialized last. Close hides the clear object and runs the stored
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Inventory.PetShop;

namespace Zenletia.Quest
{
	public class RewardPetAnimation : MonoBehaviour
	{
		public UISprite						grade;						// 레어도 표시
		public UILabel						name;						// 세군 이름
		public UITexture					petIcon;					// 세군 보여줄 대형 아이콘

		public UISprite						newPetLabel;				// new상세군 표시를 위한 등등등
		public UISprite						powerUpLabel;

		public GameObject					backgroundStar;				// 별 image

		public GameObject					effectNewPet;				// 신세군 접수 이펙트

		public GameObject					effectPowerUp;				// 기존 세군 파워업 이펙트

		public GameObject					clear;						// 클리어시 활성화 되는 GameObject

		public PetSkillDescriptionPanel		panelSkills;

		Action								onClose;

		/// <summary>
		/// Stays -1 until ShowPet sets it. ShowPet assigns it before calling CheckAlreadyOwned,
		/// which compares owned pets against it.
		/// </summary>
		int									rewardPetNum = -1;
		
		public void ShowPet(int petNum, Action onClose)
		{
			gameObject.SetActive(true);
			Pet petInfo = PetInspector.instance.GetPetInfo(petNum);
			rewardPetNum = petNum;
			
			grade.spriteName = PetInspector.instance.GetGradeSpriteName(petNum);		// 레어도 표시
			name.text = ScriptLocalization.Get("Text.Pet." + petInfo.num + ".Name");	// 세군 이름
			petIcon.mainTexture = PetInspector.instance.GetTextureLarge(petInfo.petString);	// 보여줄 대형 아이콘

			bool isPetAlreadyOwned = CheckAlreadyOwned();
			UISprite labelSprite = null;

			this.onClose = onClose;
			
			if (isPetAlreadyOwned)	// 이미 세군을 가지고 있으면
			{
				newPetLabel.gameObject.SetActive(false);
				powerUpLabel.gameObject.SetActive(true);
				// The power-up path enables the Animator and hides the new-pet effect. The new-pet
				// path disables the Animator and instead plays the icon's TweenScale.
				GetComponent<Animator>().enabled = true;
				effectNewPet.SetActive(false);
				labelSprite = powerUpLabel;
			}
			else	// 없는 세군이면
			{
				newPetLabel.gameObject.SetActive(true);
				powerUpLabel.gameObject.SetActive(false);
				GetComponent<Animator>().enabled = false;
				effectNewPet.SetActive(true);

				labelSprite = newPetLabel;

				petIcon.GetComponent<TweenScale>().PlayForward();
			}

			if(null != labelSprite) 
			{
				// A TweenScale is added on each call. It scales the label from 2x down to normal
				// size over 0.9 seconds with BounceIn easing.
				TweenScale tweenScale = labelSprite.gameObject.AddComponent<TweenScale>();
				tweenScale.from = new Vector3(2.0f, 2.0f, 1.0f);
				tweenScale.to = Vector3.one;
				tweenScale.duration = 0.9f;
				tweenScale.method = UITweener.Method.BounceIn;
				tweenScale.PlayForward();								// 라벨 보여주기
			}
			
			if(petInfo.grade == PET_GRADE.PLATINUM)
			{
				SoundManager.instance.PlaySound("result_global_ranking");
			}
			else
			{
				SoundManager.instance.PlaySound("summon_basic");
			}

			panelSkills.Init(petInfo.num, 3);
		}

		UserPet GetUserPet()
		{
			// Returns the first owned entry whose pet number matches rewardPetNum, or null if none
			// matches.
			foreach (UserPet pet in LocalInfo.instance.User.ownPets)
			{
				if (pet.pet == rewardPetNum)
				{
					return pet;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Only the first matching entry is checked. At level 1 it counts as not owned, so a pet
		/// granted for the first time at level 1 shows as new, while level 2 or higher shows as a
		/// power-up. A null or empty list also returns false.
		/// </summary>
		bool CheckAlreadyOwned()
		{
			List<UserPet> userPetList = LocalInfo.instance.User.ownPets;

			if(userPetList == null || userPetList.Count == 0)	// Petlist가 없거나 카운트가 0이면 false
			{
				return false;
			}

			foreach(UserPet pet in userPetList)	
			{
				if(pet.pet == rewardPetNum)	// 세군번호가 같은게 있으면
				{
					if(pet.level == 1)		// 레벨이 1인 경우
					{
						return false;		// 없다고 판단
					}
					else
					{
						return true;		// 있다고 판단
					}
				}
			}
			return false;					// 없으면 false
		}
		
		void Close()
		{
			clear.SetActive(false);
			if(onClose != null) 
			{
				onClose();
			}
		}
	}
}
