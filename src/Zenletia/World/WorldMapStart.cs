/*
 * Animates the start-area water by swapping the sprite between two frames every 0.1 seconds while
 * the object is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenletia.World
{
	public class WorldMapStart : MonoBehaviour
	{
		public UISprite water;

		string[] waterSpriteNames = new string[2] { "wt01_start_warter_01", "wt01_start_warter_02" };

        void OnEnable()
        {
            StartCoroutine("MoveWater");
        }
        void OnDisable()
        {
            StopCoroutine("MoveWater");
        }

        IEnumerator MoveWater()
        {
            int index = 0;
            // The modulo cycles index 0, 1, 0, 1; the loop ends once the object is inactive, and
            // OnDisable also stops it by name.
            while(gameObject.activeSelf)
            {
                water.spriteName = waterSpriteNames[index];
                ++index;
                index %= waterSpriteNames.Length;
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
