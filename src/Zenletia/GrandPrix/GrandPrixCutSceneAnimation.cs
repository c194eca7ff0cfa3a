/*
 * Plays a scripted first-visit intro over the grand prix map and then hides itself. Awake caches
 * the dim, the master and NPC bubbles and the three NPC objects under this transform, plus the
 * world map panel and the main record panel looked up through SceneManager. ShowCutScene activates
 * the object and starts Show, which dims the screen, blocks touch and awaits eight steps strictly
 * in order before restoring touch and deactivating. The steps share the two comment bubbles,
 * swapping their label text from localization keys, and the third step scrolls the world panel
 * down and back up.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.GrandPrix
{ 
	public class GrandPrixCutSceneAnimation : MonoBehaviour
	{
        /// <summary>
        /// Each field is resolved once in Awake by a fixed child path, so the steps assume Awake
        /// has run and that every path exists in the prefab.
        /// </summary>
        private GameObject dim;
        private GameObject worldPanel;
        private GameObject master;
        private GameObject masterComment;
        private UILabel masterCommentText;
        private GameObject npc1;
        private GameObject npc2;
        private GameObject npc3;
        private GameObject npcComment;
        private UILabel npcCommentText;
        private GameObject mainRecord;

        private void Awake()
        {
            Transform root = transform;
            dim = root.Find("Dim").gameObject;
            // These two are scene objects found through SceneManager rather than children of this
            // cutscene, so the steps below move and restyle objects that this component does not
            // own.
            worldPanel = SceneManager.instance.FindGameObject("WorldMap/WorldPanel");
            master = root.Find("Master").gameObject;
            masterComment = root.Find("Master/Comment").gameObject;
            masterCommentText = root.Find("Master/Comment/Text").GetComponent<UILabel>();
            npc1 = root.Find("Npc/CutSceneNpc1").gameObject;
            npc2 = root.Find("Npc/CutSceneNpc2").gameObject;
            npc3 = root.Find("Npc/CutSceneNpc3").gameObject;
            npcComment = root.Find("Npc/Comment").gameObject;
            npcCommentText = root.Find("Npc/Comment/Text").GetComponent<UILabel>();
            mainRecord = SceneManager.instance.FindGameObject("Menu/Top/MainRecord");
        }

        public void ShowCutScene()
        {
            // The object is activated first because Unity refuses to start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(Show());
        }

        private IEnumerator Show()
        {
            dim.SetActive(true);
            // Touch stays disabled for the whole sequence and is only turned back on after
            // CutScene8 has finished.
            SceneManager.instance.DisableTouchScreen();

            // Yielding on StartCoroutine suspends Show until that step's coroutine completes,
            // which keeps the eight steps sequential.
            yield return StartCoroutine(CutScene1());

            yield return StartCoroutine(CutScene2());

            yield return StartCoroutine(CutScene3());

            yield return StartCoroutine(CutScene4());

            yield return StartCoroutine(CutScene5());

            yield return StartCoroutine(CutScene6());

            yield return StartCoroutine(CutScene7());

            yield return StartCoroutine(CutScene8());

            SceneManager.instance.EnableTouchScreen();
            gameObject.SetActive(false);
        }

        private IEnumerator CutScene1()
        {
            // The label text is not set here, so this first bubble shows whatever text the master
            // label already holds; CutScene3 replaces it.
            masterComment.SetActive(true);
            yield return new WaitForSeconds(2.0f);
        }

        private IEnumerator CutScene2()
        {
            // Depth 101 makes the record panel draw above panels of lower depth while it blinks
            // off and on twice at 0.1 s intervals, then holds for 1.5 s.
            mainRecord.GetComponent<UIPanel>().depth = 101;
            yield return new WaitForSeconds(0.1f);

            mainRecord.SetActive(false);
            yield return new WaitForSeconds(0.1f);

            mainRecord.SetActive(true);
            yield return new WaitForSeconds(0.1f);

            mainRecord.SetActive(false);
            yield return new WaitForSeconds(0.1f);

            mainRecord.SetActive(true);

            yield return new WaitForSeconds(1.5f);
        }

        private IEnumerator CutScene3()
        {
            // Drops the record panel back to depth 5 after the blink step has highlighted it.
            mainRecord.GetComponent<UIPanel>().depth = 5;
            masterCommentText.text = ScriptLocalization.Get("Text.GrandPrix.CutScene.MasterComment2");
            // Each tick scrolls the map 40 units downward and waits 0.015 s, so the scroll speed
            // depends on the wait rather than on frame rate.
            float speed = -40.0f;
            while (true)
            {
                if (worldPanel.transform.localPosition.y <= -1120)
                {
                    // Once past -1120 the panel is nudged to land exactly at -1070; for example at
                    // y = -1140 it moves by -1070 - (-1140) = +70.
                    worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -1070 - worldPanel.transform.localPosition.y));
                    break;
                }

                worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, speed));

                yield return new WaitForSeconds(0.015f);
            }

            // Lifting the dim for 1.5 s lets the scrolled-to part of the map show through before
            // the dim returns.
            dim.SetActive(false);
            yield return new WaitForSeconds(1.5f);
            dim.SetActive(true);

            speed = 40.0f;
            while (true)
            {
                if (worldPanel.transform.localPosition.y >= 0)
                {
                    // The upward scroll can overshoot 0 by up to one 40-unit step, so the position
                    // is snapped back to the origin.
                    worldPanel.transform.localPosition = new Vector3(0, 0, 0);
                    break;
                }

                worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, speed));
                yield return new WaitForSeconds(0.015f);
            }

            yield return new WaitForSeconds(1.0f);
        }

        private IEnumerator CutScene4()
        {
            bool isCallback = false;

            masterComment.gameObject.SetActive(false);
            npc1.SetActive(true);
            // The NPC label text is not set in this step, so the bubble shows the label's existing
            // text until CutScene5 replaces it.
            npcComment.gameObject.SetActive(true);
            // A time scale of 0.7 plays the Spine animation at 70 % speed, so the NPC stays on
            // screen longer; npc3 uses 0.6.
            npc1.GetComponent<SkeletonAnimation>().state.TimeScale = 0.7f;
            // The handler only reacts to the track named "animation"; when it completes it hides
            // the NPC and bubble and flips the captured flag that the loop below polls each frame.
            npc1.GetComponent<SkeletonAnimation>().state.Complete += delegate (Spine.TrackEntry trackEntry)
            {
                if (trackEntry.animation.name == "animation")
                {
                    npc1.SetActive(false);
                    npcComment.gameObject.SetActive(false);
                    isCallback = true;
                }
            };

            // Yielding null re-checks the flag once per frame until the Spine completion handler
            // sets it.
            while (!isCallback)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator CutScene5()
        {
            bool isCallback = false;

            npc2.SetActive(true);
            npcComment.gameObject.SetActive(true);
            npcCommentText.text = ScriptLocalization.Get("Text.GrandPrix.CutScene.Npc2Comment");
            npc2.GetComponent<SkeletonAnimation>().state.TimeScale = 0.7f;
            npc2.GetComponent<SkeletonAnimation>().state.Complete += delegate (Spine.TrackEntry trackEntry)
            {
                if (trackEntry.animation.name == "animation")
                {
                    npc2.SetActive(false);
                    npcComment.gameObject.SetActive(false);
                    isCallback = true;
                }
            };
            while (!isCallback)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator CutScene6()
        {
            bool isCallback = false;

            npc3.SetActive(true);
            npcComment.gameObject.SetActive(true);
            npcCommentText.text = ScriptLocalization.Get("Text.GrandPrix.CutScene.Npc3Comment");
            npc3.GetComponent<SkeletonAnimation>().state.TimeScale = 0.6f;
            npc3.GetComponent<SkeletonAnimation>().state.Complete += delegate (Spine.TrackEntry trackEntry)
            {
                if (trackEntry.animation.name == "animation")
                {
                    npc3.SetActive(false);
                    npcComment.gameObject.SetActive(false);
                    isCallback = true;
                }
            };

            while (!isCallback)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator CutScene7()
        {
            // The master bubble was hidden at the start of CutScene4, so it is shown again before
            // its text changes.
            masterComment.SetActive(true);
            masterCommentText.text = ScriptLocalization.Get("Text.GrandPrix.CutScene.MasterComment3");
            yield return new WaitForSeconds(3.0f);
        }

        private IEnumerator CutScene8()
        {
            masterCommentText.text = ScriptLocalization.Get("Text.GrandPrix.CutScene.MasterComment4");
            yield return new WaitForSeconds(2.0f);
        }

        private void Close()
        {
            master.SetActive(false);
        }
    }
}
