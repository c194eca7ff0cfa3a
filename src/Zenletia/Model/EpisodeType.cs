namespace Zenletia.Model
{
	/// <summary>
	/// Kind of an episode.
	/// </summary>
	public enum EpisodeType
	{
	}
}
