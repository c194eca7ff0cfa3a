/*
 * Three layer types with explicit values 0 to 2: two request kinds followed by one send kind.
 */
using Zenletia.Support.Holder;
using Zenletia.Support.Partical;
using Zenletia.Support.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Zenletia.World
{
	public enum GAMEFRIENDLAYER_TYPE
	{
		REQUEST_KEY = 0,
		REQUEST_HEART = 1,
		SEND_HEART = 2
	}
}
