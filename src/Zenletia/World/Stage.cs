namespace Zenletia.World
{
	/// <summary>
	/// A stage of the world map data: its number and where its marker stands.
	/// </summary>
	public class Stage
	{
		public int num;
		public MapPosition position;
	}
}
