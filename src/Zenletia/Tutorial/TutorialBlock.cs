using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Zenletia.Tutorial
{
	/// <summary>
	/// Practice block that plays a flip animation and reports presses to the TutorialManager found
	/// under "UI Root".
	/// </summary>
	public class TutorialBlock : MonoBehaviour
	{
		/// <summary>
		/// Gets or sets the shape.
		/// </summary>
		/// <value>The shape.</value>
		public int shape { get; set; }

		/// <summary>
		/// Gets or sets the x.
		/// </summary>
		/// <value>The x.</value>
		public int x { get; set; }

		/// <summary>
		/// Gets or sets the y.
		/// </summary>
		/// <value>The y.</value>
		public int y { get; set; }

		/// <summary>
		/// Gets or sets the z.
		/// </summary>
		/// <value>The z.</value>
		public int z { get; set; }

		/// <summary>
		/// Gets or sets the screen position.
		/// </summary>
		/// <value>The screen position.</value>
		public Vector3 screenPosition { get; set; }

		public UISprite frame;
		public UISprite image;

		/// <summary>
		/// Flip frames run from 1 to 9 and are mirrored around frame 5.
		/// </summary>
		private int ROLLING_START = 1;
		private int ROLLING_MID = 5;
		private int ROLLING_END = 9;

		void OnPress(bool isDown)
		{
			if (isDown) {
				SoundManager.instance.PlaySound ("block_input",false);
				GameObject.Find ("UI Root/TutorialManager").GetComponent<TutorialManager> ().OnPressBlock (this.gameObject);
			} else {
				GameObject.Find ("UI Root/TutorialManager").GetComponent<TutorialManager> ().OnReleaseBlock (this.gameObject);
			}
		}

		/// <summary>
		/// Show this instance.
		/// </summary>
		public void Show()
		{
			frame.enabled = true;
			image.enabled = true;
		}

		public void Hide()
		{
			frame.enabled = false;
			image.enabled = false;
		}

		public void Rolling(int floor, int imageNum)
		{
			// Coroutines cannot start on an inactive object, so an inactive block skips the flip
			// entirely.
			if (!gameObject.activeSelf) {
				return;
			}

			this.image.enabled = false;
			StartCoroutine (PlayFlip (ROLLING_START, ROLLING_END, floor, imageNum));
		}

		IEnumerator PlayFlip(int start, int end, int floor, int imageNum)
		{
			if (floor == (int)BlockFloor.FLOOR_3) {
				floor = (int)BlockFloor.FLOOR_1;
			}

			// The floor is always forced to 1 here, so only the "ef_rt01_" frames are ever used.
			floor = (int)BlockFloor.FLOOR_1;
			string flipFileName = "ef_rt0" + floor + "_0";
			frame.spriteName = flipFileName + start;

			// A reverse flip negates both bounds so the loop still counts upward, and Math.Abs
			// recovers the frame.
			if (start > end)
			{
				start = -start;
				end = -end;
			}

			for (int i = start; i <= end; i++)
			{
				int index = Math.Abs(i);
				
				float rot;
				float delay;
				if (index == ROLLING_END) {
					// Frames past the midpoint reuse earlier frames mirrored: frame 7 shows frame
					// 3 rotated 180 degrees, and frame 9 shows frame 1 unrotated with no delay.
					index = 10 - index;
					rot = 0;
					delay = 0.0f;
				} else if (index > ROLLING_MID) {
					index = 10 - index;
					rot = 180;
					delay = 0.02f;
				} else {
					rot = 0;
					delay = 0.02f;
				}
				
				frame.spriteName = flipFileName + index;
				frame.transform.localRotation = Quaternion.Euler(0, rot, 0);
				yield return new WaitForSeconds(delay);
			}

			// The block image only reappears once the flip lands on an end frame.
			if (Math.Abs(end) == ROLLING_START || Math.Abs(end) == ROLLING_END) {
				Show ();
				image.spriteName = "oj_blockImage_" + imageNum;
			}
		}
	}
}
