/*
 * Drives the top currency bar: Start looks up labels and event badges by fixed child paths, then
 * UpdateCoin, UpdateDiamond and UpdateSpade format counts from LocalInfo.instance.User.
 * UpdateSpade also runs one of two named coroutines that count down to the next spade or the end
 * of a free pass and then call ApiRequest.CreateSpade. UpdatePromotionInfo shows bonus or discount
 * badges per product group, and the Show methods open friend or shop layers through SceneManager.
 */
using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;
using Zenletia.UI;
using Zenletia.World;

namespace Zenletia.Common
{
    public class Header : MonoBehaviour
    {
        UILabel lbCoin;
        UILabel lbDiamond;
        UILabel lbSpade;
        UILabel lbSpadeTime;
        GameObject spadeInfinite;

        GameObject coinBonusEvent, coinDiscountEvent;
        UILabel coinBonusAmount, coinDiscountAmount;
        GameObject gemBonusEvent, gemDiscountEvent;
        UILabel gemBonusAmount, gemDiscountAmount;
        GameObject spadeBonusEvent, spadeDiscountEvent;
        UILabel spadeBonusAmount, spadeDiscountAmount;

        int MAX_COIN = 99999;
        int MAX_DIAMOND = 9999;

        void Start()
        {
            GetRefObject();
            // Labels are looked up before CoinManager.instance.UpdateCoins is called; UpdateCoin
            // and UpdateDiamond skip a null label, so a call before Start leaves the text
            // unchanged.
            if(CoinManager.instance != null)
                CoinManager.instance.UpdateCoins();
        }

        void GetRefObject()
        {
            // Every path must exist under this object, since each Find result is dereferenced
            // directly.
            lbCoin = transform.Find("Top/Coin/Coin_Amount").GetComponent<UILabel>();
            lbDiamond = transform.Find("Top/Diamond/Gem_Amount").GetComponent<UILabel>();
            lbSpade = transform.Find("Top/Spade/Spade_Amount").GetComponent<UILabel>();
            lbSpadeTime = transform.Find("Top/Spade/Spade_Time").GetComponent<UILabel>();
            spadeInfinite = transform.Find("Top/Spade/AmountImage").gameObject;

            coinBonusEvent      = transform.Find("Top/Coin/Event/Bonus").gameObject;
            coinDiscountEvent   = transform.Find("Top/Coin/Event/Discount").gameObject;
            coinBonusAmount     = transform.Find("Top/Coin/Event/Bonus/Amount").GetComponent<UILabel>();
            coinDiscountAmount  = transform.Find("Top/Coin/Event/Discount/Amount").GetComponent<UILabel>();

            gemBonusEvent       = transform.Find("Top/Diamond/Event/Bonus").gameObject;
            gemDiscountEvent    = transform.Find("Top/Diamond/Event/Discount").gameObject;
            gemBonusAmount      = transform.Find("Top/Diamond/Event/Bonus/Amount").GetComponent<UILabel>();
            gemDiscountAmount   = transform.Find("Top/Diamond/Event/Discount/Amount").GetComponent<UILabel>();

            spadeBonusEvent     = transform.Find("Top/Spade/Event/Bonus").gameObject;
            spadeDiscountEvent  = transform.Find("Top/Spade/Event/Discount").gameObject;
            spadeBonusAmount    = transform.Find("Top/Spade/Event/Bonus/Amount").GetComponent<UILabel>();
            spadeDiscountAmount = transform.Find("Top/Spade/Event/Discount/Amount").GetComponent<UILabel>();
        }

        public void UpdateCoin()
        {
            string value = "0";
            int coin = LocalInfo.instance.User.totalCoin;

            // Totals above the cap show the cap plus a trailing "+", e.g. 123456 coins give
            // "99,999+" with comma grouping from "n0" under the current culture.
            if(coin > MAX_COIN)
            {
                value = MAX_COIN.ToString("n0") + "+";
            }
            else
            {
                value = coin.ToString("n0");
            }

            if(lbCoin != null)
                lbCoin.text = value;
        }


