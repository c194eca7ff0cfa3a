using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Model
{
	/// <summary>
	/// One section of the world map, read from the map data: its world number, place in the
	/// map's order, background textures, stages and gate.
	/// </summary>
	public class WorldInfo
	{
		public int num;
		public int orderInSameWorld;
		public int positionOrder;
		public string textureName1;
		public string textureName2;
		public MapPosition position1;
		public MapPosition position2;

		/// <summary>
		/// Null for a section without a gate.
		/// </summary>
		public MapPosition gatePosition;

		public List<Stage> stages;

		public Stage GetStage(int stageNum)
		{
			return stages.Find(s => s.num == stageNum);
		}

		/// <summary>
		/// The stage's index in this section, or -1 if it lies elsewhere.
		/// </summary>
		public int GetStageIndex(int stageNum)
		{
			return stages.FindIndex(s => s.num == stageNum);
		}

		public bool HasGate()
		{
			return gatePosition != null;
		}

		/// <summary>
		/// The section holding stage 1.
		/// </summary>
		public bool IsFirstWorld()
		{
			return GetStageIndex(1) >= 0;
		}

		/// <summary>
		/// The section holding the map's last stage (SharedData.lastStageNum, set once the map
		/// data is read).
		/// </summary>
		public bool IsLastWorld()
		{
			return GetStageIndex(SharedData.instance.lastStageNum) >= 0;
		}
	}
}
