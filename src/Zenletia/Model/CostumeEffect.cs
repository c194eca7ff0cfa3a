namespace Zenletia.Model
{
	/// <summary>
	/// What one level of a costume gives: up to two stage skills, a battle skill and a login
	/// bonus, each with its value.
	/// </summary>
	public class CostumeEffect
	{
		public int level;
		public Costume.STAGE_SKILL_TYPE stageSkillType;
		public double stageVal;
		public Costume.STAGE_SKILL_TYPE stageSkillType2;
		public double stageVal2;
		public Costume.MATCH_SKILL_TYPE matchSkillType;
		public double matchVal;
		public Goods loginGoods;
		public double loginVal;
	}
}
