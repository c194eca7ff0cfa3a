namespace Zenletia.Model
{
	/// <summary>
	/// The treasure piece a stage gave: which treasure and chest, its piece count against the
	/// next level, and what opening the chest rewarded.
	/// </summary>
	public class TreasurePieceResult
	{
		public string treasureId;
		public TreasureStageType type;
		public TreasureBoxType boxType;
		public int level;
		public int nextLevel;
		public bool levelUpgrade;
		public int piece;
		public int nextRemainPiece;
		public int oldLevelMaxPiece;
		public bool openTreasureBox;
		public Goods rewardGood;
		public int rewardPet;

		/// <summary>
		/// Set by the client once the result screen has shown this piece.
		/// </summary>
		public bool resultDisplayed;
	}
}
