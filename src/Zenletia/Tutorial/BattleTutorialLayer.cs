/*
 * Shows a paged battle tutorial as a layer, pairing each page's texture from the "battle" asset
 * bundle with a localized message. The constructor maps page numbers 1 to 9 to texture names, and
 * tutorialIndex holds the current page. Initialize shows page 1. BackTutorial and NextTutorial
 * move between pages, toggling Back and moving Next, and stepping past the last page hides the
 * layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Tutorial
{
	public class BattleTutorialLayer : LayerManager
	{
		private UITexture UT_Contents;
		private UILabel UL_Message;

		private GameObject GO_CloseBtn;
		private GameObject GO_BackBtn;
		private GameObject GO_NextBtn;

		private UILabel UL_NextBtn;

		private int tutorialIndex = 1;
		/// <summary>
		/// Keys are page numbers, and Count (9) is treated as the last page, so keys must stay
		/// consecutive from 1. Pages 1–2 and 6–7 share a texture.
		/// </summary>
		private Dictionary<int,string> tutorialContentsDic;

		public BattleTutorialLayer() {
			tutorialContentsDic = new Dictionary<int, string>();
			tutorialContentsDic.Add(1, "vs_tuto_01");
			tutorialContentsDic.Add(2, "vs_tuto_01");
			tutorialContentsDic.Add(3, "vs_tuto_02");
			tutorialContentsDic.Add(4, "vs_tuto_03");
			tutorialContentsDic.Add(5, "vs_tuto_04");
			tutorialContentsDic.Add(6, "vs_tuto_05");
			tutorialContentsDic.Add(7, "vs_tuto_05");
			tutorialContentsDic.Add(8, "vs_tuto_06");
			tutorialContentsDic.Add(9, "vs_tuto_07");
		}

		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			Show();
		}

		#region Implement LayerManager
		protected override void GetRefObject ()
		{
			// These paths are relative to this layer. If a child is missing, Find returns null and
			// the chained call throws.
			UT_Contents = this.transform.Find("Contents").GetComponent<UITexture>();
			UL_Message = this.transform.Find("Contents/Message").GetComponent<UILabel>();

			GO_CloseBtn = this.transform.Find("Top/Close").gameObject;
			GO_BackBtn = this.transform.Find("Bottom/Back").gameObject;
			GO_NextBtn = this.transform.Find("Bottom/Next").gameObject;

			UL_NextBtn = this.transform.Find("Bottom/Next/Text").GetComponent<UILabel> ();
			UL_NextBtn.transform.GetComponent<I2.Loc.Localize> ().Term = "Text.Button.Next";
			UL_NextBtn.transform.GetComponent<I2.Loc.Localize> ().SecondaryTerm = "Font.Bold";
		}

		protected override void SetActiveStatus()
		{
			GO_BackBtn.SetActive (false);
		}
		#endregion

		private void Show()
		{
			// Next is centred at x 0 while Back is hidden and moves to x 150 when Back is shown.
			GO_NextBtn.transform.localPosition = new Vector3 (0, 120, 0);
			SetTurotialContent (tutorialContentsDic [tutorialIndex], ScriptLocalization.Get ("Text.Tutorial.Battle." + tutorialIndex));
			SetTutorialScript (tutorialIndex);


			Hashtable param = new Hashtable ();
			param.Add ("direction", LayerManager.Direction.NONE);
			param.Add ("duration", 0.0f);
			Show (null, param);
		}

		/// <summary>
		/// Backs the tutorial.
		/// </summary>
		private void BackTutorial()
		{
			// There is no lower bound check here. Staying at page 1 or above relies on Back being
			// hidden on page 1.
			tutorialIndex--;
			SetTutorialScript (tutorialIndex);


			if (tutorialIndex == 1) {
				GO_BackBtn.SetActive (false);
				GO_NextBtn.transform.localPosition = new Vector3 (0, 120, 0);
			} else {
				GO_BackBtn.SetActive (true);
				// Restores the Next label, which the last page changes to OK.
				UL_NextBtn.text = ScriptLocalization.Get ("Text.Button.Next");

				GO_NextBtn.transform.localPosition = new Vector3 (150, 120, 0);
			}
		}

		/// <summary>
		/// Nexts the tutorial.
		/// </summary>
		private void NextTutorial()
		{
			tutorialIndex++;
			// Stepping past page 9 closes the layer instead of loading a page.
			if (tutorialIndex > tutorialContentsDic.Count) {
				CloseTutorial ();
				return;
			}
			SetTutorialScript (tutorialIndex);

			// The last page hides Back and relabels Next as OK.
			if (tutorialIndex == tutorialContentsDic.Count) {
				GO_BackBtn.SetActive (false);
				GO_NextBtn.transform.localPosition = new Vector3 (0, 120, 0);
				UL_NextBtn.text = ScriptLocalization.Get ("Text.Button.Ok");
			} else {
				GO_BackBtn.SetActive (true);

				GO_NextBtn.transform.localPosition = new Vector3 (150, 120, 0);
			}
		}

		/// <summary>
		/// Sets the tutorial script.
		/// </summary>
		/// <param name="index">Index.</param>
		private void SetTutorialScript(int index)
		{
			// Page 3, for example, reads "Text.Tutorial.Battle.3" with texture vs_tuto_02.
			SetTurotialContent (tutorialContentsDic [index], ScriptLocalization.Get ("Text.Tutorial.Battle." + index));
		}

		/// <summary>
		/// Sets the turotial content.
		/// </summary>
		private void SetTurotialContent(string name, string message)
		{
			string textureName = name;
			// These two textures load under their plain name. Every other texture name goes
			// through GetLocalizeTextureName first.
			if (name != "vs_tuto_03" && name != "vs_tuto_04") {
				textureName = ZenleTiaUtils.GetLocalizeTextureName (name);
			}
			UT_Contents.mainTexture = AssetBundleManager.instance.LoadFrom<Texture> ("battle", textureName, true);

			UL_Message.text = message;
		}

		private void CloseTutorial()
		{
			SceneManager.instance.HideLayer (null);
		}
	}
}
