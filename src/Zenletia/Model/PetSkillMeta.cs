/*
 * Holds only a skill's type and its base and level factors.
 */
namespace Zenletia.Model
{
	public class PetSkillMeta
	{
		public double baseFactor
		{
			get;
			set;
		}

		public double levelFactor
		{
			get;
			set;
		}

		public PET_SKILL_TYPE skillType
		{
			get;
			set;
		}
	}
}
