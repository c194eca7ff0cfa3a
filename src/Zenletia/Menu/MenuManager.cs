using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Menu
{
    /// <summary>
    /// The menu over the world maps: the player's coins, diamonds and hearts with their sale
    /// badges, the side buttons (WorldMenuBase children, set up from the map's server reply), the
    /// home button (hidden on the world map itself) and the spirit button with its picture,
    /// ground, mood and present bubble. ZenleTiaUtils.LoadMenu adds the subclass for the map.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        public static MenuManager instance;

        /// <summary>Button back to the world map.</summary>
        public GameObject home;
        /// <summary>The event button, whose badge other screens refresh.</summary>
        public GameObject worldEventPop;

        private UILabel lbCoin;
        private UILabel lbDiamond;
        private UILabel lbHeart;
        private Dictionary<ProductGroup, GameObject> promotionBadges = new Dictionary<ProductGroup, GameObject>();
        private Dictionary<ProductGroup, UILabel> promotionRates = new Dictionary<ProductGroup, UILabel>();

        private UITexture spiritImage;
        private UITexture spiritGroundImage;
        private UISprite spiritSatietyIcon;
        private GameObject spiritBubble;

        private Result result;

        private const int MAX_COIN = 99999;
        private const int MAX_DIAMOND = 9999;

        protected virtual void Awake()
        {
            instance = this;
            GetRefObject();
            home.SetActive(false);
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        private void GetRefObject()
        {
            home = transform.Find("Bottom/Home").gameObject;
            worldEventPop = transform.Find("Right/EventPop").gameObject;

            lbCoin = transform.Find("Top/Coin/Coin_Amount").GetComponent<UILabel>();
            lbDiamond = transform.Find("Top/Diamond/Gem_Amount").GetComponent<UILabel>();
            lbHeart = transform.Find("Top/Heart/Heart_Amount").GetComponent<UILabel>();

            foreach (ProductGroup group in new[] { ProductGroup.COIN, ProductGroup.DIAMOND, ProductGroup.HEART })
            {
                string path = "Top/" + (group == ProductGroup.COIN ? "Coin" : group == ProductGroup.DIAMOND ? "Diamond" : "Heart") + "/Event";
                promotionBadges[group] = transform.Find(path).gameObject;
                promotionRates[group] = transform.Find(path + "/Amount").GetComponent<UILabel>();
                promotionBadges[group].SetActive(false);
            }

            spiritImage = transform.Find("Bottom/Spirit/Spirit").GetComponent<UITexture>();
            spiritGroundImage = transform.Find("Bottom/Spirit/Ground").GetComponent<UITexture>();
            spiritSatietyIcon = transform.Find("Bottom/Spirit/Satiety").GetComponent<UISprite>();
            spiritBubble = transform.Find("Bottom/Spirit/Bubble").gameObject;
        }

        /// <summary>
        /// Sets the menu up from the map's server reply (null where the map has none): the side
        /// buttons, the counters and the spirit button.
        /// </summary>
        public virtual void SetMenu(Result result)
        {
            this.result = result;
            UpdateMenu();
        }

        /// <summary>
        /// Refreshes everything the menu shows from the current user.
        /// </summary>
        public void UpdateMenu()
        {
            if (result != null)
            {
                foreach (WorldMenuBase menu in GetComponentsInChildren<WorldMenuBase>(true))
                    menu.Init(result);
            }
            UpdateCoins();

            SpiritManager spiritManager = SingletonGameobject<SpiritManager>.instance;
            if (spiritManager.userActiveSpirit != null)
                UpdateSpiritMenuSpiritImage(spiritManager.userActiveSpirit);
            if (spiritManager.userActiveSpiritBackground != null)
                UpdateSpiritMenuSpiritGroundImage(spiritManager.userActiveSpiritBackground);
            UpdateSpiritMenuSpiritSatiety(spiritManager.GetSpiritSatietyStep());
            UpdateUpdateSpiritMenuSpiritBubble();
        }

        public void UpdateCoins()
        {
            User user = SingletonGameobject<LocalInfo>.instance.User;
            if (user == null)
                return;

            lbCoin.text = user.totalCoin > MAX_COIN ? MAX_COIN.ToString("n0") + "+" : user.totalCoin.ToString("n0");
            lbDiamond.text = user.totalDiamond > MAX_DIAMOND ? MAX_DIAMOND.ToString("n0") + "+" : user.totalDiamond.ToString("n0");
            lbHeart.text = user.totalHeart.ToString();
        }

        /// <summary>
        /// Shows the bonus or discount rate of the goods on sale; a group not in the list loses
        /// its badge.
        /// </summary>
        public void UpdatePromotionInfo(List<WorldPromotionInfo> promotionInfos)
        {
            foreach (GameObject badge in promotionBadges.Values)
                badge.SetActive(false);
            if (promotionInfos == null)
                return;

            foreach (WorldPromotionInfo info in promotionInfos)
            {
                GameObject badge;
                if (!promotionBadges.TryGetValue(info.productGroup, out badge))
                    continue;
                badge.SetActive(true);
                promotionRates[info.productGroup].text = (info.promotionType == PromotionType.BONUS ? "+" : "-") + info.rate + "%";
            }
        }

        public void RefreshMenuDailyMission()
        {
            if (result == null)
                return;
            foreach (WorldMenuDailyMission menu in GetComponentsInChildren<WorldMenuDailyMission>(true))
                menu.Init(result);
        }

        public void ShowInvite()
        {
            SingletonGameobject<SNS>.instance.SwitchToLoginUserIfGuest(() =>
            {
                SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE, null);
            });
        }

        public void ShowRequestHeart()
        {
            SceneManager.instance.ShowLayer("GameFriend_Layer", SceneManager.HidePrevLayerType.ONE, new object[] { GAMEFRIENDLAYER_TYPE.REQUEST_HEART });
        }

        #region menu buttons
        void ShowCoinShop()
        {
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { ProductGroup.COIN });
        }

        void ShowDiamondShop()
        {
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { ProductGroup.DIAMOND });
        }

        void ShowHeartShop()
        {
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { ProductGroup.HEART });
        }

        void ShowSpirit()
        {
            SceneManager.instance.ShowLayer("SpiritMainLayer", SceneManager.HidePrevLayerType.ONE, null);
        }

        void ShowPetGacha()
        {
            SceneManager.instance.ShowLayer("SpecialGachaLayer", SceneManager.HidePrevLayerType.ONE, new object[] { SpecialGachaType.PREMIUM_PET });
        }

        void ShowPetShop()
        {
            SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { null });
        }

        void ShowCostumeSpin()
        {
            SceneManager.instance.ShowLayer("SpecialGachaLayer", SceneManager.HidePrevLayerType.ONE, new object[] { SpecialGachaType.COSTUME });
        }

        void ShowTreasure()
        {
            SceneManager.instance.ShowLayer("TreasureMainLayer", SceneManager.HidePrevLayerType.ONE, null);
        }

        void ShowPost()
        {
            SceneManager.instance.ShowLayer("PostLayer", SceneManager.HidePrevLayerType.ONE, null);
        }

        void ShowSetting()
        {
            SceneManager.instance.ShowLayer("SettingLayer", SceneManager.HidePrevLayerType.ONE, null);
        }

        void GoToBattle()
        {
            // The battle lobby offers its tutorial only when the player comes from the world map.
            SharedData.instance.movedFromWorldToBattle = true;
            SceneManager.instance.GoToScene("Battle");
        }

        void GoToQuestWorld()
        {
            SceneManager.instance.GoToScene("QuestWorld");
        }

        void GoToMagicTower()
        {
            // The scene changes only after the tower's data arrives; on error the player stays here.
            ApiRequest.RequestMagicTower().Call((result) =>
            {
                SceneManager.instance.GoToScene("MagicTower");
            }, (errorType) =>
            {

            });
        }

        void GoToWorld()
        {
            SceneManager.instance.GoToScene("World");
        }
        #endregion

        #region spirit button
        public void UpdateSpiritMenuSpiritImage(UserSpirit userSpirit)
        {
            if (userSpirit != null)
                spiritImage.mainTexture = SingletonGameobject<SpiritManager>.instance.GetSpiritTexture(userSpirit.id, userSpirit.level);
        }

        public void UpdateSpiritMenuSpiritGroundImage(UserSpiritBackground userSpiritBackground)
        {
            if (userSpiritBackground != null)
                spiritGroundImage.mainTexture = SingletonGameobject<SpiritManager>.instance.GetGroundTexture(userSpiritBackground.id);
        }

        /// <summary>
        /// The mood face of the spirit: steps up to 2 hungry, up to 3 content, above that full.
        /// </summary>
        public void UpdateSpiritMenuSpiritSatiety(SpiritSatiety spiritSatiety)
        {
            spiritSatietyIcon.gameObject.SetActive(spiritSatiety != null);
            if (spiritSatiety == null)
                return;
            if (spiritSatiety.step <= 2)
                spiritSatietyIcon.spriteName = "spirit_eat_level_face0";
            else if (spiritSatiety.step <= 3)
                spiritSatietyIcon.spriteName = "spirit_eat_level_face1";
            else
                spiritSatietyIcon.spriteName = "spirit_eat_level_face2";
        }

        /// <summary>
        /// The bubble over the spirit tells that a present waits.
        /// </summary>
        public void UpdateUpdateSpiritMenuSpiritBubble()
        {
            spiritBubble.SetActive(SingletonGameobject<SpiritManager>.instance.isExistSpiritPresent);
        }
        #endregion
    }
}
