/*
 * Controls how a single feed block looks and animates in the UI. Initialize places the block,
 * caches its named child sprites and effect objects, and sets its image. Later calls fade it out,
 * move it into another parent, highlight it at timeover, or play a creation effect. Initialize
 * must run before the effect methods, because they use the fields that SetRefObject fills.
 */
using System.Collections;
using UnityEngine;

namespace Zenletia.Game
{
	/// <summary>
	/// ブロックスピリットの餌クラス
	/// </summary>
	public class BlockSpiritFeed : MonoBehaviour
	{
		private UISprite frame;
		private UISprite image;
		private GameObject effect;
		private GameObject effect2;

		public void Initialize(Vector3 pos)
		{
			this.transform.localPosition = pos;

			this.SetRefObject();
			this.SetImage();
		}

		//=================================================

		private void SetRefObject()
		{
			// Children are looked up by their exact names. If one is missing, Find returns null
			// and this line throws.
			this.frame = this.transform.Find("Frame").GetComponent<UISprite>();
			this.image = this.transform.Find("Image").GetComponent<UISprite>();
			this.effect = this.transform.Find("Effect").gameObject;
			this.effect2 = this.transform.Find("Effect2").gameObject;
		}

		//=================================================

		/**
		 * ブロックのセット
		 */
		public void SetBlock(GameObject go)
		{
			this.transform.localPosition = go.transform.localPosition;
		}

		//=================================================

		private void SetImage()
		{
			// The format argument is a constant, so the sprite name is always "feed_block_sf_0".
			this.image.spriteName = string.Format("feed_block_{0}", "sf_0");
		}

		/**
		 * ブロックの消去
		 */
		public void RemoveBlock()
		{
			TweenScale tweenS = this.gameObject.GetComponent<TweenScale>();
			tweenS.from = new Vector3(1f, 1f, 0f);
			tweenS.to = new Vector3(2.5f, 2.5f, 0f);
			tweenS.PlayForward();

			TweenAlpha tweenA = this.gameObject.GetComponent<TweenAlpha>();
			// When the fade ends, the object is deactivated rather than destroyed, so Show can
			// bring it back.
			tweenA.AddOnFinished(delegate()
			{
				this.gameObject.SetActive(false);
			});
			tweenA.PlayForward();
		}

		public void MoveBlock(GameObject dest)
		{
			// Reparenting keeps the world position, so localPosition becomes relative to dest.
			this.transform.parent = dest.transform;
			// Make sure to redraw
			this.transform.gameObject.SetActive(false);
			this.transform.gameObject.SetActive(true);

			TweenPosition tweenP = this.gameObject.GetComponent<TweenPosition>();
			// This is read after reparenting. The move starts at the current spot in dest's space
			// and ends at the fixed point (-225, -15).
			tweenP.from = this.transform.localPosition;
			tweenP.to = new Vector3(-225f, -15f, 0f);
			tweenP.PlayForward();

			TweenScale tweenS = this.gameObject.GetComponent<TweenScale>();
			tweenS.from = new Vector3(1f, 1f, 0f);
			tweenS.to = new Vector3(0.5f, 0.5f, 0f);
			tweenS.PlayForward();
		}

		public void ShowBlockInTimeover()
		{
			this.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
			this.effect.SetActive(true);
		}

		/**
		 * 餌の生成時のエフェクト
		 */
		public void ShowCreateEffect()
		{
			// 非表示
			this.StartCoroutine(this.ShowStartEffect());
		}

		/**
		 * ブロック生成時のエフェクト
		 */
		private IEnumerator ShowStartEffect()
		{
			image.gameObject.SetActive(false);
			frame.gameObject.SetActive(false);

			// 光の表示
			this.effect.SetActive(true);

			// 光の変更
			UISprite effectImage = this.effect.GetComponent<UISprite>();
			// A very high depth draws the light above sibling widgets.
			effectImage.depth = 9999;

			// index0
			effectImage.spriteName = "feed_block_eff0";
			effectImage.MakePixelPerfect();

			// There are four frames 0.1 s apart, so the light sequence takes about 0.4 s before
			// effect2 takes over.
			yield return new WaitForSeconds(0.1f);

			// index1
			effectImage.spriteName = "feed_block_eff1";
			effectImage.MakePixelPerfect();

			yield return new WaitForSeconds(0.1f);

			// index2
			effectImage.spriteName = "battle_block_light1";
			effectImage.MakePixelPerfect();

			yield return new WaitForSeconds(0.1f);

			// index3
			effectImage.spriteName = "battle_block_light0";
			effectImage.MakePixelPerfect();

			yield return new WaitForSeconds(0.1f);

			this.effect.SetActive(false);
			this.effect2.SetActive(true);
		}

		/**
		 * ブロック生成時のエフェクト2
		 * プレイヤー側のときは遅延しないので、この関数を使う
		 */
		public void ShowCreateEffect2()
		{
			// This reaches the same final state as ShowStartEffect, but at once, without the frame
			// sequence.
			image.gameObject.SetActive(false);
			frame.gameObject.SetActive(false);

			// 非表示
			this.effect.SetActive(false);
			this.effect2.SetActive(true);
		}

		/**
		 * 表示
		 */
		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		/**
		 * 隠す
		 */
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
