/*
 * Builds the spirit collection screen: a grid of every spirit in the catalogue, each marked
 * equipped, owned or not purchased by checking it against the owned list of the SpiritMainLayer
 * passed in, beside a preview model of the active spirit. The catalogue is copied into
 * spiritListTemp and sorted there. Grid items are created once in that order, and later re-sorts
 * only rewrite the existing items in place, so spiritListItems[i] shows spiritListTemp[i].
 * Choosing a spirit calls the server, then updates the two affected items, the SpiritManager's
 * active spirit and, through onChangeSpirit, the preview model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Spirit;

namespace Zenletia.Spirit
{
    public class SpiritBookLayer : LayerManager
    {
        SpiritBaseModel spiritBaseModel;
        UIScrollView spiritList;
        UIGrid spiritListGrid;
        /// <summary>
        /// Holds only the real spirit items, in the same order as spiritListTemp; the blank filler
        /// cells are not added here.
        /// </summary>
        List<SpiritListItem> spiritListItems = new List<SpiritListItem>();
        GameObject spiritListItemPrefab;
        GameObject spiritListSortNewOn;
        GameObject spiritListSortNewOff;
        GameObject spiritListSortLevelOn;
        GameObject spiritListSortLevelOff;
        UILabel spiritListCount;
        SpiritMainLayer spiritMainLayer;
        /// <summary>
        /// Working copy of the catalogue that the sort methods reorder, leaving
        /// SpiritManager.instance.spiritList in its own order.
        /// </summary>
        List<Zenletia.Model.Spirit> spiritListTemp = new List<Zenletia.Model.Spirit>();

        /// <summary>
        /// Invoked with the requested spirit after a successful change. InitSpiritBaseModel adds
        /// the preview model's SetSpirit here.
        /// </summary>
        public Action<UserSpirit> onChangeSpirit;

        /// <summary>
        /// param[0] is expected to be the SpiritMainLayer. Without it the preview is still built,
        /// but InitSpiritList returns before creating any items.
        /// </summary>
        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            if (param != null && param.Length > 0)
            {
                if (param[0] != null)
                {
                    spiritMainLayer = param[0] as SpiritMainLayer;
                }
            }

            Show();
        }

        protected override void GetRefObject()
        {
            Transform tr = transform;
            spiritList = tr.Find("Contents/SpiritList/Scroll").GetComponent<UIScrollView>();
            spiritListGrid = tr.Find("Contents/SpiritList/Scroll/Grid").GetComponent<UIGrid>();
            spiritListItemPrefab = tr.Find("Contents/SpiritList/Scroll/SpiritListItem").gameObject;
            spiritListSortNewOn = tr.Find("Contents/SpiritList/Sort/New/On").gameObject;
            spiritListSortNewOff = tr.Find("Contents/SpiritList/Sort/New/Off").gameObject;
            spiritListSortLevelOn = tr.Find("Contents/SpiritList/Sort/Level/On").gameObject;
            spiritListSortLevelOff = tr.Find("Contents/SpiritList/Sort/Level/Off").gameObject;
            spiritListCount = tr.Find("Contents/SpiritList/Count/Text").GetComponent<UILabel>();
        }

        /// <summary>
        /// Starting state: the item template is hidden and the "new" sort is shown as selected,
        /// which matches the sort InitSpiritList applies first.
        /// </summary>
        protected override void SetActiveStatus()
        {
            spiritListItemPrefab.gameObject.SetActive(false);
            spiritListSortNewOn.SetActive(true);
            spiritListSortNewOff.SetActive(false);
            spiritListSortLevelOn.SetActive(false);
            spiritListSortLevelOff.SetActive(true);
        }

        /// <summary>
        /// The catalogue copy must be filled before InitSpiritList sorts it and lays it out.
        /// </summary>
        void Show()
        {
            SetSpiritListTemp();
            InitSpiritBaseModel();
            InitSpiritList();

            Show(null, null);
        }

        void SetSpiritListTemp()
        {
            spiritListTemp.AddRange(SpiritManager.instance.spiritList);
        }

        /// <summary>
        /// The preview is attached under Contents/SpiritBaseModelContainer and set up with the
        /// current active spirit and background.
        /// </summary>
        void InitSpiritBaseModel()
        {
            GameObject spiritBaseModelContainer = transform.Find("Contents/SpiritBaseModelContainer").gameObject;
            spiritBaseModel = SpiritManager.instance.AttachBaseModel(spiritBaseModelContainer);
            spiritBaseModel.Init(SpiritManager.instance.userActiveSpirit, SpiritManager.instance.userActiveSpiritBackground);

            // Binds the one-argument SetSpirit, so each change also resets the preview's
            // experience bar to the new spirit's ratio.
            onChangeSpirit += spiritBaseModel.SetSpirit;
        }

        void InitSpiritList()
        {
            if (spiritMainLayer == null)
            {
                return;
            }

            if (spiritMainLayer.userSpirits == null)
            {
                return;
            }

            // Sorting happens before the items are created, so creation order matches the "new"
            // order.
            SortSpiritListNew();
            SetSpiritListCount();

            // Pads the grid to whole rows of three. For example, 7 spirits give 7 % 3 = 1 and so 2
            // blank cells, for 9 in all; when the count divides evenly, as with 6, the result is 3
            // and a full blank row is added.
            int nullCount = 3 - (spiritListTemp.Count % 3);

            if (spiritListTemp.Count > 0)
            {
                for (int i = 0; i < spiritListTemp.Count; i++)
                {
                    GameObject g = NGUITools.AddChild(spiritListGrid.gameObject, spiritListItemPrefab);
                    g.SetActive(true);
                    SpiritListItem spiritListItem = g.GetComponent<SpiritListItem>();

                    // Matches each catalogue entry to an owned spirit by id. The active spirit's
                    // item becomes EQUIP, other owned ones MY_LIST, and the rest NO_PURCHASE.
                    UserSpirit findSpirit = spiritMainLayer.userSpirits.Find(l => l.id == spiritListTemp[i].id);

                    if (findSpirit != null)
                    {
                        if (findSpirit.id != SpiritManager.instance.userActiveSpirit.id)
                        {
                            spiritListItem.UpdateListItem(spiritListTemp[i], findSpirit, SpiritListItem.Status.MY_LIST);
                        }
                        else
                        {
                            spiritListItem.UpdateListItem(spiritListTemp[i], findSpirit, SpiritListItem.Status.EQUIP);
                        }
                    }
                    else
                    {
                        spiritListItem.UpdateListItem(spiritListTemp[i], SpiritListItem.Status.NO_PURCHASE);
                    }

                    spiritListItem.OnChangeSpirit = ChangeSpirit;
                    spiritListItems.Add(spiritListItem);
                }
            }

            if (nullCount > 0)
            {
                for (int i = 0; i < nullCount; i++)
                {
                    GameObject g = NGUITools.AddChild(spiritListGrid.gameObject, spiritListItemPrefab);
                    g.SetActive(true);
                    SpiritListItem spiritListItem = g.GetComponent<SpiritListItem>();
                    spiritListItem.UpdateListItem(SpiritListItem.Status.EMPTY);
                }
            }

            // Reposition lays out the newly added children, and then the scroll view returns to
            // its start.
            spiritListGrid.Reposition();
            spiritList.ResetPosition();
        }

        /// <summary>
        /// After a sort, rewrites each existing item to show the spirit now at its index, without
        /// creating or destroying objects. This relies on spiritListItems matching spiritListTemp
        /// in length and order.
        /// </summary>
        void UpdateSpiritListItems()
        {
            for (int i = 0; i < spiritListTemp.Count; i++)
            {
                UserSpirit findSpirit = spiritMainLayer.userSpirits.Find(l => l.id == spiritListTemp[i].id);

                if (findSpirit != null)
                {
                    if (findSpirit.id != SpiritManager.instance.userActiveSpirit.id)
                    {
                        spiritListItems[i].UpdateListItem(spiritListTemp[i], findSpirit, SpiritListItem.Status.MY_LIST);
                    }
                    else
                    {
                        spiritListItems[i].UpdateListItem(spiritListTemp[i], findSpirit, SpiritListItem.Status.EQUIP);
                    }
                }
                else
                {
                    spiritListItems[i].UpdateListItem(spiritListTemp[i], SpiritListItem.Status.NO_PURCHASE);
                }
            }
        }

        /// <summary>
        /// Sends the chosen id to the server. On success the reply's userActiveSpirit is taken as
        /// the newly active spirit; on failure the error type is only logged.
        /// </summary>
        void ChangeSpirit(UserSpirit userSpirit)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("id", userSpirit.id);

            ApiRequest.SpiritChange(hashtable).Call(
                result =>
                {
                    UserSpirit beforeUserSpirit = result.userActiveSpirit;

                    // This lookup finds the previously equipped item through the manager's still
                    // unchanged active spirit, so it must run before SetUserActiveSpirit below.
                    SpiritListItem beforeSpiritListItem = spiritListItems.Find(l => l.userSpirit != null && l.userSpirit.id == SpiritManager.instance.userActiveSpirit.id);
                    beforeSpiritListItem.UpdateListItem(SpiritManager.instance.userActiveSpirit, SpiritListItem.Status.MY_LIST);

                    SpiritListItem newSpiritListItem = spiritListItems.Find(l => l.userSpirit != null && l.userSpirit.id == beforeUserSpirit.id);
                    newSpiritListItem.UpdateListItem(beforeUserSpirit, SpiritListItem.Status.EQUIP);

                    SpiritManager.instance.SetUserActiveSpirit(beforeUserSpirit);
                    // A duration of 0 moves the bar to the new active spirit's ratio with no time
                    // for a visible tween.
                    spiritBaseModel.SetExpRatio(SpiritManager.instance.GetSpiritExpRatio(SpiritManager.instance.userActiveSpirit), 0f);

                    if (onChangeSpirit != null)
                    {
                        // Listeners receive the spirit from the request, not the one from the
                        // reply.
                        onChangeSpirit(userSpirit);
                    }
                },
                (errorType) =>
                {
                    TLog.Log(errorType.ToString());
                }
            );
        }

        /// <summary>
        /// Marks "new" as the selected sort, then re-sorts and refreshes the items in place.
        /// </summary>
        void SortListNew()
        {
            spiritListSortNewOn.SetActive(true);
            spiritListSortNewOff.SetActive(false);
            spiritListSortLevelOn.SetActive(false);
            spiritListSortLevelOff.SetActive(true);

            SortSpiritListNew();
            UpdateSpiritListItems();
        }

        void SortListLevel()
        {
            spiritListSortNewOn.SetActive(false);
            spiritListSortNewOff.SetActive(true);
            spiritListSortLevelOn.SetActive(true);
            spiritListSortLevelOff.SetActive(false);

            SortSpiritListLevel();
            UpdateSpiritListItems();
        }

        /// <summary>
        /// Orders by descending order value; for example, an entry with order 5 comes before one
        /// with order 2.
        /// </summary>
        void SortSpiritListNew()
        {
            spiritListTemp.Sort((a, b) =>
            {
                if (a.order > b.order)
                {
                    return -1;
                }

                return 1;
            });
        }

        /// <summary>
        /// Owned spirits come first. Among owned ones the higher level leads, and equal levels fall
        /// back to the higher order; unowned ones are ranked by higher order. For example, an owned
        /// level 4, an owned level 2 and an unowned entry sort in that sequence. Ownership is
        /// looked up in spiritMainLayer.userSpirits by id on every comparison.
        /// </summary>
        void SortSpiritListLevel()
        {
            spiritListTemp.Sort((a, b) =>
            {
                UserSpirit aSpirit = spiritMainLayer.userSpirits.Find(l => l.id == a.id);

                if (aSpirit != null)
                {
                    UserSpirit bSpirit = spiritMainLayer.userSpirits.Find(l => l.id == b.id);

                    if (bSpirit != null)
                    {
                        if (aSpirit.level > bSpirit.level)
                        {
                            return -1;
                        }
                        else if (aSpirit.level == bSpirit.level)
                        {
                            if (a.order > b.order)
                            {
                                return -1;
                            }

                            return 1;
                        }

                        return 1;
                    }

                    return -1;
                }
                else
                {
                    UserSpirit fSpirit = spiritMainLayer.userSpirits.Find(l => l.id == b.id);

                    if (fSpirit != null)
                    {
                        return 1;
                    }
                    else
                    {
                        if (a.order > b.order)
                        {
                            return -1;
                        }

                        return 1;
                    }
                }
            });
        }

        /// <summary>
        /// Shows owned over total; for example, 4 owned out of 12 catalogue spirits gives "4/12".
        /// </summary>
        void SetSpiritListCount()
        {
            spiritListCount.text = string.Format("{0}/{1}", spiritMainLayer.userSpirits.Count, SpiritManager.instance.spiritList.Count);
        }

        void Close()
        {
            SceneManager.instance.HideLayer();
        }
    }
}
