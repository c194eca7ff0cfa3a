/*
 * Plays the result of a pet shop exploration as a pot-opening animation, then hands off to an item
 * or treasure result layer. Show stores the reward and callback, plays the initial animation and
 * dresses the pot sprites from the entry that matches the reward's box type. StartAnim must come
 * after Show, because the coroutine reads the stored reward, callback and sound name. After
 * animPlayTime seconds the coroutine opens one result layer, and closing that layer runs onEnd and
 * then hides this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Inventory.PetShop
{
    public class PetShopExploreResult : MonoBehaviour
    {
        public AnimGroup initMode;
        public AnimGroup startMode;
        public float animPlayTime;
        public UISprite potTop;
        public UISprite potBottom;

        public List<PotImageInfo> potImageInfos;

        private string soundName;
        private ExploreRewardResult exploreRewardResult;
        private Action onEnd;
        private int potBottomDepth;

        private void Awake()
        {
            // Caches the bottom sprite's scene depth as a fixed base, so repeated Show calls
            // assign depths relative to the same value instead of drifting upward.
            potBottomDepth = potBottom.depth;
        }

        public void Show(ExploreRewardResult exploreRewardResult, Action onEnd)
        {
            // A null result skips the animation but still invokes onEnd, so the caller's flow
            // continues.
            if (exploreRewardResult == null)
            {
                TLog.LogWarning("reward result is null");
                onEnd?.Invoke();
                return;
            }

            this.exploreRewardResult = exploreRewardResult;
            this.onEnd = onEnd;

            gameObject.SetActive(true);

            // 初期モーション
            initMode.Play();

            // If no entry matches the box type, the sprites, depths and sound keep their values
            // from the previous Show.
            var potImageInfo = potImageInfos.Find(i => i.exploreTreasureBoxType == exploreRewardResult.exploreTreasureBoxEnumType);
            if (potImageInfo != null)
            {
                potTop.spriteName = potImageInfo.topSpriteName;
                potTop.transform.localPosition = potImageInfo.topSpritePos;
                potBottom.spriteName = potImageInfo.bottomSpriteName;
                potBottom.transform.localPosition = potImageInfo.bottomSpritePos;

                // Whichever sprite is flagged gets base+1 and draws over the other. For example, a
                // base of 10 with topDepthBig gives top 11 and bottom 10.
                if (potImageInfo.topDepthBig)
                {
                    potTop.depth = potBottomDepth + 1;
                    potBottom.depth = potBottomDepth;
                }
                else
                {
                    potTop.depth = potBottomDepth;
                    potBottom.depth = potBottomDepth + 1;
                }
                
                potTop.MakePixelPerfect();
                potBottom.MakePixelPerfect();

                this.soundName = potImageInfo.soundName;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void StartAnim()
        {
            StartCoroutine(StartToShowItemResult(exploreRewardResult, onEnd));
        }

        private IEnumerator StartToShowItemResult(ExploreRewardResult exploreRewardResult, Action onEnd)
        {
            startMode.Play();

            SoundManager.instance.PlaySound(soundName, false);

            yield return new WaitForSeconds(animPlayTime);

            // Wraps the caller's callback so that closing the result layer also hides this object,
            // after onEnd has run.
            Action onEndOfShowLayer = () =>
            {
                onEnd?.Invoke();
                Hide();
            };

            // Goods take precedence, so a treasure piece is shown only when goods is null.
            if (exploreRewardResult.goods != null)
            {
                SceneManager.instance.ShowLayer("ItemResultLayer", SceneManager.HidePrevLayerType.NONE, new object[] { exploreRewardResult.goods, onEndOfShowLayer });

                SendGrowthyData(exploreRewardResult.goods);
            }
            else if (exploreRewardResult.treasurePieceResult != null)
            {
                // Records the obtained treasure id in shared state before the treasure layer
                // opens.
                SharedData.instance.lastObtainedTreasureID = exploreRewardResult.treasurePieceResult.treasureId;
                SceneManager.instance.ShowLayer("TreasureResultLayer", SceneManager.HidePrevLayerType.NONE, new object[] { exploreRewardResult.treasurePieceResult, onEndOfShowLayer, "PET_SHOP_EXPLORE_RESULT" });
            }
        }

        private void SendGrowthyData(Goods goods)
        {
            ClientEvents.SendGrowthyGetMoneyData(goods.goodsType, GrowthyCode.MONEY_CODE.G_COMPLETE_ADVENTURE, ClientEvents.GetItemId(goods.goodsType));
        }

        /// <summary>
        /// Holds one inspector-configured entry per box type, and Find returns the first entry that
        /// matches.
        /// </summary>
        [Serializable]
        public class PotImageInfo
        {
            public ExploreTreasureBoxType exploreTreasureBoxType;
            public string topSpriteName;
            public Vector3 topSpritePos;
            public string bottomSpriteName;
            public Vector3 bottomSpritePos;
            public bool topDepthBig;
            public string soundName;
        }
    }
}
