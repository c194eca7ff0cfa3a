/*
 * Three gate modes, numbered 0 to 2: OPEN and two locked variants.
 */
using Zenletia.Support.Partical;
using UnityEngine;

namespace Zenletia.World
{
	public enum GATE_MODE
	{
		OPEN,
		LOCK_DISABLE,
		LOCK_ENABLE
	}
}
