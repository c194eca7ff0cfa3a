/*
 * Displays and animates one letter block described by a BlockCollectionEvent.Block. Initialize
 * positions it, caches its Frame, Image and Effect children, and picks sprites from the block's
 * color and character. The other calls drive tweens already attached to the object: RemoveBlock
 * grows and fades it out, MoveBlock reparents and shrinks it toward a fixed point, and
 * ShowCreateEffect swaps the block art for the effect. Initialize must run first, since the cached
 * children stay null until then.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Game
{
	public class BlockCollection : MonoBehaviour {

		/* ========================================================================== */
		/* Field                                                                      */
		/* ========================================================================== */
		private UISprite frame;
		private UISprite image;
		private GameObject effect;

		private BlockCollectionEvent.Block block;

		/* ========================================================================== */
		/* Method                                                                     */
		/* ========================================================================== */
		public void Initialize(BlockCollectionEvent.Block b, Vector3 pos)
		{
			this.block = b;
			this.transform.localPosition = pos;
			SetRefObject();
			SetImage();
		}
		/// <summary>
		/// A missing child makes Find return null, so the chained GetComponent or gameObject access
		/// throws.
		/// </summary>
		private void SetRefObject()
		{
			frame = this.transform.Find("Frame").GetComponent<UISprite>();
			image = this.transform.Find("Image").GetComponent<UISprite>();
			effect= this.transform.Find("Effect").gameObject;
		}
		public void SetBlock(GameObject go)
		{
			this.transform.localPosition = go.transform.localPosition;
		}
		private void SetImage()
		{
			// For a color whose integer value is 2 and character "A", this gives "abc_block_bg2"
			// and "abc_block_alphabet_a".
			frame.spriteName = "abc_block_bg" + (int)block.color;
			image.spriteName= "abc_block_alphabet_" + block.character.ToLower();
		}
		public void RemoveBlock()
		{
			TweenScale tscale = this.gameObject.GetComponent<TweenScale>(); 
			tscale.from = new Vector3(1f, 1f ,0);
			tscale.to = new Vector3(2.5f, 2.5f ,0);
			tscale.PlayForward();

			TweenAlpha talpha = this.gameObject.GetComponent<TweenAlpha>();
			// The object is deactivated only after the fade ends, so the scale-up stays visible
			// meanwhile.
			talpha.AddOnFinished(() => { this.gameObject.SetActive(false);  });
			talpha.PlayForward();
		}
		public void MoveBlock(GameObject dest)
		{
			this.transform.parent = dest.transform;
			// Switching off then on re-runs the components' OnDisable and OnEnable under the new
			// parent.
			this.transform.gameObject.SetActive(false);
			this.transform.gameObject.SetActive(true);

			TweenPosition tpos = this.gameObject.GetComponent<TweenPosition>();
			// The start is read after reparenting, so it and the end point are in dest's local
			// space.
			tpos.from = this.transform.localPosition;
			tpos.to = new Vector3(-180f, -15f ,0);
			tpos.PlayForward();

			TweenScale tscale = this.gameObject.GetComponent<TweenScale>();
			tscale.from = new Vector3(1f, 1f ,0);
			tscale.to = new Vector3(0.5f, 0.5f ,0);
			tscale.PlayForward();
		}
    public void ShowBlockInTimeover() {
        this.transform.localScale = new Vector3(0.9f, 0.9f, 0);
        effect.SetActive(true);
    }
		public void ShowCreateEffect()
		{
            this.image.gameObject.SetActive(false);
            this.frame.gameObject.SetActive(false);
            effect.SetActive(true);
            // Destroy(this) removes only this component; the GameObject is hidden, not destroyed.
            effect.GetComponent<TweenScale>().AddOnFinished(() => { Hide(); Destroy(this); });
			effect.GetComponent<TweenScale>().PlayForward();
			effect.GetComponent<TweenAlpha>().PlayForward();
			effect.GetComponent<UISprite>().depth = 9999;
		}
		public void Show()
		{
			this.gameObject.SetActive(true);
		}
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
