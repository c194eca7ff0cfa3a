/*
 * Reveals a newly obtained spirit from a chest. The chest loops its idle clip until OpenChest
 * plays "open2" once. A Spine "sound" event during that clip plays the opening sound, and the
 * Complete handler starts ShowResult only when "open2" ends. ShowResult swaps the chest view for
 * the result view and shows the spirit passed as param[0] with its localized name; closing can
 * chain a tutorial on the first spirit event.
 */
using System;
using System.Collections;
using UnityEngine;
using Spine;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Tutorial;
using Spine.Unity;
using Zenletia.Spirit;

namespace Zenletia.Spirit
{
    public class SpiritGetResultLayer : LayerManager
    {
        GameObject spinContents;
        SkeletonAnimation spinContentsChest;
        GameObject spinContentsTouch;
        GameObject resultContents;
        GameObject resultContentsSpineContainer;
        UILabel resultContentsDescription;

        UserSpirit userSpirit;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            if (param != null && param.Length > 0)
            {
                // A missing parameter, or one that is not a UserSpirit, leaves userSpirit null,
                // yet ShowResult needs it for the Spine and the name.
                userSpirit = param[0] as UserSpirit;
            }

            Show();
        }

        protected override void GetRefObject()
        {
            Transform tr = transform;
            spinContents = tr.Find("SpinContents").gameObject;
            spinContentsChest = tr.Find("SpinContents/Chest").GetComponent<SkeletonAnimation>();
            spinContentsTouch = tr.Find("SpinContents/Touch").gameObject;
            resultContents = tr.Find("ResultContents").gameObject;
            resultContentsSpineContainer = tr.Find("ResultContents/SpineContainer").gameObject;
            resultContentsDescription = tr.Find("ResultContents/Description").GetComponent<UILabel>();
        }

        protected override void SetActiveStatus()
        {
            resultContents.SetActive(false);
        }

        void Show()
        {
            SetChest();

            Hashtable hashtable = new Hashtable();
            hashtable.Add("direction", Direction.NONE);
            hashtable.Add("duration", 0f);
            Show(null, hashtable);
        }

        void SetChest()
        {
            spinContentsChest.state.SetAnimation(0, "idle", true);
            // The handlers are added once here. Complete also fires for each idle loop, but only
            // the end of "open2" acts.
            spinContentsChest.state.Complete += ChestAnimationFinished;
            spinContentsChest.state.Event += ChestAnimationEvent;
        }

        void ChestAnimationFinished(TrackEntry trackEntry)
        {
            if (trackEntry == null)
            {
                return;
            }

            if (trackEntry.animation == null)
            {
                return;
            }

            if (trackEntry.animation.name == "open2")
            {
                ShowResult();
            }
        }

        void ChestAnimationEvent(TrackEntry trackEntry, Spine.Event spineEvent)
        {
            if (spineEvent.Data.Name == "sound")
            {
                SoundManager.instance.PlaySound("box_open", false);
            }
        }

        void OpenChest()
        {
            spinContentsTouch.SetActive(false);
            // Replacing track 0 with the non-looping "open2" ends the idle loop, and the
            // completion of "open2" drives ShowResult.
            spinContentsChest.state.SetAnimation(0, "open2", false);

            SoundManager.instance.PlaySound("box_ready", false);
        }

        void ShowResult()
        {
            // The chest is switched to a looping "open_3" even though its container is hidden on
            // the next line.
            spinContentsChest.state.SetAnimation(0, "open_3", true);

            spinContents.SetActive(false);
            resultContents.SetActive(true);

            SpiritManager.instance.AttachSpine(userSpirit, resultContentsSpineContainer);

            String spiritName = SpiritManager.instance.GetSpiritName(userSpirit.id);
            // The localized text is used as a format string, with the spirit name as its argument.
            resultContentsDescription.text = String.Format(ScriptLocalization.Get("Text.Spirit.SpiritSpin.Reward.Description"), spiritName);
        }

        /// <summary>
        /// On the first spirit event, the tutorial pages are opened from the callback passed to
        /// HideLayer.
        /// </summary>
        void Close()
        {
            if (SpiritManager.instance.isFirstSpiritEvent == false)
            {
                SceneManager.instance.HideLayer();
            }
            else
            {
                SceneManager.instance.HideLayer(() =>
                    {
                        ZenleTiaUtils.ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType.SPIRIT);
                    }
                );
            }
        }
    }
}
