/*
 * Shows the spirit background picker. It fetches the user's owned backgrounds and the purchasable
 * products from the server, merges them into one id list, and fills an NGUI grid with one cell per
 * entry plus trailing empty slots. Show sets the order: request the data, build the merged list,
 * attach the preview model, build the grid, then make the layer visible. spiritGroundListTemp
 * holds the display order; sorting, the count label and the in-place refresh all read it, and the
 * refresh writes to spiritGroundListItems by the same index. Equipping or buying through a cell
 * calls back into this layer, which talks to the server, updates the cells and the spirit manager,
 * and notifies onChangeGround listeners.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.UI;
using UnityEngine;

namespace Zenletia.Spirit
{
    public class SpiritGroundLayer : LayerManager
    {
        /// <summary>
        /// Preview model attached in InitSpiritBaseModel. Its SetGround is subscribed to
        /// onChangeGround so the preview follows equip changes.
        /// </summary>
        private SpiritBaseModel spiritBaseModel;
        private UIScrollView spiritGroundList;                            /// 精霊一覧スクロールビュー
        private UIGrid spiritGroundListGrid;                              /// 精霊一覧グリッド
        private GameObject spiritGroundListItemPrefab;                    /// 精霊リストアイテムプレハブ
        /// <summary>
        /// Holds one entry per owned or for-sale cell, in creation order. Empty filler cells are
        /// not added, so ChangeGround and PurchaseGround only search real cells.
        /// </summary>
        private List<SpiritGroundListItem> spiritGroundListItems = new List<SpiritGroundListItem>();
        private GameObject spiritGroundListSortNewOn;                     /// 精霊ソートボタン（New）オン
        private GameObject spiritGroundListSortNewOff;                    /// 精霊ソートボタン（New）オフ
        private GameObject spiritGroundListSortOwnedOn;                   /// 精霊ソートボタン（Owned）オン
        private GameObject spiritGroundListSortOwnedOff;                  /// 精霊ソートボタン（Owned）オフ
        private UILabel spiritGroundListCount;                            /// 精霊一覧カウント
        /// <summary>
        /// Set from the list response. PurchaseGround appends bought backgrounds here, so later
        /// lookups treat them as owned without fetching again.
        /// </summary>
        private List<UserSpiritBackground> userSpiritBackgrounds;
        private List<Product> products;
        /// <summary>
        /// Display order of background ids. Each entry is a SpiritBackground with only its id set,
        /// built from owned backgrounds plus unowned products and reordered by the sort methods.
        /// </summary>
        private List<SpiritBackground> spiritGroundListTemp = new List<SpiritBackground>();

        /// <summary>
        /// Comes from the first Initialize parameter. InitGroundList builds no cells when it is
        /// null.
        /// </summary>
        private SpiritMainLayer spiritMainLayer;
        /// <summary>
        /// Raised after the server accepts an equip change, with the background the user picked.
        /// </summary>
        public Action<UserSpiritBackground> onChangeGround;

        public SpiritGroundLayer() {}

        public override void Initialize(object [] param)
        {
            base.Initialize(param);

            // Parameters are optional. Anything other than a SpiritMainLayer in slot 0 leaves the
            // field null through the as cast.
            if (param != null && param.Length > 0) {
                if (param[0] != null) {
                    spiritMainLayer = param[0] as SpiritMainLayer;
                }
            }
            Show();
        }

        override protected void GetRefObject()
        {
            Transform transform = this.transform;
            spiritGroundList = transform.Find("Contents/SpiritList/Scroll").GetComponent<UIScrollView>();
            spiritGroundListGrid = transform.Find("Contents/SpiritList/Scroll/Grid").GetComponent<UIGrid>();
            spiritGroundListItemPrefab = transform.Find("Contents/SpiritList/Scroll/SpiritGroundListItem").gameObject;
            spiritGroundListSortNewOn = transform.Find("Contents/SpiritList/Sort/New/On").gameObject;
            spiritGroundListSortNewOff = transform.Find("Contents/SpiritList/Sort/New/Off").gameObject;
            spiritGroundListSortOwnedOn = transform.Find("Contents/SpiritList/Sort/Owned/On").gameObject;
            spiritGroundListSortOwnedOff = transform.Find("Contents/SpiritList/Sort/Owned/Off").gameObject;
            spiritGroundListCount = transform.Find("Contents/SpiritList/Count/Text").GetComponent<UILabel>();
        }

        /// <summary>
        /// The template starts hidden because it is only cloned. The New sort starts selected,
        /// which matches the New sort that InitGroundList applies.
        /// </summary>
        override protected void SetActiveStatus()
        {
            spiritGroundListItemPrefab.gameObject.SetActive(false);

            spiritGroundListSortNewOn.SetActive(true);
            spiritGroundListSortNewOff.SetActive(false);
            spiritGroundListSortOwnedOn.SetActive(false);
            spiritGroundListSortOwnedOff.SetActive(true);            
        }

        private void Show()
        {
            // The layer becomes visible only inside the success callback, so nothing is shown
            // before data arrives. On error the request path closes the layer instead.
            RequestSpiritGroundList(() =>
            {
                SetSpiritGroundListTemp();
                InitSpiritBaseModel();
                InitGroundList();
                base.Show();
            });
        }

        private void RequestSpiritGroundList(Action callbackFunc)
        {
            // Both lists are stored before the callback runs, because every later build step reads
            // these fields.
            ApiRequest.SpiritGroundList().Call((Result result) =>
            {
                userSpiritBackgrounds = result.userSpiritBackgrounds;
                products = result.products;

                if (callbackFunc != null) callbackFunc();
            },
            (ApiErrorType errorType) =>
            {
                TLog.Log(errorType.ToString());
                // A failed fetch logs the error type and hides the layer without calling the
                // callback.
                Close();
            }, null);
        }

        /// 精霊一覧表示用の仮データを設定
        private void SetSpiritGroundListTemp()
        {
            // The list is cleared first because PurchaseGround calls this method again after a
            // purchase. Without the clear, ids from the earlier build would remain.
            spiritGroundListTemp.Clear();

            // Owned backgrounds come first in build order; no sort is applied here.
            for (int i = 0; i < userSpiritBackgrounds.Count; i++)
            {
                SpiritBackground spiritGroundTemp = new SpiritBackground();
                spiritGroundTemp.id = userSpiritBackgrounds[i].id;
                spiritGroundListTemp.Add(spiritGroundTemp);
            }

            if (products != null)
            {
                for (int i = 0; i < products.Count; i++)
                {
                    // Only background products count, and one is added only when its target id is
                    // not already owned. Example: owned ids 1 and 4 with background products
                    // targeting 4 and 6 give the list 1, 4, 6.
                    if (products[i].goodsType == GoodsType.SPIRIT_BACKGROUND)
                    {
                        UserSpiritBackground userSpiritBackground = userSpiritBackgrounds.Find((UserSpiritBackground l) =>
                        {
                            return l.id == products[i].targetId;
                        });
                        if (userSpiritBackground == null)
                        {
                            SpiritBackground spiritGroundTemp = new SpiritBackground();
                            spiritGroundTemp.id = products[i].targetId;
                            spiritGroundListTemp.Add(spiritGroundTemp);
                        }
                    }
                }
            }
        }

        private void InitSpiritBaseModel()
        {
            GameObject parent = transform.Find("Contents/SpiritBaseModelContainer").gameObject;
            // Attaches the preview model under the container and starts it with the spirit
            // manager's active spirit and background, so it matches the cell marked EQUIP.
            spiritBaseModel = SpiritManager.instance.AttachBaseModel(parent);
            spiritBaseModel.Init(SpiritManager.instance.userActiveSpirit, SpiritManager.instance.userActiveSpiritBackground);
            onChangeGround += spiritBaseModel.SetGround;
        }

        private void InitGroundList()
        {
            // Either guard leaves the grid empty, but Show still makes the layer visible
            // afterwards.
            if (spiritMainLayer == null) return;
            if (userSpiritBackgrounds == null) return;

            // Sorting happens before cells are created, so creation order follows the
            // descending-id New sort. That order is also the order of the grid and of
            // spiritGroundListItems.
            SortSpiritGroundListNew();
            SetSpiritGroundListCount();
            // Pads the grid toward a multiple of three. 7 entries give 7 % 3 = 1, so 3 - 1 = 2
            // empty slots. A count divisible by three, such as 6, gives 3 - 0 = 3 slots. The value
            // is always 1 to 3, so the later check always passes.
            int addEmptyNum = (3 - (spiritGroundListTemp.Count % 3));
            for (int i = 0; i < spiritGroundListTemp.Count; i++)
            {
                // An entry counts as owned when its id matches an owned background. Owned cells
                // get EQUIP if they match the spirit manager's active background, otherwise
                // MY_LIST.
                UserSpiritBackground userSpiritBackground = userSpiritBackgrounds.Find((UserSpiritBackground l) =>
                {
                    return l.id == spiritGroundListTemp[i].id;
                });
                if (userSpiritBackground != null)
                {
                    GameObject listItem = NGUITools.AddChild(spiritGroundListGrid.gameObject, spiritGroundListItemPrefab);
                    listItem.SetActive(true);
                    SpiritGroundListItem spiritGroundListItem = listItem.GetComponent<SpiritGroundListItem>();

                    if (userSpiritBackground.id != SpiritManager.instance.userActiveSpiritBackground.id)
                    {
                        spiritGroundListItem.UpdateListItem(userSpiritBackground, SpiritGroundListItem.Status.MY_LIST);
                    }
                    else
                    {
                        spiritGroundListItem.UpdateListItem(userSpiritBackground, SpiritGroundListItem.Status.EQUIP);
                    }
                    // Both owned states get the equip callback; only for-sale cells below also get
                    // the purchase callback.
                    spiritGroundListItem.OnChangeGround = ChangeGround;

                    spiritGroundListItems.Add(spiritGroundListItem);
                }
                else
                {
                    // プロダクト情報から仮データに適合するものを探す
                    if (products != null)
                    {
                        // Unowned entries use the first product whose target id matches. If no
                        // product matches, no cell is created for that entry.
                        Product product = products.Find((Product l) =>
                        {
                            return l.targetId == spiritGroundListTemp[i].id;
                        });

                        if (product != null)
                        {
                            GameObject listItem = NGUITools.AddChild(spiritGroundListGrid.gameObject, spiritGroundListItemPrefab);
                            listItem.SetActive(true);
                            SpiritGroundListItem spiritGroundListItem = listItem.GetComponent<SpiritGroundListItem>();

                            spiritGroundListItem.UpdateListItem(product, SpiritGroundListItem.Status.NO_PURCHASE);
                            spiritGroundListItem.OnChangeGround = ChangeGround;
                            spiritGroundListItem.OnPurchaseGround = PurchaseGround;

                            spiritGroundListItems.Add(spiritGroundListItem);
                        }
                    }
                }
            }

            if (addEmptyNum > 0)
            {
                /// 空の枠を追加
                for (int i = 0; i < addEmptyNum; i++)
                {
                    // Filler cells get no callbacks and are not kept in spiritGroundListItems.
                    GameObject listItemEmpty = NGUITools.AddChild(spiritGroundListGrid.gameObject, spiritGroundListItemPrefab);
                    listItemEmpty.SetActive(true);
                    SpiritGroundListItem spiritGroundListItem = listItemEmpty.GetComponent<SpiritGroundListItem>();
                    spiritGroundListItem.UpdateListItem(SpiritGroundListItem.Status.EMPTY);
                }
            }

            // Reposition lays out the new children, then the scroll view is reset so the list
            // opens at its start.
            spiritGroundListGrid.Reposition();
            spiritGroundList.ResetPosition();
        }

        /// 精霊リストアイテム一覧を情報を更新する
        private void UpdateSpiritGroundListItems()
        {
            // Updates existing cells instead of recreating them: entry i of the sorted list is
            // written into cell i. This requires the entries and cells to correspond one to one,
            // in the same order.
            for (int i = 0; i < spiritGroundListTemp.Count; i++)
            {
                /// ユーザデータから仮データに適合するものを探す
                UserSpiritBackground userSpiritBackground = userSpiritBackgrounds.Find((UserSpiritBackground l) =>
                {
                    return l.id == spiritGroundListTemp[i].id;
                });
                // Uses the same owned, equipped or for-sale choice as InitGroundList. Callbacks
                // set when the cells were created stay in place.
                if (userSpiritBackground != null)
                {
                    if (userSpiritBackground.id != SpiritManager.instance.userActiveSpiritBackground.id)
                    {
                        spiritGroundListItems[i].UpdateListItem(userSpiritBackground, SpiritGroundListItem.Status.MY_LIST);
                    }
                    else
                    {
                        spiritGroundListItems[i].UpdateListItem(userSpiritBackground, SpiritGroundListItem.Status.EQUIP);
                    }
                }
                else
                {
                    // プロダクト情報から仮データに適合するものを探す
                    if (products != null)
                    {
                        Product product = products.Find((Product l) =>
                        {
                            return l.targetId == spiritGroundListTemp[i].id;
                        });

                        if (product != null)
                        {
                            spiritGroundListItems[i].UpdateListItem(product, SpiritGroundListItem.Status.NO_PURCHASE);
                        }
                    }
                }
            }
        }

        /// 背景の変更
        private void ChangeGround(UserSpiritBackground userSpiritBackground)
        {
            // The request carries only the chosen background id, under the key id.
            Hashtable param = new Hashtable();

            param.Add("id", userSpiritBackground.id);

            ApiRequest.SpiritGroundChange(param).Call((Result result) =>
            {
                UserSpiritBackground changedUserSpiritBackground = result.userActiveSpiritBackground;

                // Must run before SetUserActiveSpiritBackground below. It finds the previously
                // equipped cell through the manager's old active id and sets that cell back to
                // MY_LIST.
                SpiritGroundListItem activeSpiritGroundListItem = spiritGroundListItems.Find((SpiritGroundListItem l) =>
                {
                    return l.userSpiritBackground != null && l.userSpiritBackground.id == SpiritManager.instance.userActiveSpiritBackground.id;
                });
                activeSpiritGroundListItem.UpdateListItem(SpiritManager.instance.userActiveSpiritBackground, SpiritGroundListItem.Status.MY_LIST);

                // The newly equipped cell is found by the id the server returned and marked EQUIP.
                SpiritGroundListItem changedSpiritGroundListItem = spiritGroundListItems.Find((SpiritGroundListItem l) =>
                {
                    return l.userSpiritBackground != null && l.userSpiritBackground.id == changedUserSpiritBackground.id;
                });
                changedSpiritGroundListItem.UpdateListItem(changedUserSpiritBackground, SpiritGroundListItem.Status.EQUIP);

                // The manager is updated after the cells, so later equip checks such as
                // UpdateSpiritGroundListItems see the new active background.
                SpiritManager.instance.SetUserActiveSpiritBackground(changedUserSpiritBackground);

                if (onChangeGround != null)
                {
                    // Listeners, including the preview model's SetGround, receive the background
                    // the user picked rather than the one in the response.
                    onChangeGround(userSpiritBackground);
                }
            },
            (ApiErrorType errorType) =>
            {
                // On failure only the error is logged; the cells and the active background stay
                // unchanged.
                TLog.Log(errorType.ToString());
            }, null);
        }

        private void PurchaseGround(Product product)
        {
            // Localized confirmation text passed to the coin manager's purchase flow.
            String message = ScriptLocalization.Get("Text.Spirit.SpiritGround.BuyMessage");

            CoinManager.instance.BuyProduct(product, message, (List<PurchaseResult> results) =>
            {
                // A null or empty result list, or a null first result, ends the callback with
                // nothing changed. Only the first result is used.
                if (results == null) return;
                if (results.Count == 0) return;
                if (results[0] == null) return;

                PurchaseResult purchaseResult = results[0];

                // Builds the owned record locally from the product and the purchased target id,
                // marked inactive, instead of fetching the list again.
                UserSpiritBackground userSpiritBackground = new UserSpiritBackground();
                userSpiritBackground.productId = product.productId;
                userSpiritBackground.id = purchaseResult.targetId;
                userSpiritBackground.isActive = false;

                userSpiritBackgrounds.Add(userSpiritBackground);

                // Rebuilds the id list from the updated owned list, in build order, so the bought
                // id now counts as owned.
                SetSpiritGroundListTemp();

                // Finds the for-sale cell by the product's target id and switches it to MY_LIST.
                // This clears the cell's product and shows the change button in place of the
                // purchase button.
                SpiritGroundListItem spiritSpiritGroundListItem = spiritGroundListItems.Find((SpiritGroundListItem l) =>
                {
                    return l.product != null && l.product.targetId == product.targetId;  
                });

                if (spiritSpiritGroundListItem != null)
                {
                    spiritSpiritGroundListItem.UpdateListItem(userSpiritBackground, SpiritGroundListItem.Status.MY_LIST);
                }                                
            }, null, SceneManager.HidePrevLayerType.NONE);
        }

        /// <summary>
        /// Marks New as the selected sort by toggling both On/Off pairs, then reorders the ids and
        /// rewrites the existing cells. No cells are created or removed.
        /// </summary>
        private void SortListNew()
        {
            spiritGroundListSortNewOn.SetActive(true);
            spiritGroundListSortNewOff.SetActive(false);
            spiritGroundListSortOwnedOn.SetActive(false);
            spiritGroundListSortOwnedOff.SetActive(true);

            SortSpiritGroundListNew();
            UpdateSpiritGroundListItems();
        }

        /// <summary>
        /// Same steps as SortListNew, but selects Owned and applies the owned-first sort.
        /// </summary>
        private void SortListUser()
        {
            spiritGroundListSortNewOn.SetActive(false);
            spiritGroundListSortNewOff.SetActive(true);
            spiritGroundListSortOwnedOn.SetActive(true);
            spiritGroundListSortOwnedOff.SetActive(false);

            SortSpiritGroundListUser();
            UpdateSpiritGroundListItems();
        }

        /// ソート：NEW
        private void SortSpiritGroundListNew()
        {
            // Sorts by descending id; for example, ids 2, 9, 4 become 9, 4, 2.
            spiritGroundListTemp.Sort((SpiritBackground a, SpiritBackground b) => {
                return b.id.CompareTo(a.id);
            });
        }

        /// ソート：Owned
        private void SortSpiritGroundListUser()
        {
            // Owned ids come before unowned ones, and each group is in descending id order.
            // Example: owned 5 and 3 with unowned 8 give 5, 3, 8. Each comparison searches the
            // owned list for both ids.
            spiritGroundListTemp.Sort((SpiritBackground a, SpiritBackground b) => {
                UserSpiritBackground userSpiritGroundA = userSpiritBackgrounds.Find((UserSpiritBackground l) =>
                {
                    return l.id == a.id;
                });
                if(userSpiritGroundA != null)
                {
                    UserSpiritBackground userSpiritGroundB = userSpiritBackgrounds.Find((UserSpiritBackground l) =>
                    {
                        return l.id == b.id;
                    });
                    if (userSpiritGroundB != null)
                    {
                        return userSpiritGroundB.id.CompareTo(userSpiritGroundA.id);
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    UserSpiritBackground userSpiritGroundB = userSpiritBackgrounds.Find((UserSpiritBackground l) =>
                    {
                        return l.id == b.id;
                    });
                    if (userSpiritGroundB != null)
                    {
                        return 1;
                    }
                    else
                    {
                        return b.id.CompareTo(a.id);
                    }
                }
            });
        }

        private void SetSpiritGroundListCount()
        {
            // Shows the owned count over the total entries; 3 owned among 7 entries reads 3/7.
            spiritGroundListCount.text = string.Format("{0}/{1}", userSpiritBackgrounds.Count, spiritGroundListTemp.Count);
        }

        private void Close()
        {
            // Hides the top layer through the scene manager; in this class it runs when the list
            // request fails.
            SceneManager.instance.HideLayer();
        }
    }
}
