namespace Zenletia.Model
{
	/// <summary>
	/// Rule set of a battle: classic, or infinite blocks; arrives as a number.
	/// </summary>
	public enum MatchMode
	{
		CLASSIC,
		INFINITE
	}
}
