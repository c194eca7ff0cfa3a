namespace Zenletia.Model
{
	/// <summary>
	/// Kind of treasure box an explore brings back; parsed from the name the server sends.
	/// </summary>
	public enum ExploreTreasureBoxType
	{
	}
}
