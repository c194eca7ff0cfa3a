namespace Zenletia.Model
{
	/// <summary>
	/// Battle grade; its number names the grade sprite.
	/// </summary>
	public enum MatchGrade
	{
	}
}
