/*
 * Shows the spirit reward screen. It asks the server to grant the reward, clears SpiritManager's
 * present flag and stores the reward goods, then shows an idle chest and the active spirit with
 * its reward line. OpenBox plays the chest's open2 animation, and the Spine Complete handler
 * reacts only to open2 by playing open_3 and invoking Close 0.5 seconds later. Close opens
 * ItemResultLayer with the goods and a callback that refreshes the menu's spirit bubble and
 * returns to SpiritMainLayer.
 */
using System;
using HTTP;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using Zenletia.Menu;

namespace Zenletia.Spirit
{
    public class SpiritRewardLayer : LayerManager
    {
        #region instance field

        ////////////////////////////////////////////////////////////
        // refObj refObj refObj

        UIPanel rootPanel;
        Spine.Unity.SkeletonAnimation chest;
        GameObject touch;
        GameObject spiritSpineContainer;
        UILabel spiritWord;

        // variable

        private RewardGoods rewardGoods;

        #endregion

        #region instance method

        /// <summary>
        /// Delay in seconds between playing open_3 and calling Close.
        /// </summary>
        private const float NOT_RECEIVED_REWARD_BOX_TIME_SCALE = 0.5f;
        /// <summary>
        /// Must match the Spine animation name; OpenBox plays it and ChestAnimationFinished
        /// compares against it.
        /// </summary>
        private const string ANIM_KEY_OPEN = "open2";

        // initialize
        public override void Initialize(object[] param = null)
        {
            base.Initialize(param);

            Show();
        }

        /// <summary>
        /// ref　初期化
        /// </summary>
        protected override void GetRefObject()
        {
            // The local variable hides Component.transform, hence base.transform on the right.
            Transform transform = base.transform;

            chest = transform.Find("Chest").GetComponent<Spine.Unity.SkeletonAnimation>();
            touch = transform.Find("Touch").gameObject;
            spiritSpineContainer = transform.Find("SpiritSpineContainer").gameObject;
            spiritWord = transform.Find("SpiritSpineContainer/Word/Text").GetComponent<UILabel>();
        }

        /// <summary>
        /// 　activeきりかえ
        /// </summary>
        protected override void SetActiveStatus()
        { }

        /// <summary>
        /// 表示
        /// </summary>
        private void Show()
        {
            RequestSpiritReward(() =>
            {
                SetChest();

                SetSpirit();

                Show(null, null);
            });
        }

        private void RequestSpiritReward(Action callbackFunc = null)
        {
			ApiRequest.SpiritGiveReward ().Call(delegate(Result result) {
				// The present flag is cleared only when the server grants the reward.
				SingletonGameobject<SpiritManager>.instance.isExistSpiritPresent = false;
				rewardGoods = result.rewardGoods;

				if (callbackFunc != null) {
					callbackFunc();
				}
			}, delegate(ApiErrorType errorType) {
				TLog.Log(errorType.ToString());
				// On error the message is logged and Close runs without the Show callback, so the
				// chest and spirit are never set up.
				Close ();
			});
        }

        /// <summary>
        /// 宝箱設定
        /// </summary>
        private void SetChest()
        {
            // The looping idle also raises Complete on each loop, which is why the handler filters
            // by animation name.
            chest.state.SetAnimation(0, "idle", true);

            // animation finished event
            chest.state.Complete += ChestAnimationFinished;
        }

        /// <summary>
        /// 宝箱animation finished event.
        /// </summary>
        private void ChestAnimationFinished(Spine.TrackEntry trackEntry)
        {
            if (trackEntry == null)
            {
                return;
            }

            if (trackEntry.animation == null)
            {
                return;
            }
            // Only the completion of open2 moves on; idle loops and open_3 completions are
            // ignored.
            if (trackEntry.animation.name == ANIM_KEY_OPEN)
            {
                ShowResult();
            }
        }

        /// <summary>
        /// スピリット設定
        /// </summary>
        private void SetSpirit()
        {
            SingletonGameobject<SpiritManager>.instance.AttachSpine(SingletonGameobject<SpiritManager>.instance.userActiveSpirit, spiritSpineContainer);

            // For example, spirit id 3 uses the key Text.Spirit.Item.3.Word.Reward.
            spiritWord.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Word.Reward", SingletonGameobject<SpiritManager>.instance.userActiveSpirit.id));
        }

        /// <summary>
        /// 宝箱を開ける
        /// </summary>
        private void OpenBox()
        {
            // Hides the touch area so the chest can't be opened twice.
            touch.SetActive(false);

            chest.state.SetAnimation(0, ANIM_KEY_OPEN, false);
            SoundManager.instance.PlaySound("box_ready");
        }

        /// <summary>
        /// 結果を表示
        /// </summary>
        private void ShowResult()
        {
            chest.state.SetAnimation(0, "open_3", false);
            // Invoke calls Close by name after 0.5 s, without waiting for open_3 to finish.
            Invoke("Close", NOT_RECEIVED_REWARD_BOX_TIME_SCALE);
        }

        /// <summary>
        /// 終了
        /// </summary>
        private void Close()
        {
            // Passed to ItemResultLayer as its second parameter, alongside the reward goods; it
            // refreshes the menu's spirit bubble when a MenuManager exists, then shows
            // SpiritMainLayer.
            Action closeLayerCallback = () => 
            {
                if (MenuManager.instance != null)
                {
                    MenuManager.instance.UpdateUpdateSpiritMenuSpiritBubble();
                }
                SceneManager.instance.ShowLayer("SpiritMainLayer", SceneManager.HidePrevLayerType.ONE);
            };

            SceneManager.instance.ShowLayer("ItemResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { rewardGoods, closeLayerCallback });
        }

        #endregion
    }
}
