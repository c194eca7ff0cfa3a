/*
 * Four stage states, numbered 0 to 3, with NOT_DRAW last.
 */
using Zenletia.Support.Partical;
using UnityEngine;

namespace Zenletia.World
{
	public enum STAGE_OPEN_TYPE
	{
		OPEN,
		CLEARED,
		CLOSED,
		NOT_DRAW
	}
}
