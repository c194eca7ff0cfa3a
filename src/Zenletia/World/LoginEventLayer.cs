/*
 * Builds a popup for a ten-day attendance event. It shows the event end time, a description chosen
 * by attendance type, one day item per slot, and the current day's reward inside a chest. Show
 * reads the event data from SharedData, marks each day, stores the current reward in a field,
 * reveals the matching chest child and then displays the layer. Accept animates the chest opening
 * and then calls ShowResultLayer, which opens a result layer for the reward kind; that layer's
 * finish callback calls Close. Close adds a diamond, coin or heart reward to the local user totals
 * before closing the base layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
    public class LoginEventLayer : WorldPopupLayer
    {
        UILabel topDateTime;
        UILabel topDesc;
        UILabel zenletiaWord;
        List<LoginEventDayItem> loginEventDays = new List<LoginEventDayItem>();
        UISprite chestImage;
        GameObject chestItem;
        GameObject chestPet;
        GameObject chestCostume;
        GameObject chestMiniMini;
        GameObject chestOpenEffect;

        /// <summary>
        /// Set by Show to the list entry flagged isNowLocation and read again by ShowResultLayer,
        /// so both pick the same reward. It stays null when no entry is flagged, and then no chest
        /// child or result layer is shown.
        /// </summary>
        UserCheckAttendanceReward userCheckAttendanceReward = null;

        /// <summary>
        /// GetRefObject expects children named Day1 to Day10, and Show calls Init on indexes 0 to
        /// 9.
        /// </summary>
        const int DAYS_COUNT = 10;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            // The popup fills and displays itself as soon as it is initialized, with no separate
            // call.
            Show();
        }

        protected override void GetRefObject()
        {
            Transform trans = this.transform;
            topDateTime = trans.Find("Top/Date/Text").GetComponent<UILabel>();
            topDesc = trans.Find("Top/Desc").GetComponent<UILabel>();
            zenletiaWord = trans.Find("Contents/ZenleTia/Word/Text").GetComponent<UILabel>();
            for (int i = 0; i < DAYS_COUNT; i++)
            {
                // Index i maps to child Day(i+1). If that child is missing, Find returns null and
                // GetComponent throws.
                loginEventDays.Add(trans.Find("Contents/Days/Day" + (i + 1)).GetComponent<LoginEventDayItem>());
            }
            chestImage = trans.Find("Chest/Image").GetComponent<UISprite>();
            chestItem = trans.Find("Chest/Item").gameObject;
            chestPet = trans.Find("Chest/Pet").gameObject;
            chestCostume = trans.Find("Chest/Costume").gameObject;
            chestMiniMini = trans.Find("Chest/MiniMini").gameObject;
            chestOpenEffect = trans.Find("Chest/OpenEffect").gameObject;
        }

        /// <summary>
        /// Every chest child starts hidden, and Show turns on at most one of them for the current
        /// reward.
        /// </summary>
        protected override void SetActiveStatus()
        {
            chestItem.SetActive(false);
            chestPet.SetActive(false);
            chestCostume.SetActive(false);
            chestMiniMini.SetActive(false);
            chestOpenEffect.SetActive(false);
        }

        protected override void Show()
        {
            // The end time is stored as a Java timestamp and is converted before formatting.
            DateTime end = ZenleTiaUtils.JavaTimeStampToDateTime(SharedData.instance.checkAttendanceEvent.end);
            // English passes a single string in the HH:mm, MMM dd pattern as argument 0. Other
            // languages pass month, day, hour and minute as four separate arguments to the
            // localized template.
            if (PlayerPrefs.GetString("LANGUAGE") == SystemLanguage.English.ToString())
            {
                topDateTime.text = string.Format(ScriptLocalization.Get("Text.MedalSlot.EndDate"), end.ToString("HH:mm, MMM dd"));
            }
            else
            {
                topDateTime.text = string.Format(ScriptLocalization.Get("Text.MedalSlot.EndDate"), end.Month, end.Day, end.Hour, end.Minute);
            }
            
            // Type 0 selects the consecutive-login texts, and any other value selects the
            // total-login texts.
            if ((int)SharedData.instance.checkAttendanceEvent.checkAttendanceType == 0)
            {
                topDesc.text = ScriptLocalization.Get("Text.LoginEvent.Top.Desc.Consecutive");
                zenletiaWord.text = ScriptLocalization.Get("Text.LoginEvent.ZenleTia.Word.Consecutive");
            }
            else
            {
                topDesc.text = ScriptLocalization.Get("Text.LoginEvent.Top.Desc.Total");
                zenletiaWord.text = ScriptLocalization.Get("Text.LoginEvent.ZenleTia.Word.Total");
            }

            // The flag is cleared at the current day before that day's Init runs. If the current
            // day is index 3, days 0 to 2 get true and days 3 to 9 get false; if no day is
            // flagged, all ten get true.
            bool isLastDay = true;
            for (int i = 0; i < DAYS_COUNT; i++)
            {
                // The reward list may hold fewer than ten entries. Slots past its end are still
                // initialized and carry the last flag value.
                if (i < SharedData.instance.checkAttendanceEventRewardList.Count)
                {
                    if (SharedData.instance.checkAttendanceEventRewardList[i].isNowLocation)
                    {
                        // If several entries are flagged, the last one wins.
                        userCheckAttendanceReward = SharedData.instance.checkAttendanceEventRewardList[i];
                        isLastDay = false;
                    }
                }
                loginEventDays[i].Init(i, isLastDay);
            }

            if (userCheckAttendanceReward != null && userCheckAttendanceReward.rewardGoods != null)
            {
                // A nonzero goodsType is a goods reward: MINI uses the MiniMini chest with a
                // texture looked up by targetId, and any other type uses the item icon. Type 0 is
                // a pet or costume reward.
                if ((int)userCheckAttendanceReward.rewardGoods.goodsType != 0)
                {
                    if (userCheckAttendanceReward.rewardGoods.goodsType == GoodsType.MINI)
                    {
                        chestMiniMini.SetActive(true);
                        UITexture texture = chestMiniMini.transform.Find("Icon/Image").GetComponent<UITexture>();
                        texture.mainTexture = ZenleTiaUtils.GetRewardGoodsMiniMiniTexture(userCheckAttendanceReward.rewardGoods.targetId);
                        UILabel amount = chestMiniMini.transform.Find("Amount").GetComponent<UILabel>();
                        amount.text = string.Format("x{0}", userCheckAttendanceReward.rewardGoods.amount);
                    }
                    else
                    {
                        chestItem.SetActive(true);
                        UISprite icon = chestItem.transform.Find("Icon").GetComponent<UISprite>();
                        ItemManager.SetItemIcon(icon, userCheckAttendanceReward.rewardGoods);
                        UILabel amount = chestItem.transform.Find("Amount").GetComponent<UILabel>();
                        amount.text = string.Format("x{0}", userCheckAttendanceReward.rewardGoods.amount);
                    }
                }
                else
                {
                    // A petId above -1 marks a pet. Otherwise a costumeId other than ct_0 marks a
                    // costume. If neither holds, the chest stays empty.
                    if (userCheckAttendanceReward.rewardGoods.petId > -1)
                    {
                        chestPet.SetActive(true);
                        Pet pet = PetInspector.instance.GetPetInfo(userCheckAttendanceReward.rewardGoods.petId, true);
                        UITexture texture = chestPet.transform.Find("Icon").GetComponent<UITexture>();
                        texture.mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
                        // Resizes the widget to the loaded texture's native size, because pet
                        // textures are not fitted to a fixed icon size.
                        texture.MakePixelPerfect();
                        UILabel amount = chestPet.transform.Find("Amount").GetComponent<UILabel>();
                        amount.text = string.Format("x{0}", userCheckAttendanceReward.rewardGoods.amount);
                    }
                    else if (userCheckAttendanceReward.rewardGoods.costumeId != "ct_0")
                    {
                        chestCostume.SetActive(true);
                        UITexture texture = chestCostume.transform.Find("Icon").GetComponent<UITexture>();
                        texture.mainTexture = CostumeInspector.instance.GetCostumeTexture(userCheckAttendanceReward.rewardGoods.costumeId);
                        texture.MakePixelPerfect();
                        UILabel amount = chestCostume.transform.Find("Amount").GetComponent<UILabel>();
                        amount.text = string.Format("x{0}", userCheckAttendanceReward.rewardGoods.amount);
                    }
                }
            }

            // Direction NONE and a zero duration make the popup appear without a transition.
            Hashtable table = new Hashtable();
            table.Add("direction", LayerManager.Direction.NONE);
            table.Add("duration", 0f);
            Show(null, table);
        }

        /// <summary>
        /// Coroutine that shows the open effect and swaps the chest sprite in two steps, pausing
        /// 0.1 s and then 0.3 s. It shows the result about 0.4 s after it starts.
        /// </summary>
        IEnumerator Accept()
        {
            TweenScale ts = chestOpenEffect.GetComponent<TweenScale>();
            // The effect hides itself when its scale tween finishes.
            ts.SetOnFinished(() =>
            {
                chestOpenEffect.SetActive(false);
            });
            chestOpenEffect.SetActive(true);

            chestImage.spriteName = "LoginEvent_tresurebox_1";
            yield return new WaitForSeconds(0.1f);
            chestImage.spriteName = "LoginEvent_tresurebox_2";
            yield return new WaitForSeconds(0.3f);

            // 宝箱の中身を見せる
            ShowResultLayer();
        }

        /// <summary>
        /// Uses the same branch order as Show, so the result layer matches the chest that was
        /// displayed. Each result layer receives a callback that closes this popup.
        /// </summary>
        private void ShowResultLayer()
        {
            if (userCheckAttendanceReward != null && userCheckAttendanceReward.rewardGoods != null)
            {
                if ((int)userCheckAttendanceReward.rewardGoods.goodsType != 0)
                {
                    Action onFinished = () =>
                    {
                        Close();
                    };
                    SceneManager.instance.ShowLayer("ItemResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { userCheckAttendanceReward.rewardGoods, onFinished}, null);
                }
                else
                {
                    if (userCheckAttendanceReward.rewardGoods.petId > -1)
                    {
                        string type = "LOGIN_EVENT";
                        List<UserPet> _list = new List<UserPet>();
                        // The pet result is a single inactive UserPet whose level carries the
                        // reward amount.
                        UserPet _resultPet = new UserPet
                        {
                            pet = userCheckAttendanceReward.rewardGoods.petId,
                            level = userCheckAttendanceReward.rewardGoods.amount,
                            active = false
                        };
                        _list.Add(_resultPet);
                        Action<bool> onFinished = _ =>
                        {
                            Close();
                        };
                        var addSpecialButton = true;
                        SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { type, _list, onFinished, addSpecialButton, null, false }, null);
                    }
                    else if (userCheckAttendanceReward.rewardGoods.costumeId != "ct_0")
                    {
                        // The costume result takes no product, and its PurchaseResult carries only
                        // the user's costume looked up by id.
                        Product product = null;
                        PurchaseResult purchaseResult = new PurchaseResult();
                        purchaseResult.userCostume = CostumeInspector.instance.GetMyCostume(userCheckAttendanceReward.rewardGoods.costumeId);
                        Action onFinished = () =>
                        {
                            Close();
                        };
                        SceneManager.instance.ShowLayer("CostumeSpinResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { product, purchaseResult, onFinished, null }, null);
                    }
                }
            }
        }

        /// <summary>
        /// Reads checkAttendanceEventReward, not the reward shown in the chest. Only the first
        /// goodsList entry is applied, and only for DIAMOND, COIN or HEART; UpdateCoins runs
        /// whenever the list is non-empty.
        /// </summary>
        protected override void Close()
        {
            // 通貨系報酬の場合はコインの表示数を増やす
            if (SharedData.instance.checkAttendanceEventReward != null)
            {
                if (SharedData.instance.checkAttendanceEventReward.goodsList != null && SharedData.instance.checkAttendanceEventReward.goodsList.Count > 0)
                {
                    if (SharedData.instance.checkAttendanceEventReward.goodsList[0].goodsType == GoodsType.DIAMOND)
                    {
                        LocalInfo.instance.User.totalDiamond += SharedData.instance.checkAttendanceEventReward.goodsList[0].amount;
                    }
                    else if (SharedData.instance.checkAttendanceEventReward.goodsList[0].goodsType == GoodsType.COIN)
                    {
                        LocalInfo.instance.User.totalCoin += SharedData.instance.checkAttendanceEventReward.goodsList[0].amount;
                    }
                    else if (SharedData.instance.checkAttendanceEventReward.goodsList[0].goodsType == GoodsType.HEART)
                    {
                        LocalInfo.instance.User.totalHeart += SharedData.instance.checkAttendanceEventReward.goodsList[0].amount;
                    }
                    CoinManager.instance.UpdateCoins();
                }
            }

            // The totals are updated before the base close, so the refreshed coin display is
            // already set when the popup goes away.
            base.Close();
        }
    }
}
