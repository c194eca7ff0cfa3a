using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Inventory.PetShop
{
	/// <summary>
	/// The skills of a pet, one row each ("Skill1", "Skill2"...: Icon, Name, Description with the
	/// skill's bonus at the pet's level). Init shows up to the given number of rows; pet -1 hides
	/// them all.
	/// </summary>
	public class PetSkillDescriptionPanel : MonoBehaviour
	{
		/// <summary>
		/// How many skill rows a screen shows.
		/// </summary>
		public static class DISPLAY_TYPE
		{
			/// <summary>A pet just acquired: all three skills.</summary>
			public const int ACQUIRE = 3;
		}

		public void Init(int petNum, int displayCount)
		{
			PetSkill[] skills = petNum < 0 ? new PetSkill[0] : PetInspector.instance.GetPetSkills(petNum, false);
			for (int i = 0; i < displayCount; i++)
			{
				Transform row = transform.Find("Skill" + (i + 1));
				bool show = i < skills.Length;
				row.gameObject.SetActive(show);
				if (!show)
					continue;

				PetSkill skill = skills[i];
				row.Find("Icon").GetComponent<UISprite>().spriteName = skill.spriteName;
				row.Find("Name").GetComponent<UILabel>().text = ScriptLocalization.Get(skill.name);
				double point = PetInspector.instance.GetPetSkillPoint(petNum, i, false);
				row.Find("Description").GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get(skill.description), point);
			}
		}
	}
}
