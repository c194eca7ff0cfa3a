namespace Zenletia.Model
{
	/// <summary>
	/// Skill a costume gives; arrives by name.
	/// </summary>
	public enum CostumeSkillType
	{
	}
}
