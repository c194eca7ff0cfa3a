/*
 * Drives one cell of the spirit list. An UpdateListItem overload stores the owned spirit, the
 * spirit data or neither. UpdateStatus records the status and sets the frame sprite, spirit image,
 * level label and experience bar. Selecting a non-empty cell opens SpiritInfoLayer with this
 * cell's data and a callback that leads back to OnChangeSpirit, so a change made in the popup is
 * reported by this cell.
 */
using System;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Spirit
{
    public class SpiritListItem : MonoBehaviour
    {
        /// <summary>
        /// Public so that owners of the cell can read its owned spirit. spirit stays private and is
        /// only passed on to the info popup.
        /// </summary>
        public UserSpirit userSpirit { get; private set; }
        private Zenletia.Model.Spirit spirit;

        private UISprite backgroundImage;                             /// 背景用画像コンポーネント
        private UITexture spiritImage;                                /// 精霊用画像コンポーネント
        private UILabel spiritLevelLabel;                             /// 精霊Lvラベル
        private UIProgressBar expBarProgressbar;                      /// 経験値バープログレスバー
        /// <summary>
        /// Saved by UpdateStatus so that ShowSpiritInfo can skip empty cells and tell the popup
        /// which marker to show.
        /// </summary>
        private Status status;

        public Action<UserSpirit> OnChangeSpirit;

        public enum Status
        {
            MY_LIST,
            EQUIP,
            NO_PURCHASE,
            EMPTY,
        }

        void Awake()
        {
            Transform transform = this.gameObject.transform;

            backgroundImage = transform.Find("Background").GetComponent<UISprite>();
            spiritImage = transform.Find("Spirit").GetComponent<UITexture>();
            spiritLevelLabel = transform.Find("Level").GetComponent<UILabel>();
            expBarProgressbar = transform.Find("ExpBar").GetComponent<UIProgressBar>();
        }

        /// 精霊リストアイテムの更新（所有中精霊/未保有）
        public void UpdateListItem(Zenletia.Model.Spirit spirit, UserSpirit userSpirit, Status status)
        {
            this.userSpirit = userSpirit;
            this.spirit = spirit;
            UpdateStatus(status);
        }

        /// 精霊リストアイテムの更新（未保有）
        public void UpdateListItem(Zenletia.Model.Spirit spirit, Status status)
        {
            this.userSpirit = null;
            this.spirit = spirit;
            UpdateStatus(status);
        }

        /// 精霊リストアイテムの更新（所有中精霊）
        public void UpdateListItem(UserSpirit userSpirit, Status status)
        {
            // Leaves spirit as it was, so an earlier spirit value still reaches the info popup.
            this.userSpirit = userSpirit;
            UpdateStatus(status);
        }

        /// 精霊リストアイテムの更新（空）
        public void UpdateListItem(Status status)
        {
            this.userSpirit = null;
            this.spirit = null;
            UpdateStatus(status);
        }

        /// ステータスを更新
        private void UpdateStatus(Status status)
        {
            // Stored before the switch, so the status is kept even when no data is present.
            this.status = status;

            switch (status)
            {
                case Status.MY_LIST:
                    {
                        // MY_LIST and EQUIP differ only in the frame sprite. Both show the image
                        // at the spirit's current level, the LV label, and the experience ratio
                        // from the spirit manager.
                        backgroundImage.spriteName = "spiritbook_cha_list_1";

                        if (userSpirit != null)
                        {
                            spiritImage.gameObject.SetActive(true);
                            spiritImage.mainTexture = SpiritManager.instance.GetSpiritTexture(userSpirit.id, userSpirit.level, false);

                            spiritLevelLabel.gameObject.SetActive(true);
                            spiritLevelLabel.text = string.Format("LV {0}", userSpirit.level);

                            expBarProgressbar.gameObject.SetActive(true);
                            expBarProgressbar.value = SpiritManager.instance.GetSpiritExpRatio(userSpirit);
                        }
                        break;
                    }
                case Status.EQUIP:
                    {
                        backgroundImage.spriteName = "spiritbook_cha_list_0";

                        if (userSpirit != null)
                        {
                            spiritImage.gameObject.SetActive(true);
                            spiritImage.mainTexture = SpiritManager.instance.GetSpiritTexture(userSpirit.id, userSpirit.level, false);

                            spiritLevelLabel.gameObject.SetActive(true);
                            spiritLevelLabel.text = string.Format("LV {0}", userSpirit.level);

                            expBarProgressbar.gameObject.SetActive(true);
                            expBarProgressbar.value = SpiritManager.instance.GetSpiritExpRatio(userSpirit);
                        }
                        break;
                    }
                case Status.NO_PURCHASE:
                    {
                        backgroundImage.spriteName = "spiritbook_cha_list_1";
                        
                        if (spirit != null)
                        {
                            spiritImage.gameObject.SetActive(true);
                            // Unowned spirits show their image at the maximum level with the true
                            // flag, and no level or experience.
                            spiritImage.mainTexture = SpiritManager.instance.GetSpiritTexture(spirit.id, spirit.maxLevel, true);

                            spiritLevelLabel.gameObject.SetActive(false);
                            expBarProgressbar.gameObject.SetActive(false);
                        }
                        break;
                    }
                default:
                    {
                        // EMPTY and any other value hide the image, the label and the bar.
                        backgroundImage.spriteName = "spiritbook_cha_list_2";

                        spiritImage.gameObject.SetActive(false);
                        spiritLevelLabel.gameObject.SetActive(false);
                        expBarProgressbar.gameObject.SetActive(false);

                        break;
                    }
            }
        }

        /// 精霊の情報を表示する
        private void ShowSpiritInfo()
        {
            // Empty cells open nothing.
            if (status != Status.EMPTY)
            {
                // The array order must match SpiritInfoLayer.Initialize: owned spirit, spirit
                // data, status, then the change callback. The status is boxed here and unboxed
                // there.
                SceneManager.instance.ShowLayer("SpiritInfoLayer", SceneManager.HidePrevLayerType.NONE, new object[] { userSpirit, spirit, status, new Action(() =>
                {
                    ChangeSpirit();
                })});
            }
        }

        /// 精霊の変更
        private void ChangeSpirit()
        {
            // Reports this cell's owned spirit, which is null for unowned cells. Nothing happens
            // if no handler is set.
            if (OnChangeSpirit != null)
            {
                OnChangeSpirit(userSpirit);
            }
        }
    }
}
