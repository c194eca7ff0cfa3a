/*
 * Holds one skill's type, name, description, sprite name and two factors.
 */
namespace Zenletia.Model
{
	public class PetSkill
	{
		public PET_SKILL_TYPE skillType;

		public string name;

		public double baseFactor;

		public double levelFactor;

		public string description;

		public string spriteName;
	}
}
