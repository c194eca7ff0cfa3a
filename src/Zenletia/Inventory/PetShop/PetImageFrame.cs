using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Inventory.PetShop
{
	/// <summary>
	/// A pet's picture in its grade frame ("Texture" and "Frame"), or nothing for no pet (0 or
	/// less).
	/// </summary>
	public class PetImageFrame : MonoBehaviour
	{
		public void Refresh(int petCode)
		{
			Pet pet = petCode > 0 ? PetInspector.instance.GetPetInfo(petCode, true) : null;
			gameObject.SetActive(pet != null);
			if (pet == null)
				return;

			transform.Find("Texture").GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
			transform.Find("Frame").GetComponent<UISprite>().spriteName = PetInspector.instance.GetGradeSpriteName(pet.grade);
		}
	}
}
