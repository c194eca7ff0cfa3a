/*
 * Shows the detail popup for one spirit: four level slots with images, the localized name and
 * description, and a status marker. Initialize reads the positional parameters that
 * SpiritListItem.ShowSpiritInfo passes: owned spirit, spirit data, status, then change callback.
 * Show fills the view and then makes the layer visible. Change runs the callback and closes the
 * popup.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.UI;
using UnityEngine;

namespace Zenletia.Spirit
{
    public class SpiritInfoLayer : LayerManager
    {
        /// <summary>
        /// The slots Level1 to Level4, found in GetRefObject. Index i shows level i + 1.
        /// </summary>
        private List<GameObject> levelLists = new List<GameObject>();
        private UILabel spiritName;
        private UILabel spiritDescription;
        private GameObject statusEquip;
        private GameObject statusMyList;
        private GameObject statusNoPurchase;

        /// <summary>
        /// Either this or spirit may be null. When both are set, the owned spirit's id is used for
        /// images and text.
        /// </summary>
        private UserSpirit userSpirit;
        private Zenletia.Model.Spirit spirit;
        private SpiritListItem.Status status;
        /// <summary>
        /// Supplied by the list cell, so a change made here reaches the list's OnChangeSpirit
        /// handler.
        /// </summary>
        private Action onChange;

        public SpiritInfoLayer() {}

        /// <summary>
        /// Each slot is read only when present and non-null. Wrong types in slots 0, 1 and 3 give
        /// null through the as casts.
        /// </summary>
        public override void Initialize(object [] param)
        {
            base.Initialize(param);

            if (param != null && param.Length > 0)
            {
                if (param[0] != null)
                {
                    userSpirit = param[0] as UserSpirit;
                }
            }
            if (param != null && param.Length > 1)
            {
                if (param[1] != null)
                {
                    spirit = param[1] as Zenletia.Model.Spirit;
                }
            }
            if (param != null && param.Length > 2)
            {
                if (param[2] != null)
                {
                    // This is an unboxing cast, so slot 2 must hold a SpiritListItem.Status. If it
                    // is missing, status keeps its default, the first member MY_LIST.
                    status = (SpiritListItem.Status)param[2];
                }
            }
            if (param != null && param.Length > 3)
            {
                if (param[3] != null)
                {
                    onChange = param[3] as Action;
                }
            }

            Show();
        }

        override protected void GetRefObject()
        {
            Transform transform = this.transform;
            for (int i = 0; i < 4; i++)
            {
                levelLists.Add(transform.Find(string.Format("Contents/LevelList/Level{0}", (i + 1))).gameObject);
            }
            spiritName = transform.Find("Contents/SpiritName").GetComponent<UILabel>();
            spiritDescription = transform.Find("Contents/Description/Text").GetComponent<UILabel>();
            statusEquip = transform.Find("Contents/Status/Equip").gameObject;
            statusMyList = transform.Find("Contents/Status/MyList").gameObject;
            statusNoPurchase = transform.Find("Contents/Status/NoPurchase").gameObject;
        }

        override protected void SetActiveStatus()
        {
            // All markers start hidden. InitSpiritInfo turns on at most one, and none for EMPTY.
            statusEquip.SetActive(false);
            statusMyList.SetActive(false);
            statusNoPurchase.SetActive(false);     
        }

        /// <summary>
        /// Content is filled before base.Show, so the popup appears complete.
        /// </summary>
        private void Show()
        {
            InitSpiritInfo();
            base.Show();
        }

        // 精霊情報の初期化
        private void InitSpiritInfo()
        {
            for (int i = 0; i < levelLists.Count; i++)
            {
                UISprite backGround = levelLists[i].transform.Find("Background").GetComponent<UISprite>();
                UITexture spiritTexture = levelLists[i].transform.Find("Spirit").GetComponent<UITexture>();
                UILabel level = levelLists[i].transform.Find("Level").GetComponent<UILabel>();

                if (userSpirit != null)
                {
                    // For an owned spirit not marked NO_PURCHASE, levels up to the current level
                    // get the false flag. Higher levels get the true flag that list cells use for
                    // unowned spirits. Example: at level 2, slots 1 and 2 get false, and slots 3
                    // and 4 get true.
                    if (status != SpiritListItem.Status.NO_PURCHASE)
                    {
                        if ((i + 1) <= userSpirit.level)
                        {
                            spiritTexture.mainTexture = SpiritManager.instance.GetSpiritTexture(userSpirit.id, (i + 1), false);
                        }
                        else
                        {
                            spiritTexture.mainTexture = SpiritManager.instance.GetSpiritTexture(userSpirit.id, (i + 1), true);        
                        }
                    }
                    else
                    {
                        // An owned spirit shown as NO_PURCHASE gets the true flag on every slot.
                        spiritTexture.mainTexture = SpiritManager.instance.GetSpiritTexture(userSpirit.id, (i + 1), true);
                    }
                }
                else if (spirit != null)
                {
                    // Without an owned spirit, every slot uses the spirit data's id with the true
                    // flag.
                    spiritTexture.mainTexture = SpiritManager.instance.GetSpiritTexture(spirit.id, (i + 1), true);
                }

                // Each label shows its slot's level, not the spirit's current level.
                level.text = string.Format("LV {0}", (i + 1));
            }

            if (userSpirit != null)
            {
                // Localization keys are built from the spirit id, such as
                // Text.Spirit.Item.{id}.Name.
                spiritName.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Name", userSpirit.id));
                spiritDescription.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Description", userSpirit.id));
            }
            else
            {
                spiritName.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Name", spirit.id));
                spiritDescription.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Description", spirit.id));
            }

            // At most one marker is turned on; EMPTY matches none of these branches.
            if (status == SpiritListItem.Status.EQUIP)
            {
                statusEquip.SetActive(true);
            }
            else if (status == SpiritListItem.Status.MY_LIST)
            {
                statusMyList.SetActive(true);
            }
            else if (status == SpiritListItem.Status.NO_PURCHASE)
            {
                statusNoPurchase.SetActive(true);
            }
        }

        /// 精霊の変更
        private void Change()
        {
            // Runs the list cell's change callback if one was passed, then hides the popup.
            if (onChange != null)
            {
                onChange();
            }

            Close();
        }

        private void Close()
        {
            SceneManager.instance.HideLayer();
        }
    }
}
