namespace Zenletia.Model
{
	/// <summary>
	/// Kind of a special episode.
	/// </summary>
	public enum EpisodeSpecialType
	{
		SPECIAL_QUEST
	}
}
