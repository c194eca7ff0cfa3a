/*
 * Runs a nine-page battle tutorial, each page pairing a texture from the "battle" asset bundle
 * with a localized message keyed by the 1-based page number. Init must run before Show, because it
 * looks up the widgets and loads page 1. Show then stores the close callback, displays the object
 * and records in PlayerPrefs that the tutorial has been seen. Next and Back step tutorialIndex and
 * reposition the buttons, while moving past the last page or closing resets to page 1 and runs the
 * callback.
 */
using UnityEngine;
using System;
using Zenletia.Support;
using System.Collections.Generic;

namespace Zenletia.Battle
{
    public class BattleTutorialUI : MonoBehaviour
    {
        private UITexture UT_Contents = null;
        private UILabel UL_Message = null;
        private GameObject GO_CloseBtn = null;
        private GameObject GO_BackBtn = null;
        private GameObject GO_NextBtn = null;
        private UILabel UL_NextBtn = null;

        private int tutorialIndex = 1;
        private Action CBClose = null;

        /// <summary>
        /// Maps page number to texture name. Pages 1 and 2 share a texture, as do pages 6 and 7, so
        /// those pages differ only by their message.
        /// </summary>
        private Dictionary<int, string> tutorialContentsDic = null;
            
        public BattleTutorialUI()
        {
            Dictionary<int, string> tmp = new Dictionary<int, string>();

            tmp.Add(1, "vs_tuto_01");
            tmp.Add(2, "vs_tuto_01"); //pet
            tmp.Add(3, "vs_tuto_02"); //typeChart
            tmp.Add(4, "vs_tuto_03"); //battleTeam
            tmp.Add(5, "vs_tuto_04");
            tmp.Add(6, "vs_tuto_05"); //tap
            tmp.Add(7, "vs_tuto_05"); //combo
            tmp.Add(8, "vs_tuto_06");
            tmp.Add(9, "vs_tuto_07");

            tutorialContentsDic = tmp;
        }

        public void Init()
        {
            GetRefObject();
            
            SetTurotialContent(tutorialContentsDic[tutorialIndex], ScriptLocalization.Get("Text.Tutorial.Battle." + tutorialIndex));
            // The close button is hidden only on the first viewing, before Show has stored the
            // seen flag, so the player has to page through once.
            InitButton(IsFirstView());
        }

        private void InitButton(bool isFirstView)
        {
            GO_CloseBtn.SetActive(!isFirstView);
            GO_BackBtn.SetActive(false);
            GO_NextBtn.transform.localPosition = new Vector3(0, 120, 0);
        }

        public bool IsFirstView()
        {
            return PlayerPrefs.GetInt("Battle.Tutorial", 0) == 0;
        }

        public void Show(Action CB)
        {
            CBClose = CB;
            gameObject.SetActive(true);
            SetTutorialScript(tutorialIndex);
            // The flag is written after the first page is set up, so IsFirstView returns false
            // from then on, including on later Init calls.
            PlayerPrefs.SetInt("Battle.Tutorial", 1);
        }

        private void GetRefObject()
        {
            UT_Contents = transform.Find("Contents").GetComponent<UITexture>();
            UL_Message = transform.Find("Contents/Message").GetComponent<UILabel>();
            GO_CloseBtn = transform.Find("Top/Close").gameObject;
            GO_BackBtn = transform.Find("Bottom/Back").gameObject;
            GO_NextBtn = transform.Find("Bottom/Next").gameObject;
            UL_NextBtn = transform.Find("Bottom/Next/Text").GetComponent<UILabel>();
            // Points the Next label's localization term at the Next text and its secondary term at
            // the bold font.
            UL_NextBtn.transform.GetComponent<I2.Loc.Localize>().Term = "Text.Button.Next";
            UL_NextBtn.transform.GetComponent<I2.Loc.Localize>().SecondaryTerm = "Font.Bold";
        }

        public void CloseTutorial()
        {
            gameObject.SetActive(false);
            tutorialIndex = 1;
            SetTutorialScript(tutorialIndex);
            // Passing false shows the close button from now on and resets the back and next
            // buttons to the first-page layout.
            InitButton(false);
            if (CBClose != null)
            {
                CBClose();
            }
        }

        private void BackTutorial()
        {
            tutorialIndex--;
            SetTutorialScript(tutorialIndex);
            // Page 1 hides Back and centres Next at x 0. Other pages show Back, move Next to x 150
            // and relabel it, which undoes the OK label set on the last page.
            if (tutorialIndex == 1)
            {
                GO_BackBtn.SetActive(false);
                GO_NextBtn.transform.localPosition = new Vector3(0, 120, 0);
            }
            else
            {
                GO_BackBtn.SetActive(true);
                UL_NextBtn.text = ScriptLocalization.Get("Text.Button.Next");
                GO_NextBtn.transform.localPosition = new Vector3(150, 120, 0);
            }
        }

        private void NextTutorial()
        {
            tutorialIndex++;
            // Stepping past the last page, number 9, closes and resets instead of loading a page
            // that does not exist.
            if (tutorialIndex > tutorialContentsDic.Count)
            {
                CloseTutorial();
                return;
            }

            SetTutorialScript(tutorialIndex);
            if (tutorialIndex == tutorialContentsDic.Count)
            {
                GO_BackBtn.SetActive(false);
                GO_NextBtn.transform.localPosition = new Vector3(0, 120, 0);
                UL_NextBtn.text = ScriptLocalization.Get("Text.Button.Ok");
            }
            else
            {
                GO_BackBtn.SetActive(true);
                GO_NextBtn.transform.localPosition = new Vector3(150, 120, 0);
            }
        }
        
        private void SetTutorialScript(int index)
        {
            SetTurotialContent(tutorialContentsDic[index], ScriptLocalization.Get("Text.Tutorial.Battle." + index));
        }

        private void SetTurotialContent(string name, string message)
        {
            string textureName = name;
            // vs_tuto_03 and vs_tuto_04 are loaded by their plain names; every other name goes
            // through GetLocalizeTextureName first.
            if (name != "vs_tuto_03" && name != "vs_tuto_04")
            {
                textureName = ZenleTiaUtils.GetLocalizeTextureName(name);
            }

            UT_Contents.mainTexture = AssetBundleManager.instance.LoadFrom<Texture>("battle", textureName);
            UL_Message.text = message;
        }
    }
}
