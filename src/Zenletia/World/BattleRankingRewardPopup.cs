/*
 * Shows up to two rewards from the last match ranking, goods first and then pets, and reports each
 * goods reward to Growthy. Initialize reads the ranking from SharedData, takes an optional single
 * Action from the parameters, caches the slot references and shows the popup. OK hides the layer
 * and then runs that Action, so the caller must pass it, since Close invokes it without a check.
 */
using System;
using Zenletia.Battle;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class BattleRankingRewardPopup : LayerManager
    {
        /// <summary>
        /// Read in Initialize; SetRewardInfo and SendGrowthyData dereference it, so it must not be
        /// null.
        /// </summary>
        private MatchLastMyRanking matchLastRanking;
        private Action closeAction;
        /// <summary>
        /// Two reward slots under Reward/1 and Reward/2, each with an item sprite, a pet texture
        /// and an amount label.
        /// </summary>
        private GameObject[] rewards = new GameObject[2];
        private UISprite[] rewardItem = new UISprite[2];
        private UITexture[] rewardPet = new UITexture[2];
        private UILabel[] rewardAmount = new UILabel[2];

        public override void Initialize(object[] param)
        {
            matchLastRanking = SharedData.instance.lastMatchRanking;
            base.Initialize(param);
            // Only a one-element array sets closeAction; any other parameter shape leaves it null.
            if (param != null && param.Length == 1)
            {
                closeAction = param[0] as Action;
            }
            // Called here before Show, so the slot arrays are filled by the time SetRewardInfo
            // reads them.
            GetRefObject();
            SetActiveStatus();
            Show();
        }

        protected override void GetRefObject()
        {
            int rewardsCount = rewards.Length;
            for (int i = 0; i < rewardsCount; ++i)
            {
                rewards[i] = transform.Find("Reward/" + (i + 1)).gameObject;
                rewardItem[i] = rewards[i].transform.Find("Item").GetComponent<UISprite>();
                rewardPet[i] = rewards[i].transform.Find("Pet").GetComponent<UITexture>();
                rewardAmount[i] = rewards[i].transform.Find("Amount").GetComponent<UILabel>();
            }
        }

        protected override void SetActiveStatus()
        {
        }

        private void Show()
        {
            SetRewardInfo();
            base.Show(null, null);
        }

        private void SetRewardInfo()
        {
            // Globalランキングの報酬が存在しない場合
            if (
                (matchLastRanking.goodsList == null || matchLastRanking.goodsList.Count <= 0)
                && (matchLastRanking.rewardPets == null || matchLastRanking.rewardPets.Count <= 0)
            )
                return;

            // Goods fill slots from 0 and pets take the slots after them, so goods plus pets must
            // not exceed two. Example: one goods reward and one pet put the goods in slot 0 and
            // rewardPets[0] in slot 1.
            int rewardCount = 0;
            if (matchLastRanking.goodsList != null)
            {
                rewardCount = matchLastRanking.goodsList.Count;
            }

            int petCount = 0;
            if (matchLastRanking.rewardPets != null)
            {
                petCount = matchLastRanking.rewardPets.Count;
            }

            for (int i = 0; i < rewardCount; ++i)
            {
                rewards[i].SetActive(true);
                rewardPet[i].gameObject.SetActive(false);
                rewardItem[i].gameObject.SetActive(true);
                ItemManager.SetItemIcon(rewardItem[i], matchLastRanking.goodsList[i].goodsType);
                rewardAmount[i].text = string.Format("x{0}", matchLastRanking.goodsList[i].amount);

                // ランク報酬はGrowthy集計対象
                SendGrowthyData(matchLastRanking.goodsList[i].goodsType);
            }

            for (int i = rewardCount; i < rewardCount + petCount; ++i)
            {
                rewards[i].SetActive(true);
                rewardItem[i].gameObject.SetActive(false);
                rewardPet[i].gameObject.SetActive(true);
                // The texture comes from the pet info looked up by the reward's pet value, through
                // its petString.
                rewardPet[i].mainTexture = PetInspector.instance.GetTextureMedium(PetInspector.instance.GetPetInfo(matchLastRanking.rewardPets[i - rewardCount].pet, true).petString);
                rewardAmount[i].text = string.Format("x{0}", matchLastRanking.rewardPets[i - rewardCount].amount);
            }
        }

        /// <summary>
        /// Reports a goods reward with the battle ranking reward code and the ranking as its detail
        /// string; pet rewards are not reported.
        /// </summary>
        private void SendGrowthyData(GoodsType goodsType)
        {
            ClientEvents.SendGrowthyGetMoneyData(goodsType, GrowthyCode.MONEY_CODE.G_BATTLE_RANKING_REWARD,
                matchLastRanking.ranking.ToString());
        }

        private void OnOK()
        {
            Close();
        }

        /// <summary>
        /// closeAction runs in the HideLayer callback. For BattleRankingRewardLayer, that callback
        /// then closes the ranking layer as well.
        /// </summary>
        private void Close()
        {
            SceneManager.instance.HideLayer(() =>
            {
                closeAction();
            });
        }
    }
}
