using UnityEngine;

namespace Zenletia.World
{
	/// <summary>
	/// A point of the world map data (a stage marker, a background or the gate).
	/// </summary>
	public class MapPosition
	{
		public float x;
		public float y;

		public Vector3 GetPosition()
		{
			return new Vector3(x, y, 0);
		}
	}
}
