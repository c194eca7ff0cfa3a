/*
 * Sets up an exclamation-mark block item: Initialize stores the item type, finds the frame and
 * image sprites under Normal, and picks the frame sprite. Change swaps the Normal child for
 * Change, and SetGray needs Initialize first, since frame and image are found there.
 */
using UnityEngine;

namespace Zenletia.Game
{
	public class BlockExclamationMark : MonoBehaviour
	{
		UISprite frame;
		UISprite image;
		
		BlockItem.ItemType itemType;

		public void Initialize (BlockItem.ItemType itemType) {
			this.itemType = itemType;
			SetRefObject();
			SetFrame();
		}
		
		void SetRefObject() {
			this.frame = this.transform.Find("Normal/Frame").GetComponent<UISprite>();
			this.image = this.transform.Find("Normal/Image").GetComponent<UISprite>();
		}

		void SetFrame () {
			switch (itemType) {
			case BlockItem.ItemType.EXCLAMATION_MARK:
			// Any type other than EXCLAMATION_MARK_SPIN gets the plain frame.
			default:
				this.frame.spriteName = "block_exclamation_mark_0";
				break;
			case BlockItem.ItemType.EXCLAMATION_MARK_SPIN:
				this.frame.spriteName = "block_rotate_1";
				break;
			}
		}
		
		public void Scale(){
			this.transform.localScale = new Vector3(1.7f, 1.7f, 0.0f);
		}
		
		public void Change(){
			this.transform.Find("Normal").gameObject.SetActive(false);
			this.transform.Find("Change").gameObject.SetActive(true);
		}
		
		public void SetGray(bool isGray){
			this.frame.GrayScale(isGray);
			this.image.GrayScale(isGray);
		}
	}
}
