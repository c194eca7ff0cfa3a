/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Zenletia.World
{
	public class UI_Creator_GameObject : MonoBehaviour {
	}
}
