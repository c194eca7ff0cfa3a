namespace Zenletia.Model
{
	/// <summary>
	/// Grand prix league; arrives by name.
	/// </summary>
	public enum GrandPrixJoinType
	{
		JUNIOR,
		SENIOR,
		PRO
	}
}
