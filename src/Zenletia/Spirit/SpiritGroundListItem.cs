/*
 * Drives one cell of the background picker grid. The layer calls an UpdateListItem overload to
 * store an owned background, a for-sale product or neither. UpdateStatus then picks the frame
 * sprite, the ground texture and the single control to show. The change and purchase methods pass
 * the stored data to the callbacks the layer assigned.
 */
using System;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Spirit
{
    public class SpiritGroundListItem : MonoBehaviour
    {
        /// <summary>
        /// After any UpdateListItem call, at most one of these two is non-null. The layer finds the
        /// equipped cell and the for-sale cell by searching on these properties.
        /// </summary>
        public UserSpiritBackground userSpiritBackground { get; private set; }
        public Product product { get; private set; }
        
        private UISprite backgroundImage;                             /// 背景用画像コンポーネント
        private UITexture groundImage;                                /// 背景画像コンポーネント
        private GameObject equipLabel;                                /// 装備中ラベル
        private GameObject changeButton;                              /// 変更ボタン
        private GameObject purchaseButton;                            /// 購入ボタン

        /// <summary>
        /// Set by the layer and left unset on empty filler cells, so pressing an empty cell does
        /// nothing.
        /// </summary>
        public Action<UserSpiritBackground> OnChangeGround;
        public Action<Product> OnPurchaseGround;

        /// <summary>
        /// EMPTY has no case of its own in UpdateStatus; it falls to the default branch.
        /// </summary>
        public enum Status
        {
            MY_LIST,
            EQUIP,
            NO_PURCHASE,
            EMPTY,
        }

        /// <summary>
        /// The layer activates each cloned cell before updating it, which runs Awake first. These
        /// lookups are therefore done before the first UpdateListItem call.
        /// </summary>
        void Awake()
        {
            Transform transform = this.gameObject.transform;

            backgroundImage = transform.Find("Background").GetComponent<UISprite>();
            groundImage = transform.Find("Ground").GetComponent<UITexture>();
            equipLabel = transform.Find("Equip").gameObject;
            changeButton = transform.Find("Change").gameObject;
            purchaseButton = transform.Find("Purchase").gameObject;
        }

        /// 背景一覧アイテムの更新（保有中）
        public void UpdateListItem(UserSpiritBackground userSpiritBackground, Status status)
        {
            this.userSpiritBackground = userSpiritBackground;
            // Clearing product stops a bought cell from being found again as a for-sale cell.
            this.product = null;

            UpdateStatus(status);
        }

        /// 背景一覧アイテムの更新（未保有）
        public void UpdateListItem(Product product, Status status)
        {
            this.userSpiritBackground = null;
            this.product = product;

            UpdateStatus(status);
        }

        /// 背景一覧アイテムの更新（空）
        public void UpdateListItem(Status status)
        {
            this.userSpiritBackground = null;
            this.product = null;

            UpdateStatus(status);
        }

        /// ステータスを更新
        private void UpdateStatus(Status status)
        {
            // All three controls are hidden first, so each status turns on at most one of them.
            equipLabel.SetActive(false);
            changeButton.SetActive(false);
            purchaseButton.SetActive(false);

            switch (status)
            {
                case Status.MY_LIST:
                    {
                        backgroundImage.spriteName = "bgchange_bg_list_1";

                        if (userSpiritBackground != null)
                        {
                            groundImage.gameObject.SetActive(true);
                            // The color and alpha are reset because a cell dimmed as for-sale can
                            // become owned after a purchase and is reused.
                            groundImage.mainTexture = SpiritManager.instance.GetGroundTexture(userSpiritBackground.id);
                            groundImage.color = Color.white;
                            groundImage.alpha = 1;

                            changeButton.SetActive(true);
                        }
                        break;
                    }
                case Status.EQUIP:
                    {
                        backgroundImage.spriteName = "bgchange_bg_list_0";

                        if (userSpiritBackground != null)
                        {
                            groundImage.gameObject.SetActive(true);
                            groundImage.mainTexture = SpiritManager.instance.GetGroundTexture(userSpiritBackground.id);
                            groundImage.color = Color.white;
                            groundImage.alpha = 1;
                            
                            equipLabel.SetActive(true);
                        }
                        break;
                    }
                case Status.NO_PURCHASE:
                    {
                        backgroundImage.spriteName = "bgchange_bg_list_1";

                        if (product != null)
                        {
                            groundImage.gameObject.SetActive(true);
                            groundImage.mainTexture = SpiritManager.instance.GetGroundTexture(product.targetId);
                            // Unowned grounds are drawn tinted black at half alpha, and only the
                            // purchase button is shown.
                            groundImage.color = Color.black;
                            groundImage.alpha = 0.5f;

                            purchaseButton.SetActive(true);
                        }
                        break;
                    }
                default:
                    {
                        backgroundImage.spriteName = "bgchange_bg_list_2";

                        // Empty cells show only the frame sprite.
                        groundImage.gameObject.SetActive(false);
                        break;
                    }
            }
        }

        /// 背景の変更
        private void ChangeGround()
        {
            // Sends the stored owned background to the layer; nothing happens if no callback is
            // set.
            if (OnChangeGround != null)
            {
                OnChangeGround(userSpiritBackground);
            }
        }

        /// 背景の購入
        private void PurchaseGround()
        {
            // Sends the stored product to the layer's purchase flow; only for-sale cells get this
            // callback.
            if (OnPurchaseGround != null)
            {
                OnPurchaseGround(product);
            }
        }
    }
}
