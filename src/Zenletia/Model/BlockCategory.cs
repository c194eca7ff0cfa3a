namespace Zenletia.Model
{
	/// <summary>
	/// Kind of block a battle match adds, named by the keys of its block counts.
	/// </summary>
	public enum BlockCategory
	{
		GENERAL,
		QUESTION_MARK,
		FLICKER,
		FATE,
		DISTURBANCE
	}
}
