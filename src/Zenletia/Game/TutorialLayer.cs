/*
 * Shows a paged tutorial for a TutorialType from the children of "Type/<type name>". Pages are
 * child objects named "1", "2" and so on, starting at index 1. ShowPage looks up the current,
 * previous and next pages and chooses which of Prev, Next and Ok appear. Prev and Next move by one
 * page. Close stops the tutorial music, runs the caller's callback and destroys the layer.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Game
{
    public class TutorialLayer : MonoBehaviour
    {
        /// <summary>
        /// Page numbers are 1-based, so page "0" never exists and the first page never shows Prev.
        /// </summary>
        private int index = 1;

        private Action callback;

        private TutorialType tutorialType;
        private GameObject type;

        private GameObject currentPage;
        private GameObject prevPage;
        private GameObject nextPage;

        private GameObject prevButton;
        private GameObject nextButton;
        private GameObject okButton;

        /// <summary>
        /// Scratch reference reused by the three page lookups in ShowPage.
        /// </summary>
        private Transform t;

        /// <summary>
        /// The type object and the button references must be set before ShowPage, which reads all
        /// of them.
        /// </summary>
        public void ShowTutorial(TutorialType tutorialType, Action action)
        {
            this.callback = action;
            this.tutorialType = tutorialType;
            this.type = base.transform.Find("Type/" + tutorialType.ToString()).gameObject;
            this.type.SetActive(true);
            this.prevButton = base.transform.Find("Button/Prev").gameObject;
            this.nextButton = base.transform.Find("Button/Next").gameObject;
            this.okButton = base.transform.Find("Button/Ok").gameObject;
            this.ShowPage();
            this.PlayEffect();
        }

        /// <summary>
        /// Only the current page is activated; pages the player leaves are turned off in Prev and
        /// Next. The previous and next pages are only looked up to decide which buttons appear.
        /// </summary>
        private void ShowPage()
        {
            this.currentPage = null;
            this.prevPage = null;
            this.nextPage = null;
            this.t = this.type.transform.Find(this.index.ToString());
            if (this.t != null)
            {
                this.currentPage = this.t.gameObject;
                this.currentPage.SetActive(true);
            }
            this.t = this.type.transform.Find((this.index - 1).ToString());
            if (this.t != null)
            {
                this.prevPage = this.t.gameObject;
            }
            this.t = this.type.transform.Find((this.index + 1).ToString());
            if (this.t != null)
            {
                this.nextPage = this.t.gameObject;
            }
            this.ShowButton();
            this.ResizeImage();
        }

        /// <summary>
        /// A single page shows only Ok, moved to x = 0. Otherwise Prev appears whenever a previous
        /// page exists, and Next or, on the last page, Ok. For pages 1 to 3: page 1 shows Next,
        /// page 2 shows Prev and Next, page 3 shows Prev and Ok.
        /// </summary>
        private void ShowButton()
        {
            this.prevButton.SetActive(false);
            this.nextButton.SetActive(false);
            this.okButton.SetActive(false);
            if (this.prevPage == null && this.nextPage == null)
            {
                this.okButton.transform.localPosition = new Vector3(0f, this.okButton.transform.localPosition.y, 0f);
                this.okButton.SetActive(true);
                return;
            }
            if (this.prevPage != null)
            {
                this.prevButton.SetActive(true);
            }
            if (this.nextPage != null)
            {
                this.nextButton.SetActive(true);
                return;
            }
            this.okButton.SetActive(true);
        }

        private void Prev()
        {
            if (this.prevPage != null)
            {
                // The current page is hidden before the index changes, since ShowPage activates
                // only the new page.
                this.currentPage.SetActive(false);
                this.index--;
                this.ShowPage();
            }
        }

        private void Next()
        {
            if (this.nextPage != null)
            {
                this.currentPage.SetActive(false);
                this.index++;
                this.ShowPage();
            }
        }

        /// <summary>
        /// The callback runs after the layer is deactivated. Object.Destroy removes the object only
        /// at the end of the frame, so the callback still runs on a live component.
        /// </summary>
        private void Close()
        {
            SoundManager.instance.StopSound("tutorial_bgm");
            base.gameObject.SetActive(false);
            if (this.callback != null)
            {
                this.callback();
            }
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// The title is scaled to 1.2 for five block tutorial types; the others keep their size.
        /// </summary>
        private void ResizeImage()
        {
            switch (this.tutorialType)
            {
                case TutorialType.TUTU_BLOCK:
                case TutorialType.OCTOPUS_BLOCK:
                case TutorialType.DESTINY_BLOCK:
                case TutorialType.MOLE_BLOCK:
                case TutorialType.FIRE_CRACKER_BLOCK:
                    this.type.transform.Find("Top/Title").transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                    break;
                default:
                    break;
            }            
        }

        private void PlayEffect()
        {
            StartCoroutine(this.BlockEffect());
            SoundManager.instance.AddSoundAudioPool("tutorial_bgm");
            SoundManager.instance.PlaySound("tutorial_bgm", true);
        }

        /// <summary>
        /// After 0.8 seconds, the block icon is shown for the block tutorial types listed; other
        /// types show no icon.
        /// </summary>
        private IEnumerator BlockEffect()
        {
            yield return new WaitForSeconds(0.8f);
            switch (this.tutorialType)
            {
                case TutorialType.TUTU_BLOCK:
                case TutorialType.OCTOPUS_BLOCK:
                case TutorialType.DESTINY_BLOCK:
                case TutorialType.MOLE_BLOCK:
                case TutorialType.FIRE_CRACKER_BLOCK:
                case TutorialType.RUNAWAY_TUTU_BLOCK:
                case TutorialType.JELLY_BLOCK:
                case TutorialType.GEAR_BLOCK:
                case TutorialType.EXCLAMATION_MARK_BLOCK:
                    this.type.transform.Find("Top/Icon/Block").gameObject.SetActive(true);
                    break;
            }

            yield break;
        }

        public void ShakeLayer()
        {
            base.GetComponent<TweenScale>().PlayForward();
        }
    }
}
