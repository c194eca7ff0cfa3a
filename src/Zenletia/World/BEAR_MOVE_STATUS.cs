/*
 * Six movement states with explicit values 0 to 5 in declared order.
 */
using Zenletia.Support.Partical;
using UnityEngine;

namespace Zenletia.World
{
	public enum BEAR_MOVE_STATUS
	{
		NONE = 0,
		LEAVE = 1,
		START = 2,
		MOVE = 3,
		END = 4,
		ARRIVE = 5
	}
}
