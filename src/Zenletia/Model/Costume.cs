using System.Collections.Generic;

namespace Zenletia.Model
{
	/// <summary>
	/// A costume of the costume meta data, and the kinds of skill a costume level gives; a
	/// skill's name also keys its text ("Text.Costume.Item.Skill." + name).
	/// </summary>
	public class Costume
	{
		public string id;
		public string name;

		/// <summary>
		/// One entry a level.
		/// </summary>
		public List<CostumeEffect> effects;

		public enum STAGE_SKILL_TYPE
		{
			NONE
		}

		public enum MATCH_SKILL_TYPE
		{
			NONE
		}
	}
}
