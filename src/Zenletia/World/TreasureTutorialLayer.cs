/*
 * Runs a thirteen-page tutorial with Back and Next buttons. Each page shows a texture from the
 * "treasure" asset bundle and a localized message. tutorialIndex is the current page. BackTutorial
 * and NextTutorial move it, then set which buttons are visible and where the Next button sits for
 * the first, middle and last pages. Moving past the last page calls CloseTutorial. CloseTutorial
 * restores the music, marks the tutorial as seen and hides the layer with the callback passed in
 * at Initialize. Tutorial music and the close button both depend on whether the tutorial has been
 * seen before.
 */
using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Support;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.World
{
    public class TreasureTutorialLayer : LayerManager
    {
        private UITexture UT_Contents;
        private UILabel UL_Message;
        private GameObject GO_Tuto4Text;
        private GameObject GO_CloseBtn;
        private GameObject GO_BackBtn;
        private GameObject GO_NextBtn;
        private UILabel UL_NextBtn;

        /// <summary>
        /// One-based page number, valid from 1 to the dictionary's count; it is used directly as
        /// the key of tutorialContentsDic.
        /// </summary>
        private int tutorialIndex = 1;

        private System.Action CBClose = null;

        /// <summary>
        /// Maps page number to texture name; several pages share one texture, such as pages 1 to 3
        /// with treasure_tuto_01.
        /// </summary>
        private Dictionary<int, string> tutorialContentsDic = null;

        public TreasureTutorialLayer()
        {
            Dictionary<int, string> _tutorialContentsDic = new Dictionary<int, string>();
            _tutorialContentsDic.Add(1, "treasure_tuto_01");
            _tutorialContentsDic.Add(2, "treasure_tuto_01");
            _tutorialContentsDic.Add(3, "treasure_tuto_01");
            _tutorialContentsDic.Add(4, "treasure_tuto_02");
            _tutorialContentsDic.Add(5, "treasure_tuto_02");
            _tutorialContentsDic.Add(6, "treasure_tuto_03");
            _tutorialContentsDic.Add(7, "treasure_tuto_03");
            _tutorialContentsDic.Add(8, "treasure_tuto_03");
            _tutorialContentsDic.Add(9, "treasure_tuto_03");
            _tutorialContentsDic.Add(10, "treasure_tuto_04");
            _tutorialContentsDic.Add(11, "treasure_tuto_04");
            _tutorialContentsDic.Add(12, "treasure_tuto_05");
            _tutorialContentsDic.Add(13, "treasure_tuto_06");

            tutorialContentsDic = _tutorialContentsDic;
        }

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            if (param != null && param.Length > 0)
            {
                // A first parameter that is not an Action leaves CBClose null, and the layer then
                // hides without a callback.
                this.CBClose = param[0] as System.Action;
            }

            Show();
        }

        protected override void GetRefObject()
        {
            UT_Contents = this.transform.Find("Contents").GetComponent<UITexture>();
            UL_Message = this.transform.Find("Contents/Message").GetComponent<UILabel>();
            GO_Tuto4Text = this.transform.Find("Contents/Tuto4").gameObject;
            GO_CloseBtn = this.transform.Find("Top/Close").gameObject;
            GO_BackBtn = this.transform.Find("Bottom/Back").gameObject;
            GO_NextBtn = this.transform.Find("Bottom/Next").gameObject;
            UL_NextBtn = this.transform.Find("Bottom/Next/Text").GetComponent<UILabel>();
            UL_NextBtn.transform.GetComponent<I2.Loc.Localize>().Term = "Text.Button.Next";
            UL_NextBtn.transform.GetComponent<I2.Loc.Localize>().SecondaryTerm = "Font.Bold";
        }

        protected override void SetActiveStatus()
        {
            // The close button appears only for players who have already seen the tutorial, so
            // first-time viewers must page through to the end.
            GO_CloseBtn.SetActive(Zenletia.Support.ZenleTiaUtils.IsShowedTreasureTutorial());
            GO_BackBtn.SetActive(false);
        }

        private void Show()
        {
            // On the first page the Back button is hidden and Next sits centered at x 0.
            GO_NextBtn.transform.localPosition = new Vector3(0f, 120f, 0f);

            SetTutorialScript(tutorialIndex);

            PlayBGM();

            Hashtable ht = new Hashtable();
            ht.Add("direction", LayerManager.Direction.NONE);
            ht.Add("duration", 0f);
            Show(null, ht);
        }

        private void PlayBGM()
        {
            // Tutorial music plays only while the PlayerPrefs key is not 1, and StopBGM uses the
            // same test to restore the music.
            if (PlayerPrefs.GetInt("ShowedTreasureTutorial") != 1)
            {
                SoundManager.instance.PlayBGM("tutorial_bgm");
            }
        }

        private void StopBGM()
        {
            if (PlayerPrefs.GetInt("ShowedTreasureTutorial") != 1)
            {
                SoundManager.instance.RestoreBGM();
            }
        }

        private void CloseTutorial()
        {
            // StopBGM runs first, so it tests the key before SetShowedTreasureTutorial is called.
            StopBGM();
            Zenletia.Support.ZenleTiaUtils.SetShowedTreasureTutorial(true);

            SceneManager.instance.HideLayer(CBClose);
        }

        private void BackTutorial()
        {
            // There is no lower bound here; the Back button being hidden on page 1 is what keeps
            // the index from going below 1.
            tutorialIndex--;
            SetTutorialScript(tutorialIndex);

            if (tutorialIndex == 1)
            {
                GO_BackBtn.SetActive(false);
                GO_NextBtn.transform.localPosition = new Vector3(0f, 120f, 0f);
            }
            else
            {
                GO_BackBtn.SetActive(true);

                UL_NextBtn.text = ScriptLocalization.Get("Text.Button.Next");
                // With Back visible, Next moves right to x 150 so the two buttons sit side by
                // side.
                GO_NextBtn.transform.localPosition = new Vector3(150f, 120f, 0f);
            }
        }

        private void NextTutorial()
        {
            tutorialIndex++;
            // Moving past page 13 ends the tutorial instead of loading a page, which would throw
            // on the missing key.
            if (tutorialIndex > tutorialContentsDic.Count)
            {
                CloseTutorial();
                return;
            }

            SetTutorialScript(tutorialIndex);

            // On the last page Back is hidden, Next is centered again and its label changes to the
            // localized "Ok".
            if (tutorialIndex == tutorialContentsDic.Count)
            {
                GO_BackBtn.SetActive(false);
                GO_NextBtn.transform.localPosition = new Vector3(0f, 120f, 0f);
                UL_NextBtn.text = ScriptLocalization.Get("Text.Button.Ok");
            }
            else
            {
                GO_BackBtn.SetActive(true);
                GO_NextBtn.transform.localPosition = new Vector3(150f, 120f, 0f);
            }
        }

        private void SetTutorialScript(int index)
        {
            // Pages 10 and 11, both using treasure_tuto_04, also show the extra Tuto4 text object.
            if(index == 10 || index == 11)
            {
                GO_Tuto4Text.SetActive(true);
            }else
            {
                GO_Tuto4Text.SetActive(false);
            }

            // The message key is built from the page number; page 4, for example, uses
            // "Text.Tutorial.Treasure.4" with texture treasure_tuto_02.
            SetTurotialContent(tutorialContentsDic[index], ScriptLocalization.Get("Text.Tutorial.Treasure." + index.ToString()));
        }

        private void SetTurotialContent(string name, string message)
        {
            UT_Contents.mainTexture = AssetBundleManager.instance.LoadFrom<Texture>("treasure", name, true);
            UL_Message.text = message;
        }
    }
}
