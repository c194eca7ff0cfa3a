using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Inventory.PetShop
{
	/// <summary>
	/// The pet shop: the three battle slots of the pets the player takes along ("Body/Slots/1".."3",
	/// the user's activePets 1 to 3; slot 0 is the world's) and the pets the player owns, a row each
	/// ("Body/Pets/Grid", copies of its row "0"). A row's tap opens the pet's PetInfoLayer, whose
	/// equip buttons put the pet in a slot the player has (HasBattlePetSlot). Opened with the close
	/// callback (param[0]); the battle screen adds true (param[1]), which changes nothing here.
	/// </summary>
	public class PetShopLayer : LayerManager
	{
		private const int SLOT_COUNT = 3;

		private Action onClose;

		private PetImageFrame[] slots;
		private UIGrid grid;
		private GameObject rowTemplate;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			onClose = param != null && param.Length > 0 ? param[0] as Action : null;

			Refresh();
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			slots = new PetImageFrame[SLOT_COUNT];
			for (int i = 0; i < SLOT_COUNT; i++)
				slots[i] = transform.Find("Body/Slots/" + (i + 1)).GetComponent<PetImageFrame>();
			grid = transform.Find("Body/Pets/Grid").GetComponent<UIGrid>();
			rowTemplate = grid.transform.Find("0").gameObject;
		}

		protected override void SetActiveStatus()
		{
			rowTemplate.SetActive(false);
		}

		private void Refresh()
		{
			UserPet[] activePets = PetInspector.instance.activePets;
			for (int i = 0; i < SLOT_COUNT; i++)
				slots[i].Refresh(activePets[i + 1] != null ? activePets[i + 1].pet : -1);

			for (int i = grid.transform.childCount - 1; i >= 0; i--)
			{
				GameObject row = grid.transform.GetChild(i).gameObject;
				if (row != rowTemplate)
					NGUITools.Destroy(row);
			}
			foreach (UserPet userPet in LocalInfo.instance.User.ownPets)
			{
				GameObject row = NGUITools.AddChild(grid.gameObject, rowTemplate);
				row.name = userPet.pet.ToString();
				row.SetActive(true);
				row.transform.Find("Pet").GetComponent<PetImageFrame>().Refresh(userPet.pet);
				row.transform.Find("Level").GetComponent<UILabel>().text = "Lv." + userPet.level;
				row.transform.Find("Equip").gameObject.SetActive(PetInspector.instance.IsBattleSlotPet(userPet.pet));
			}
			grid.Reposition();
		}

		/// <summary>
		/// A row's button: the row is named by its pet's code.
		/// </summary>
		void OnClickPet(GameObject row)
		{
			int petCode = int.Parse(row.name);
			PetInfoLayer info = SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.NONE,
				new object[] { PetInspector.instance.GetPetInfo(petCode, true), PET_INFO_CALL_TYPE.PET_SHOP }) as PetInfoLayer;
			if (info != null)
				info.onSelectedPetOnClose += Equip;
		}

		private void Equip(int slotIndex, int petCode)
		{
			int slot = slotIndex + 1;
			if (!PetInspector.instance.HasBattlePetSlot(slot))
				return;
			UserPet[] activePets = LocalInfo.instance.User.activePets;
			for (int i = 1; i < activePets.Length; i++)
			{
				// A pet sits in one slot only: the slot it leaves is emptied.
				if (activePets[i] != null && activePets[i].pet == petCode)
					activePets[i] = new UserPet { pet = -1 };
			}
			activePets[slot] = PetInspector.instance.GetUserPet(petCode);
			Refresh();
		}

		void OnClickClose()
		{
			Action close = onClose;
			SceneManager.instance.HideLayer(close);
		}
	}
}
