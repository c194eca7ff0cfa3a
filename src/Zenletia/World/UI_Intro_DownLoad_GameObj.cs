/*
 * A MonoBehaviour whose Start method does nothing.
 */
using UnityEngine;

namespace Zenletia.World
{
	public class UI_Intro_DownLoad_GameObj : MonoBehaviour {

	    private void Start()
	    {
	    }
	}
}
