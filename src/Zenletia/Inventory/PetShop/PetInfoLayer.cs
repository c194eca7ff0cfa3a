/*
 * Shows the pet passed as param[0], looking up its name, grade, level and skills through
 * PetInspector. The equip buttons appear only when the caller is the pet shop and the player owns
 * the pet. Pressing one hides the layer first, and the handler in onSelectedPetOnClose then
 * receives the slot index and the pet code. Initialize clears that handler, so the opener must
 * attach it afterwards.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Inventory.PetShop
{
	/// <summary>
	/// The details of one pet: picture, name, grade, level and skills. Opened with the pet and the
	/// calling screen (PET_INFO_CALL_TYPE). An owned pet can be equipped in a slot ("EquipSlot1"..
	/// "EquipSlot3"); the layer then closes and hands slot and pet to onSelectedPetOnClose.
	/// </summary>
	public class PetInfoLayer : LayerManager
	{
		public Action<int, int> onSelectedPetOnClose;

		private PetImageFrame imageFrame;
		private UILabel nameLabel;
		private UILabel levelLabel;
		private UISprite gradeSprite;
		private PetSkillDescriptionPanel skillPanel;
		private GameObject equipButtons;

		private Pet pet;
		private PET_INFO_CALL_TYPE callType;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			pet = (Pet)param[0];
			// Without a second parameter, the layer behaves as if the pet shop opened it.
			callType = param.Length > 1 ? (PET_INFO_CALL_TYPE)param[1] : PET_INFO_CALL_TYPE.PET_SHOP;
			// Cleared on each open so that a handler from an earlier showing cannot fire.
			onSelectedPetOnClose = null;

			imageFrame.Refresh(pet.num);
			nameLabel.text = PetInspector.instance.GetName(pet.num);
			gradeSprite.spriteName = PetInspector.instance.GetGradeSpriteName(pet.grade);
			UserPet userPet = PetInspector.instance.GetUserPet(pet.num);
			// With no user record for the pet, the level stays blank.
			levelLabel.text = userPet != null ? "Lv." + userPet.level : string.Empty;
			skillPanel.Init(pet.num, PetSkillDescriptionPanel.DISPLAY_TYPE.ACQUIRE);
			equipButtons.SetActive(callType == PET_INFO_CALL_TYPE.PET_SHOP && PetInspector.instance.HasPet(pet.num));

			Show(null, null);
		}

		protected override void GetRefObject()
		{
			imageFrame = transform.Find("Body/Pet").GetComponent<PetImageFrame>();
			nameLabel = transform.Find("Body/Name").GetComponent<UILabel>();
			levelLabel = transform.Find("Body/Level").GetComponent<UILabel>();
			gradeSprite = transform.Find("Body/Grade").GetComponent<UISprite>();
			skillPanel = transform.Find("Body/Skill").GetComponent<PetSkillDescriptionPanel>();
			equipButtons = transform.Find("Body/Equip").gameObject;
		}

		private void Equip(int slotIndex)
		{
			// Captured before hiding, so the callback gets the values from when the button was
			// pressed.
			Action<int, int> onSelected = onSelectedPetOnClose;
			int petCode = pet.num;
			SceneManager.instance.HideLayer(() =>
			{
				if (onSelected != null)
					onSelected(slotIndex, petCode);
			});
		}

		/// <summary>
		/// Slot indices start at 0; PetShopLayer.Equip adds one to reach activePets 1 to 3.
		/// </summary>
		void EquipSlot1() { Equip(0); }

		void EquipSlot2() { Equip(1); }

		void EquipSlot3() { Equip(2); }

		void OnClickClose()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
