/*
 * Drives the pre-battle option panel: it fills six item slots with their unlock state, owned
 * counts and shop promotion tags, shows the friend or random battle buttons, and opens the buy
 * layer for an item. Each of the three public Show methods refreshes the slots through
 * ShowReadyInfo, activates the object and calls _Show, which turns invites off and attaches the
 * mini layer; Hide undoes that through CloseBattle. GetRefObject must fill the per-slot arrays and
 * button references before any Show call, and Init must supply the manager before a start button
 * is pressed. stageReadyItems and productsList are rebuilt in slot order on every refresh, so
 * BuyItem can index them by slot.
 */
using System;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Battle
{
	public class BattleOptionUI : LayerManager
    {
        /// <summary>
        /// Receives the start requests; set by Init and null until then.
        /// </summary>
        BattleUIManager manager;

        /// <summary>
        /// Per-slot UI references, all indexed 0 to 5 in the same slot order; GetRefObject fills
        /// them from the children named Item1 to Item6.
        /// </summary>
        private GameObject[] itemActives;
	    private GameObject[] itemDeActives;
        private GameObject[] activeButtons;
        private UILabel[] openLimitTexts;
        private UISprite[] itemFrames;
        private UILabel[] itemNames;
        private UISprite[] itemOwnAmountFrames;
        private UISprite[] itemIcons; 
        private UILabel[] itemOwnCounts;
        private UISprite[] eventTags;
        private UILabel[] eventDescriptions;

        /// <summary>
        /// Replaced by SharedData's outplayProducts on each refresh, so the empty dictionary
        /// created here is replaced before it is read.
        /// </summary>
        private Dictionary<string, List<Product>> productsMap = new Dictionary<string, List<Product>>();
        /// <summary>
        /// Products per slot, with null for a locked slot, so index i here matches slot i in
        /// stageReadyItems and in the UI arrays.
        /// </summary>
        private List<List<Product>> productsList = new List<List<Product>>();
        private List<StageReadyItem> stageReadyItems = new List<StageReadyItem>();

        private GameObject GO_RandomOptionBtn;
        private GameObject GO_FriendOptionBtn;
        private GameObject GO_SelectedArrow;

        private TweenScale TS_ReadyBtn;
        private TweenScale TS_OneVSOneBtn;
        private TweenScale TS_OneVSFourBtn;

        /// <summary>
        /// Local positions for the owned-count label, moved further left as the count gains digits:
        /// x 77 for one digit, 65 for two, 55 for three.
        /// </summary>
        private Vector3 oneDigitOwnAmountPosition = new Vector3(77f, 57f, 0f);
        private Vector3 twoDigitOwnAmountPosition = new Vector3(65f, 57f, 0f);
        private Vector3 threeDigitOwnAmountPosition = new Vector3(55f, 57f, 0f);

        /// <summary>
        /// Player counts passed to StartRandomBattleGame by the 1 vs 1 and 1 vs 4 buttons.
        /// </summary>
        private const int MAX_USER_TWO = 2;
        private const int MAX_USER_FOUR = 4;

        /// <summary>
        /// Start guards: once a flag is set, further taps on that button do nothing. The two random
        /// flags are always tested together, so only one random match mode is requested.
        /// </summary>
        private bool isStartBattleClicked;
        private bool isStartBattleOneVsOneClicked;
        private bool isStartBattleOneVsFourClicked;
        /// <summary>
        /// Y used by GetInitPosition. Only ShowOption sets it (to -100), so the random and friend
        /// paths keep whatever value it last had, 0 at first.
        /// </summary>
        private float positionY;

        public void Init(BattleUIManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Shows the panel without switching on either battle button group, placed at y -100.
        /// </summary>
        public void ShowOption()
        {
            ShowReadyInfo();
            gameObject.SetActive(true);
            positionY = -100;
            _Show();
        }

        /// <summary>
        /// Random-battle entry: shows the 1 vs 1 and 1 vs 4 buttons and plays their scale tweens
        /// forward. CloseBattle rewinds the tweens, so the next open plays them again.
        /// </summary>
        public void ShowRandomOption()
        {
            ShowReadyInfo();
            ShowRandomBattleBtn();
            gameObject.SetActive(true);
            TS_OneVSOneBtn.PlayForward();
            TS_OneVSFourBtn.PlayForward();
            _Show();
        }

        /// <summary>
        /// Friend-battle entry: shows the friend group and plays the Ready button tween forward;
        /// CloseBattle rewinds it.
        /// </summary>
        public void ShowFriendOption()
        {
            ShowReadyInfo();
            ShowFriendBattleBtn();
            gameObject.SetActive(true);
            TS_ReadyBtn.PlayForward();
            _Show();
        }

        void ShowRandomBattleBtn()
        {
            GO_RandomOptionBtn.SetActive(true);
            GO_FriendOptionBtn.SetActive(false);
        }

        void ShowFriendBattleBtn()
        {
            GO_RandomOptionBtn.SetActive(false);
            GO_FriendOptionBtn.SetActive(true);
        }

        /// <summary>
        /// The flag makes repeated taps start only one friend game.
        /// </summary>
        void StartBattle()
        {
            if (!isStartBattleClicked)
            {
                isStartBattleClicked = true;
                manager.StartFriendBattleGame();
            }
        }

        /// <summary>
        /// Tests both flags, so after either random mode has started, neither button starts
        /// another.
        /// </summary>
        void StartBattleOneVsOne()
		{
			if (!isStartBattleOneVsOneClicked && !isStartBattleOneVsFourClicked)
			{
				isStartBattleOneVsOneClicked = true;
				manager.StartRandomBattleGame(MAX_USER_TWO);
			}
		}

		void StartBattleOneVsFour()
		{
            if (!isStartBattleOneVsOneClicked && !isStartBattleOneVsFourClicked)
			{
				isStartBattleOneVsFourClicked = true;
				manager.StartRandomBattleGame(MAX_USER_FOUR);
			}
		}

        void HideBtn()
        {
            GO_RandomOptionBtn.SetActive(false);
            GO_FriendOptionBtn.SetActive(false);
        }

        /// <summary>
        /// Undoes _Show. It turns invites back on, hides both button groups and rewinds all three
        /// tweens so the next Show can play them forward. It then hides the layer, resets the dim
        /// and removes the mini layer that _Show attached.
        /// </summary>
        private void CloseBattle()
        {
            BattleUIManager.self.SetInviteStatus(true);

            HideBtn();
            TS_ReadyBtn.ResetToBeginning();
            TS_OneVSOneBtn.ResetToBeginning();
            TS_OneVSFourBtn.ResetToBeginning();

            SceneManager.instance.HideLayer();
            SceneManager.instance.InitDim();

            SceneManager.instance.RemoveMiniMiniLayer();
        }

        public void Hide()
        {
            CloseBattle();
        }

        /// <summary>
        /// Rebuilds slot data and visuals in a fixed key order, HAMMER, HINT, BLIND, SHUFFLE,
        /// MISSILE, BLOCK, so slot 0 is HAMMER and slot 5 is BLOCK. index advances once per key in
        /// both branches, which keeps key, slot and list entries aligned.
        /// </summary>
        public void ShowReadyInfo()
        {
            // Precondition: every unlocked key needs an entry in this map, because
            // productsMap[key] below is read without a check.
            productsMap = SharedData.instance.outplayProducts;
            stageReadyItems.Clear();
            productsList.Clear();
            int index = 0;
            foreach (string key in new string[]{"HAMMER","HINT","BLIND","SHUFFLE","MISSILE","BLOCK"})
			{
                var item = GetStageReadyItemInfo(key);
                stageReadyItems.Add(item);
                // A slot is locked when the item's unlock stage is above the user's active stage.
                // Example: HINT opens at 7, so a user at stage 6 sees the locked slot with the
                // unlock text.
                if (item.openStage > SingletonGameobject<LocalInfo>.instance.User.activeStage)
                {
                    itemActives[index].SetActive(false);
                    activeButtons[index].SetActive(false);
                    itemDeActives[index].SetActive(true);
                    openLimitTexts[index].text = string.Format(ScriptLocalization.Get("Text.Stage.Ready.OpenStage"), item.openStage);
                    // The null entry keeps productsList aligned with the slot indexes.
                    productsList.Add(null);
                    ++ index;
                }
                else
                {
                    itemActives[index].SetActive(true);
                    activeButtons[index].SetActive(true);
                    
                    // BLIND and BLOCK get a different button background and orange label text.
                    // Each key always lands in the same slot (2 and 5), so this only ever touches
                    // those two buttons.
                    if ("BLIND" == key || "BLOCK" == key)
                    {
                        activeButtons[index].transform.Find("Bg").GetComponent<UISprite>().spriteName = "vs_option_buttons_buy_sp";
                        activeButtons[index].transform.Find("Text").GetComponent<UIWidget>().color = new Color(0.9999825f, 0.3960715f, 0.0f);
                    }

                    itemDeActives[index].SetActive(false);

                    itemFrames[index].spriteName = item.frame;

                    // BLOCK uses the ShortName localization key and the others use Name; both keys
                    // are built from the numeric goods type.
                    if(item.goodsType == (int)GoodsType.BLOCK)
                        itemNames[index].text = ScriptLocalization.Get("Text.Item." + item.goodsType + ".ShortName");
                    else
                        itemNames[index].text = ScriptLocalization.Get("Text.Item." + item.goodsType + ".Name");

                    // The name x position defaults to the English offset. A saved LANGUAGE of
                    // Japanese also applies the Japanese letter spacing, while Chinese changes
                    // only x. Example for HINT: -5 in English, -14 in Japanese, -13 in Chinese.
                    int posX = item.englishPositionX;
                    if (PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Japanese.ToString()))
                    {
                        itemNames[index].spacingX = item.japanSpacingX;
                        posX = item.japanPositionX;
                    }
                    else if (PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Chinese.ToString()))
                    {
                        posX = item.chinesePositionX;
                    }
                    itemNames[index].transform.localPosition = new Vector3(posX, -58f, 0f);

					UIAtlas atlas;
					// Items without their own atlas name load from ItemAtlas; BLIND, BLOCK and
					// MISSILE name Item2Atlas.
					if (item.atlasName == null)
					{
						atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "ItemAtlas", true);
					}
					else
					{
						atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", item.atlasName, true);
					}
					itemIcons[index].atlas = atlas;
                    itemIcons[index].spriteName = item.smallIcon;
                    itemIcons[index].MakePixelPerfect();
                    itemIcons[index].transform.localScale = new Vector3(0.942f, 0.942f, 0f);
                
                    // 保有個数
                    int ownItemCount = Mathf.Min(SingletonGameobject<LocalInfo>.instance.User.GetOwnItemCount(item.goodsType), 999);

                    // The frame sprite and label position are chosen by digit count: 7 gives
                    // prep_owns_01 at x 77, 42 gives prep_owns_03 at x 65, and 999 gives
                    // prep_owns_02 at x 55. A count below 0 also takes the one-digit branch.
                    if (ownItemCount >= 10 && ownItemCount < 100)
                    {
                        itemOwnAmountFrames[index].spriteName = "prep_owns_03";
                        itemOwnCounts[index].transform.localPosition = twoDigitOwnAmountPosition;
                    }
                    else if (ownItemCount >= 100)
                    {
                        itemOwnAmountFrames[index].spriteName = "prep_owns_02";
                        itemOwnCounts[index].transform.localPosition = threeDigitOwnAmountPosition;
                    }
                    else
                    {
                        itemOwnAmountFrames[index].spriteName = "prep_owns_01";
                        itemOwnCounts[index].transform.localPosition = oneDigitOwnAmountPosition;
                    }

                    // MakePixelPerfect resizes the frame to the native size of the sprite just
                    // chosen.
                    itemOwnAmountFrames[index].MakePixelPerfect();
                    itemOwnCounts[index].text = ownItemCount.ToString();

                    // Picks one promotion across all the item's products, with the precedence
                    // BONUS, then DISCOUNT, then BUNDLE_ITEM. Any product with a nonzero
                    // bonusAmount sets BONUS, a discount only replaces a non-bonus type, and a
                    // bundle only holds if nothing else was found. Example: a 10% bonus product
                    // followed by a 30% discount product leaves BONUS at 10, shown as 10% BONUS.
                    PRODUCT_PROMOTION_TYPE promotionType = PRODUCT_PROMOTION_TYPE.NONE;
                    int promotionRate = 0;
                    foreach (var product in productsMap[key])
                    {
                        if (product.bonusAmount != 0)
                        {
                            if (product.bonusRate > promotionRate)
                                promotionRate = product.bonusRate;

                            promotionType = PRODUCT_PROMOTION_TYPE.BONUS;
                        }
                        else if (product.discountRate != 0 && (promotionType == PRODUCT_PROMOTION_TYPE.DISCOUNT || promotionType == PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM || promotionType == PRODUCT_PROMOTION_TYPE.NONE))
                        {
                            if (product.discountRate > promotionRate)
                                promotionRate = product.discountRate;

                            promotionType = PRODUCT_PROMOTION_TYPE.DISCOUNT;
                        }
                        else if (product.bundleGoodsType != GoodsType.NONE)
                        {
                            if (promotionType == PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM || promotionType == PRODUCT_PROMOTION_TYPE.NONE)
                                promotionType = PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM;
                        }
                    }

                    // Each type shows the tag and text with its own background sprite. NONE hides
                    // both, so a tag from an earlier refresh does not stay on screen.
                    switch (promotionType)
                    {
                        case PRODUCT_PROMOTION_TYPE.BONUS:
                            eventTags[index].gameObject.SetActive(true);
                            eventDescriptions[index].gameObject.SetActive(true);
                            eventTags[index].spriteName = "prep_ev_ib_back";
                            eventDescriptions[index].text = string.Format("{0}%\nBONUS", promotionRate);
                            break;

                        case PRODUCT_PROMOTION_TYPE.DISCOUNT:
                            eventTags[index].gameObject.SetActive(true);
                            eventDescriptions[index].gameObject.SetActive(true);
                            eventTags[index].spriteName = "prep_ev_of_back";
                            eventDescriptions[index].text = string.Format("{0}%\nOFF", promotionRate);
                            break;

                        case PRODUCT_PROMOTION_TYPE.BUNDLE_ITEM:
                            eventTags[index].gameObject.SetActive(true);
                            eventDescriptions[index].gameObject.SetActive(true);
                            eventTags[index].spriteName = "prep_ev_pb_back";
                            eventDescriptions[index].text = "ITEM\nBONUS";
                            break;

                        case PRODUCT_PROMOTION_TYPE.NONE:
                            eventTags[index].gameObject.SetActive(false);
                            eventDescriptions[index].gameObject.SetActive(false);
                            break;
                    }

                    // Stored only for unlocked slots, and paired with the stageReadyItems entry at
                    // the same index for BuyItem.
                    productsList.Add(productsMap[key]);
                    ++ index;
                    promotionRate = 0;
                }
            }
        }

        /// <summary>
        /// Returns fixed display and unlock data for one of the six item keys, or null for any
        /// other key; ShowReadyInfo passes only those six. A limit of -1 means no ownership cap,
        /// since BuyItem checks the limit only when it is above 0.
        /// </summary>
        StageReadyItem GetStageReadyItemInfo(string key)
        {
            StageReadyItem item = null;
            if (key == "HINT")
            {
                item = new StageReadyItem();
                item.goodsType = (int)GoodsType.HINT;
                item.smallIcon = "hc_s";
                item.largeIcon = "hc_l";
                item.title = "title_hint";
                item.frame = "prep_hint_ib";
                item.englishPositionX = -5;
                item.chinesePositionX = -13;
                item.japanPositionX = -14;
                item.japanSpacingX = -5;
                item.limit = -1;
                item.openStage = 7;
                return item;
            }
            else if (key == "SHUFFLE")
            {
                item = new StageReadyItem();
                item.goodsType = (int)GoodsType.SHUFFLE;
                item.smallIcon = "sh_s";
                item.largeIcon = "sh_l";
                item.title = "title_shuffle";
                item.frame = "prep_shuffle_ib";
                item.englishPositionX = -14;
                item.chinesePositionX = -13;
                item.japanPositionX = -16;
                item.japanSpacingX = -6;
                item.limit = -1;
                item.openStage = 8;
                return item;
            }
            else if (key == "HAMMER")
            {
                item = new StageReadyItem();
                item.goodsType = (int)GoodsType.HAMMER;
                item.smallIcon = "bs_s";
                item.largeIcon = "bs_l";
                item.title = "title_hammer";
                item.frame = "prep_hammer_ib";
                item.englishPositionX = -14;
                item.chinesePositionX = -11;
                item.japanPositionX = -14;
                item.japanSpacingX = -2;
                item.limit = -1;
                item.openStage = 9;
                return item;
            }
            else if (key == "BLIND")
            {
                item = new StageReadyItem();
                item.goodsType = (int)GoodsType.BLIND;
                item.atlasName = "Item2Atlas";
                item.smallIcon = "bl_s";
                item.largeIcon = "bl_l";
                item.title = "title_blind";
                item.frame = "prep_blind_ib";
                item.englishPositionX = -14;
                item.chinesePositionX = -11;
                item.japanPositionX = -14;
                item.japanSpacingX = -2;
                item.limit = -1;
                item.openStage = 9;
                return item;
            }
            else if (key == "BLOCK")
            {
                item = new StageReadyItem();
                item.goodsType = (int)GoodsType.BLOCK;
                item.atlasName = "Item2Atlas";
                item.smallIcon = "item_block_s";
                item.largeIcon = "item_block_l";
                item.title = "title_blockplus";
                item.frame = "prep_block_ib";
                item.englishPositionX = -14;
                item.chinesePositionX = -11;
                item.japanPositionX = -14;
                item.japanSpacingX = -2;
                item.limit = -1;
                item.openStage = 9;
                return item;
            }
            else if (key == "MISSILE")
            {
                item = new StageReadyItem();
                item.goodsType = (int)GoodsType.MISSILE;
                item.smallIcon = "missile_s";
                item.largeIcon = "missile_l";
                item.title = "missile_title";
                item.frame = "prep_missile_ib";
                item.atlasName = "Item2Atlas";
                item.englishPositionX = -14;
                item.japanPositionX = -5;
                item.japanSpacingX = -2;
                item.limit = -1;
                item.openStage = 9;
                item.titleAtlasLocalizationKey = "Atlas.World.Text02";
                item.descIconAtlasName = "WorldUI05Atlas";
                item.descIconSpriteName = "ui_itemshop_missile_image_backimage";
                return item;
            }
            return item;
        }

        /// <summary>
        /// Opens the buy layer for the given slot with that slot's item data and product list. The
        /// Action passed as the fourth parameter re-runs ShowReadyInfo, so counts and tags refresh
        /// when the buy layer invokes it. If an item's limit were positive and already reached, a
        /// max-item popup would show instead; every item here uses -1.
        /// </summary>
        void BuyItem(int itemIndex)
        {
            var item = stageReadyItems[itemIndex];
            var products = productsList[itemIndex];
            if (item.limit > 0 && SingletonGameobject<LocalInfo>.instance.User.GetOwnItemCount(item.goodsType) >= item.limit)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.MaxItem")
                    , UIWidget.Pivot.Center, null, null);
            }
            else
            {
                SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, new object[] { item, products, null, new Action(()=>
                {
                    ShowReadyInfo();
                })}, null);
            }
        }

        /// <summary>
        /// Buy button handlers: BuyItem1 is slot 0 (HAMMER) through BuyItem6 as slot 5 (BLOCK),
        /// following ShowReadyInfo's key order.
        /// </summary>
        void BuyItem1()
        {
            BuyItem(0);
        }

        void BuyItem2()
        {
            BuyItem(1);
        }

        void BuyItem3()
        {
            BuyItem(2);
        }

        void BuyItem4()
        {
            BuyItem(3);
        }

        void BuyItem5()
        {
            BuyItem(4);
        }

        void BuyItem6()
        {
            BuyItem(5);
        }

        /// <summary>
        /// Caches references for six slots from Top/Item/Active/ItemN and Top/Item/DeActive/ItemN,
        /// with the buy buttons under Top/Item/Active/Button; array index i maps to N = i + 1. A
        /// missing child throws here, because each Find result is dereferenced directly.
        /// </summary>
        protected override void GetRefObject()
        {
            int NUM_ITEM = 6;
            var ts = transform;

			itemActives = new GameObject[NUM_ITEM];
            itemDeActives = new GameObject[NUM_ITEM];
            activeButtons = new GameObject[NUM_ITEM];
            openLimitTexts = new UILabel[NUM_ITEM];
            itemFrames = new UISprite[NUM_ITEM];
            itemNames = new UILabel[NUM_ITEM];
            itemOwnAmountFrames = new UISprite[NUM_ITEM];
            itemIcons = new UISprite[NUM_ITEM];
            itemOwnCounts = new UILabel[NUM_ITEM];
            eventTags = new UISprite[NUM_ITEM];
            eventDescriptions = new UILabel[NUM_ITEM];

            for (int i = 0; i < NUM_ITEM; i++)
			{
                itemActives[i] = ts.Find("Top/Item/Active/Item" + (i+1)).gameObject;
                itemDeActives[i] = ts.Find("Top/Item/DeActive/Item" + (i+1)).gameObject;
                activeButtons[i] = ts.Find("Top/Item/Active/Button/BuyButton" + (i+1)).gameObject;
                openLimitTexts[i] = ts.Find("Top/Item/DeActive/Item" + (i+1) + "/Text").GetComponent<UILabel>();
                itemFrames[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Frame").GetComponent<UISprite>();
                itemNames[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Name").GetComponent<UILabel>();
                itemOwnAmountFrames[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Amount/Frame").GetComponent<UISprite>();
                itemIcons[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Icon").GetComponent<UISprite>();
                itemOwnCounts[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Amount/Count").GetComponent<UILabel>();
                eventTags[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Event_Tag").GetComponent<UISprite>();
                eventDescriptions[i] = ts.Find("Top/Item/Active/Item" + (i+1) + "/Event_Description").GetComponent<UILabel>();
            }

            // Button groups and their tweens: Ready sits under the friend group, and 1_1 and 1_4
            // sit under the random group.
            GO_RandomOptionBtn = ts.Find("Btns/BattleRandom").gameObject;
            GO_FriendOptionBtn = ts.Find("Btns/BattleFriend").gameObject;
            TS_ReadyBtn = ts.Find("Btns/BattleFriend/Ready").GetComponent<TweenScale>();
            TS_OneVSOneBtn = ts.Find("Btns/BattleRandom/1_1").GetComponent<TweenScale>();
            TS_OneVSFourBtn = ts.Find("Btns/BattleRandom/1_4").GetComponent<TweenScale>();
        }

        protected override void SetActiveStatus()
        {
            HideBtn();
        }

        /// <summary>
        /// Start position of the layer, taken from positionY.
        /// </summary>
        protected override Vector3 GetInitPosition()
        {
            return new Vector3(0, positionY, 0);
        }

        /// <summary>
        /// Common show step: turns invites off while the panel is up, sets the panel depth to 50,
        /// attaches the mini layer that CloseBattle later removes, then shows with no callbacks.
        /// </summary>
        void _Show()
        {
            BattleUIManager.self.SetInviteStatus(false);

            GetComponent<UIPanel>().depth = 50;
            SceneManager.instance.AttachMiniMiniLayer();
            Show(null, null);
        }
    }
}