        System.Collections.IEnumerator CountingNumber(int from, int to, float time)
        {
            while(from < to)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        public void UpdateDiamond()
        {
            string value = "0";
            int diamond = LocalInfo.instance.User.totalDiamond;
            // Same capping as coins with MAX_DIAMOND, e.g. 12000 shows "9,999+".
            if (diamond > MAX_DIAMOND)
            {
                value = MAX_DIAMOND.ToString("n0") + "+";
            }
            else
            {
                value = diamond.ToString("n0");
            }
                
            if (lbDiamond != null)
                lbDiamond.text = value;
        }

        public void UpdateSpade()
        {
            int spade = LocalInfo.instance.User.totalSpade;
            int remainSec = LocalInfo.instance.User.spadeGenRemainSeconds;
            // The spade cap depends on whether the user has the extended limit.
            int limitSpade = LocalInfo.instance.User.spadeExtended ? SharedData.instance.extendedSpade : SharedData.instance.basicSpade;
            int spadeFreePassRemainSec = LocalInfo.instance.User.spadeFreePassRemainSec;

            // Both timers are stopped first so repeated calls never leave two countdowns running;
            // stopping by name works because they are started by name with StartCoroutine(string,
            // object).
            StopCoroutine("UpdateSpadeFreePassTimer");
            StopCoroutine("UpdateSpadeTimer");

            // Priority: an active free pass wins; otherwise the label reads MAX at the cap, the
            // surplus above it such as "+3" for 8 of 5, a countdown below it when remainSec is 0
            // or more, and blank otherwise.
            if (spadeFreePassRemainSec > 0)
            {
                StartCoroutine("UpdateSpadeFreePassTimer", spadeFreePassRemainSec);
            }
            else if (spade == limitSpade)
            {
                if (lbSpadeTime != null)
                    lbSpadeTime.text = "MAX";
            }
            else if (spade > limitSpade)
            {
                if (lbSpadeTime != null)
                    lbSpadeTime.text = "+" + (spade - limitSpade);
            }
            else if (remainSec > -1)
            {
                StartCoroutine("UpdateSpadeTimer", remainSec);
            }
            else
            {
                if (lbSpadeTime != null)
                    lbSpadeTime.text = string.Empty;
            }

            // During a free pass the infinite image replaces the count.
            if(spadeFreePassRemainSec > 0)
            {
                if (spadeInfinite != null)
                    spadeInfinite.SetActive(true);

                if(lbSpadeTime != null)
                    lbSpade.text = string.Empty;
            }
            else
            {
                if (lbSpade != null)
                {
                    // The count never shows above the cap; the surplus appears on the time label
                    // instead.
                    if (spade > limitSpade)
                    {
                        lbSpade.text = limitSpade.ToString();
                    }
                    else
                    {
                        lbSpade.text = spade.ToString();
                    }
                }

                if (spadeInfinite != null)
                    spadeInfinite.SetActive(false);
            }

        }

        /// <summary>
        /// Shows minutes plus one, refreshed every 30 s: 95 s shows 2m, 2m, 1m, 1m, then leftTime
        /// drops below zero and a spade is requested.
        /// </summary>
        private System.Collections.IEnumerator UpdateSpadeFreePassTimer(int leftTime)
        {
            while (leftTime > -1)
            {
                int minute = leftTime / 60 + 1;   
                lbSpadeTime.text = minute + "m";

                leftTime -= 30;
                yield return new WaitForSeconds(30f);
            }

            ApiRequest.CreateSpade().Call(null);
        }

        private System.Collections.IEnumerator UpdateSpadeTimer(int leftTime)
        {
            // Shows mm:ss once per second, e.g. 125 gives 02:05; 00:00 is shown too, so the loop
            // runs leftTime+1 seconds.
            while (leftTime > -1)
            {
                int min = leftTime / 60;
                int sec = leftTime % 60;

                if (lbSpadeTime != null)
                    lbSpadeTime.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);

                leftTime--;
                yield return new WaitForSeconds(1f);
            }

            // Money data is saved before CreateSpade is called, and the regeneration is reported
            // only inside the request's callback.
            ClientEvents.SaveMoneyDataBeforeAction();
            ApiRequest.CreateSpade().Call(delegate(Result _result) {

                ClientEvents.SendGrowthyGetMoneyData(GoodsType.SPADE, GrowthyCode.MONEY_CODE.G_AUTO_REGENERATION, string.Empty);
            });
        }

        /// <summary>
        /// Only activates badges and never hides one; any promotion type other than BONUS counts as
        /// a discount, and groups other than the three handled are skipped.
        /// </summary>
        public void UpdatePromotionInfo(System.Collections.Generic.List<WorldPromotionInfo> promotionInfos)
        {
            for (int i = 0; i < promotionInfos.Count; i++)
            {
                WorldPromotionInfo promoInfo = promotionInfos[i];

                switch (promoInfo.productGroup)
                {
                    case ProductGroup.DIAMOND:
                        if (promoInfo.promotionType == PromotionType.BONUS)
                        {
                            gemBonusEvent.SetActive(true);
                            gemBonusAmount.text = promoInfo.rate.ToString();
                        }
                        else
                        {
                            gemDiscountEvent.SetActive(true);
                            gemDiscountAmount.text = promoInfo.rate.ToString();
                        }
                        break;

                    case ProductGroup.COIN:
                        if (promoInfo.promotionType == PromotionType.BONUS)
                        {
                            coinBonusEvent.SetActive(true);
                            coinBonusAmount.text = promoInfo.rate.ToString();
                        }
                        else
                        {
                            coinDiscountEvent.SetActive(true);
                            coinDiscountAmount.text = promoInfo.rate.ToString();
                        }
                        break;

                    case ProductGroup.SPADE:
                        if (promoInfo.promotionType == PromotionType.BONUS)
                        {
                            spadeBonusEvent.SetActive(true);
                            spadeBonusAmount.text = promoInfo.rate.ToString();
                        }
                        else
                        {
                            spadeDiscountEvent.SetActive(true);
                            spadeDiscountAmount.text = promoInfo.rate.ToString();
                        }
                        break;
                }
            }
        }

        void ShowSpade()
        {
            // The object array is passed to the layer as its arguments; the Show methods differ
            // only in layer name and that single argument.
            SceneManager.instance.ShowLayer
            (
                "GameFriend_Layer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { GAMEFRIENDLAYER_TYPE.SEND_HEART }
            );
        }

        void ShowRequestSpade()
        {
            SceneManager.instance.ShowLayer
            (
                "GameFriend_Layer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { GAMEFRIENDLAYER_TYPE.REQUEST_HEART }
            );
        }

        void ShowRequestKey()
        {
            SceneManager.instance.ShowLayer
            (
                "GameFriend_Layer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { GAMEFRIENDLAYER_TYPE.REQUEST_KEY }
            );
        }

        void ShowCoinShop()
        {
            SceneManager.instance.ShowLayer
            (
                "ShopLayer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { ProductGroup.COIN }
            );
        }

        void ShowDiamondShop()
        {
            SceneManager.instance.ShowLayer
            (
                "ShopLayer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { ProductGroup.DIAMOND }
            );
        }

        void ShowSpadeShop()
        {
            SceneManager.instance.ShowLayer
            (
                "ShopLayer",
                SceneManager.HidePrevLayerType.ONE,
                new object[] { ProductGroup.SPADE }
            );
        }
        
    }
}
