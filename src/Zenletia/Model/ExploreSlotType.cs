namespace Zenletia.Model
{
	/// <summary>
	/// Kind of an explore slot; parsed from the name the server sends.
	/// </summary>
	public enum ExploreSlotType
	{
	}
}
