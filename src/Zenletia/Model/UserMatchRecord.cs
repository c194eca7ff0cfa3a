namespace Zenletia.Model
{
	/// <summary>
	/// One player's record of a finished battle.
	/// </summary>
	public class UserMatchRecord
	{
		public UserMatch userMatch;
		public bool playerOver;
		public int playTime;
		public int remainBlocks;
		public int gainExp;
		public int gainPetBonusExp;
		public int gainCostumeBonusExp;
		public int gainTreasureBonusExp;
	}
}
