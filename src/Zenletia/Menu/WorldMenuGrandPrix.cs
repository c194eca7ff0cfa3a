/*
 * Runs the grand prix world button. SetWorldMenu copies the grand prix seconds from the Result
 * into the base countdown. A click blocks touch, re-enables the click effect and plays the intro
 * sound; 1.2 seconds later it loads the GrandPrix scene, or opens GrandPrixJoinLayer if the player
 * has not joined.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Menu
{
    public class WorldMenuGrandPrix : WorldMenuBase
    {
        public GameObject clickEffect;
        public GameObject grandPrixJoinLimit;

        private bool isShowGrandPrixJoin = false;

        protected override void SetWorldMenu()
        {
            if (result.grandPrix.remainSeconds > 0)
            {
                remainTime = result.grandPrix.remainSeconds;
                StartRemainTimeTimer();
            }
        }

        private void GoToGrandPrix()
        {
            SceneManager.instance.DisableTouchScreen().ChangeDimDepth(1);

            if (clickEffect != null)
            {
                // Switching an active effect off first means every click re-enables it, rather
                // than leaving an already active effect as it is.
                if (clickEffect.activeSelf)
                    clickEffect.SetActive(false);
                clickEffect.SetActive(true);
            }

            SoundManager.instance.PlaySound("intro_start", false);
            Invoke("MoveToGrandPrix", 1.2f);
        }

        private void MoveToGrandPrix()
        {
            if (SharedData.instance.isGrandPrixJoined)
            {
                SceneManager.instance.GoToScene("GrandPrix");
            }
            else
            {
                // The click effect object is handed to the join layer as its argument.
                SceneManager.instance.ShowLayer("GrandPrixJoinLayer", SceneManager.HidePrevLayerType.ONE, new object[] { clickEffect });
            }
        }

        private IEnumerator CloseGrandPrixJoinLimit()
        {
            yield return new UnityEngine.WaitForSeconds(5f);
            grandPrixJoinLimit.SetActive(false);
            isShowGrandPrixJoin = false;
        }

        protected override void OnClick()
        {
            GoToGrandPrix();
        }
    }
}
