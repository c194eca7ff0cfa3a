namespace Zenletia.Model
{
	/// <summary>
	/// A costume of the costume meta data, and the kinds of skill a costume level gives; a
	/// skill's name also keys its text ("Text.Costume.Item.Skill." + name).
	/// </summary>
	public class Costume
	{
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
