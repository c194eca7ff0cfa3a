using UnityEngine;

namespace Zenletia.World
{
	/// <summary>
	/// A point of the world map data (a stage marker, a background or the gate).
	/// </summary>
	public class MapPosition
	{
		public double x;
		public double y;

		public Vector3 GetPosition()
		{
			return new Vector3((float)x, (float)y, 0);
		}
	}
}
