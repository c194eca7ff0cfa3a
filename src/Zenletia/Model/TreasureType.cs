namespace Zenletia.Model
{
	/// <summary>
	/// Kind of treasure; arrives by name.
	/// </summary>
	public enum TreasureType
	{
		NONE,
		MAGIC_MATCH
	}
}
