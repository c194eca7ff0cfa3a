/*
 * Shows an NPC that alternates between two idle sprites every 0.2 s and switches to a hit sprite
 * for one second when clicked. The coroutine started in Start keeps looping but skips frame
 * changes while isShowingBodyHit is set. The idle animation therefore resumes from its saved frame
 * once HideBodyHit clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.World
{
	public class StageNpcGameObj : MonoBehaviour
	{
		public UISprite bodyNormal;
		public UISprite bodyHit;

		private static string[] bodySpriteNames = { "wm_catch_tutu_01", "wm_catch_tutu_02" };
		private int currentFrame;
		private int stageNum;
		private bool isShowingBodyHit;

		void Awake ()
		{
			// Forces the normal body visible and the hit body hidden, whatever state the scene
			// saved.
			this.bodyNormal.gameObject.SetActive(true);
			this.bodyHit.gameObject.SetActive(false);
		}

		// Use this for initialization
		void Start ()
		{
			this.currentFrame = 0;
			StartCoroutine(BodyNormalPlayAnim());
		}
	
		IEnumerator BodyNormalPlayAnim()
		{
			while (true)
			{
				if (!isShowingBodyHit)
				{
					bodyNormal.spriteName = bodySpriteNames[currentFrame];
					currentFrame = currentFrame == 0 ? 1 : 0;
				}
				yield return new WaitForSeconds(0.2f);
			}
			
		}

		void OnClickNpc()
		{
			// Clicks during the hit state are ignored, so only one HideBodyHit is ever pending.
			if (!isShowingBodyHit)
			{
				this.isShowingBodyHit = true;
				this.bodyNormal.gameObject.SetActive(false);
				this.bodyHit.gameObject.SetActive(true);
				SoundManager.instance.PlaySound("ingame_npc_block_destroy");
				Invoke("HideBodyHit", 1f);
			}
		}

		void HideBodyHit()
		{
			this.bodyNormal.gameObject.SetActive(true);
			this.bodyHit.gameObject.SetActive(false);
			this.isShowingBodyHit = false;
		}
		
	}
}
