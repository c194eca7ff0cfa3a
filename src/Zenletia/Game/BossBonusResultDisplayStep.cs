namespace Zenletia.Game
{
	/// <summary>
	/// Which part of a boss bonus result has been shown.
	/// </summary>
	public enum BossBonusResultDisplayStep
	{
		NONE,
		REWARD2,
		EVENT_REWARD,
		PIECE,
		END
	}
}
