/*
 * Animates a hand sprite and toggles a gift-list balloon when clicked. Update moves to the next
 * frame once more than 0.05 s has built up. OnClickRabbit either opens the balloon with tweens, a
 * sound and a HideAllGifts call delayed by two seconds, or, if the balloon is already open,
 * cancels that delay and hides it at once. isShowingAllGift is the flag the two paths share.
 */
using UnityEngine;

namespace Zenletia.World
{
	public class StageMasterGiftGameObj : MonoBehaviour
	{
		public UISprite bodyAniSprite;
		public UISprite giftBalloon;
		public GameObject AllGiftListBalloon;

		/// <summary>
		/// The frames run 01 to 05 and back down to 02, so wrapping to index 0 continues the swing
		/// smoothly.
		/// </summary>
		private static string[] handsSpriteNames = { "wm_mg_hand_01", "wm_mg_hand_02", "wm_mg_hand_03", "wm_mg_hand_04", "wm_mg_hand_05", "wm_mg_hand_04", "wm_mg_hand_03", "wm_mg_hand_02"};
		private int currentFrame;
		private float currentTime;
		private int stageNum;
		private bool isShowingAllGift;

		void Awake ()
		{
		}


		public void SetGiftBallonDepth(int depth)
		{
			giftBalloon.depth = depth;
		}

		// Use this for initialization
		void Start () {
			currentFrame = 0;
		}
	
		// Update is called once per frame
		void Update () {
			if (bodyAniSprite == null)
			{
				return;
			}
			this.currentTime += Time.deltaTime;

			if (this.currentTime > 0.05f)
			{
				this.currentFrame++;
				// Resetting to zero drops any extra time, so each frame lasts at least 0.05 s.
				this.currentTime = 0f;

				if (this.currentFrame >= handsSpriteNames.Length)
				{
					this.currentFrame = 0;
				}
				
				bodyAniSprite.spriteName = handsSpriteNames[currentFrame];

			}
		}

		void OnClickRabbit()
		{
			if (!isShowingAllGift)
			{
				this.isShowingAllGift = true;
				giftBalloon.gameObject.GetComponent<TweenAlpha>().PlayForward();
				AllGiftListBalloon.SetActive(true);
				AllGiftListBalloon.GetComponent<TweenScale>().PlayForward();
				SoundManager.instance.PlaySound("input_common");
				Invoke("HideAllGifts", 2f);
			}
			else
			{
				// Cancelling first stops the pending timed call from running again after this
				// manual hide.
				this.CancelInvoke("HideAllGifts");
				this.HideAllGifts();
			}
		}

		void HideAllGifts()
		{
			giftBalloon.gameObject.GetComponent<TweenAlpha>().PlayReverse();
			AllGiftListBalloon.SetActive(true);
			AllGiftListBalloon.GetComponent<TweenScale>().PlayReverse();
			this.isShowingAllGift = false;
		}
		
	}
}
