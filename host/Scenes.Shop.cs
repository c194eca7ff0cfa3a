// The shop's prefabs (ShopLayer, its product rows) and the other layers of the shop, lucky draws, missions,
// attendance and the mailbox: only what their code looks up.
using UnityEngine;
using Zenletia.Support;
using Zenletia.World;

public static partial class Scenes
{
    static partial void RegisterShop()
    {
        Placeholder.PrefabContents["ShopLayer"] = ShopLayerPrefab;
        Placeholder.PrefabContents["ShopCoinItem_preb"] = prefab => ShopItem<ShopCoinItem>(prefab, prefab);
        Placeholder.PrefabContents["ShopGemItem_preb"] = prefab => ShopItem<ShopGemItem>(prefab, prefab);
        Placeholder.PrefabContents["ShopHeartItemPreb"] = prefab => ShopItem<ShopHeartItem>(prefab, prefab);
        Placeholder.PrefabContents["ShopSpadeItemPreb"] = prefab => ShopItem<ShopSpadeItem>(prefab, prefab);
        // A special offer's button is its "buy_button" child.
        Placeholder.PrefabContents["ShopSpecialItem_preb"] = ShopSpecialItemPrefab;
        Placeholder.PrefabContents["PackageShopLayer"] = PackageShopPrefab;
        Placeholder.PrefabContents["SpecialShopDetailLayer"] = SpecialShopDetailPrefab;
        // The mystery spin's button (shown when its intro ends), and its skeletons, each starting on its intro
        // animation; the tongs' touch animation keys the "finishlight" event that goes on to the reveal.
        Placeholder.PrefabContents["MysterySpinLayer"] = prefab => ButtonTo(Child(Child(prefab, "Spin"), "SpinButton"), prefab, "OnGachaButtonClicked");
        // The reveal's OK (back to the shop) and Retry (another spin) buttons.
        Placeholder.PrefabContents["MysterySpinResultLayer"] = prefab => LayerButtons(prefab.transform, "Reward/Result/Button/OK:Close", "Reward/Result/Button/Retry:RetrySpin");
        foreach (string[] spine in new[] { new[] { "body", "01_body_intro" }, new[] { "tongs", "01_tongs_intro" }, new[] { "ball", "01_ball_intro" },
            new[] { "button", "01_button_intro" }, new[] { "finishlight", "03_tongs_finishlight" }, new[] { "reward", "zenletia_gacha_reward" } })
        {
            Placeholder.PrefabContents["mysterybox_gacha_" + spine[0]] = prefab =>
            {
                Spine.Unity.SkeletonAnimation animation = prefab.AddComponent<Spine.Unity.SkeletonAnimation>();
                animation.skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
                if (spine[0] == "tongs")
                    animation.skeletonDataAsset.events["03_tongs_touch"] = new[] { new System.Collections.Generic.KeyValuePair<float, string>(0.5f, "finishlight") };
                animation.AnimationName = spine[1];
            };
        }
        Placeholder.PrefabContents["PostLayer"] = PostLayerPrefab;
        Placeholder.PrefabContents["DailyMissionLayer"] = DailyMissionLayerPrefab;
        Placeholder.PrefabContents["ContinueAttendanceRewards_Layer"] = ContinueAttendancePrefab;
        Placeholder.PrefabContents["CumulativeAttendanceRewards_Layer"] = CumulativeAttendancePrefab;
        Placeholder.PrefabContents["NewbieAttendanceRewardsLayer"] = NewbieAttendancePrefab;
        Placeholder.PrefabContents["WorldEventPopLayer"] = WorldEventPopPrefab;
        // The welcome back (and its heart gift's button), the world clear event and the login event: their buttons that close them.
        Placeholder.PrefabContents["WelcomeBackLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.LoginEvent.WelcomeBackLayer>(),
            "Close:Close", "Body/Gift/Progress/Go:GetGift");
        // Asking a friend back: its button and close button; the master's cheering gift's OK, buy and cancel buttons;
        // the bonus pack's buy, done and close buttons and its five stages' accept buttons.
        Placeholder.PrefabContents["ComebackRequestLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<ComebackRequestLayer>(), "Body/Button:RequestComebackToFriend", "Close:Close");
        Placeholder.PrefabContents["CheeringGift_Layer"] = prefab => LayerButtons(prefab.AddComponent<CheeringGiftLayer>(),
            "Body/Bottom/Button/Ok:Close", "Body/Bottom/Button/Buy:Buy", "Close:Cancel");
        Placeholder.PrefabContents["ZenleTiaBonusPackLayer"] = prefab =>
        {
            LayerButtons(prefab.transform, "BuyButton:OnClickBuy", "DoneButton:OnClickClose", "Close:OnClickClose");
            for (int i = 1; i <= 5; i++) LayerButtons(MadeAt(prefab, "Map/Stages/Stage" + i).AddComponent<ZenleTiaBonusPackStage>(), "AcceptButton:OnClickAccept");
        };
        Placeholder.PrefabContents["WorldClearEventLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<WorldClearEventLayer>().gameObject, "Close");
        Placeholder.PrefabContents["LoginEventLayer"] = prefab =>
            ButtonTo(Child(prefab, "Ok"), prefab.AddComponent<LoginEventLayer>().gameObject, "Close");
        // The star collection reward's OK.
        Placeholder.PrefabContents["StarCollectionRewardLayer"] = prefab => ButtonTo(Child(prefab, "Ok"), prefab, "OnClickOk");
        Placeholder.PrefabContents["MedalSlotLayer"] = MedalSlotPrefab;
        // A treasure piece won (a medal slot prize): its OK.
        Placeholder.PrefabContents["TreasureResultLayer"] = prefab => ButtonTo(Child(prefab, "Ok"), prefab, "OnClickOk");
        Placeholder.PrefabContents["LuckyBagShopLayer"] = LuckyBagShopPrefab;
        // The dormant friends' cumulative wake-up event: its close button.
        Placeholder.PrefabContents["DormantCumulativeWakeUpPopupLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<DormantCumulativeWakeUpPopupLayer>().gameObject, "Close");
        // The lucky bag's result: the bag, whose tap opens it, and the close button the reveal shows; the reveal's
        // capsule skeleton plays the reward animation.
        Placeholder.PrefabContents["LuckyBagResultLayer"] = prefab =>
        {
            ButtonTo(MadeAt(prefab, "Opening/LuckyBag"), prefab, "ShowResult");
            ButtonTo(MadeAt(prefab, "Result/Button"), prefab, "Close");
        };
        Placeholder.PrefabContents["zenletia_gacha_reward"] = prefab =>
            prefab.AddComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "zenletia_gacha_reward";
        // The limited shop's buy button.
        Placeholder.PrefabContents["LimitedShopLayer"] = prefab => ButtonTo(Child(prefab, "Buy"), prefab, "BuyItem");
        // The conditional shop's buy and close buttons; the conditional package shop's buy button.
        Placeholder.PrefabContents["ConditionalShopLayer"] = prefab =>
        {
            ButtonTo(Child(prefab, "BuyButton"), prefab.AddComponent<ConditionalShopLayer>().gameObject, "BuyItem");
            ButtonTo(Child(prefab, "Close"), prefab, "ShowCloseConfirmPopup");
        };
        Placeholder.PrefabContents["ConditionalPackageShopLayer"] = prefab => ButtonTo(Child(prefab, "Buy"), prefab, "BuyItemPackage");
        // The alphabet collection event: its close button.
        Placeholder.PrefabContents["AlphabetCollectionLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<AlphabetCollectionLayer>().gameObject, "Close");
        // The mission stamp event: its follow, sticker and close buttons.
        Placeholder.PrefabContents["MissionStampLayer"] = prefab => LayerButtons(prefab.AddComponent<MissionStampLayer>(),
            "Mission/Follow:OnClickFollow", "Complete/Sticker:OnClickSticker", "Close:Close");
        // The mission ranking's how-to: its close button.
        Placeholder.PrefabContents["MissionRankingTutorialLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<MissionRankingTutorialLayer>().gameObject, "Close");
        Placeholder.PrefabContents["MissionRankingLayer"] = MissionRankingPrefab;
        // The layers the mission ranking opens: their close buttons, the change's OK.
        Placeholder.PrefabContents["MissionRankingInfoLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<MissionRankingInfoLayer>().gameObject, "Close");
        Placeholder.PrefabContents["MissionRankingBonusPointLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<MissionRankingBonusPointLayer>().gameObject, "Close");
        Placeholder.PrefabContents["MissionRankingRewardLayer"] = prefab =>
            ButtonTo(Child(prefab, "Close"), prefab.AddComponent<MissionRankingRewardLayer>().gameObject, "Close");
        Placeholder.PrefabContents["MissionRankingChangeLayer"] = prefab =>
        {
            ButtonTo(MadeAt(prefab, "Body/Ok"), prefab.AddComponent<MissionRankingChangeLayer>().gameObject, "Ok");
            ButtonTo(MadeAt(prefab, "Body/Close"), prefab, "Close");
        };
        // The World's popups of a banned user, an on-time event's reward and last period's mission ranking reward:
        // their OK buttons.
        Placeholder.PrefabContents["BannedUserPopupLayer"] = prefab => LayerButtons(prefab.AddComponent<BannedUserPopupLayer>(), "Ok:OnClickOk");
        Placeholder.PrefabContents["OnTimeEventLayer"] = prefab => LayerButtons(prefab.AddComponent<OnTimeEventLayer>(), "Ok:OnClickOk");
        Placeholder.PrefabContents["MissionRankingRewardResultLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<MissionRankingRewardResultLayer>(), "Ok:OnClickOk");
    }

    // A button whose click sends its message to another object (the layer or row that owns it).
    static GameObject ButtonTo(GameObject go, GameObject receiver, string functionName)
    {
        return Button(go, functionName, new Vector3(120f, 60f, 0f), receiver);
    }

    // The shop: its tabs (the layer makes them radio buttons), its close button and the product lists of the body,
    // each a scroll view in its own panel. The lists are plain objects: the layer finds a row by its product id
    // and adds only the rows it finds none of.
    static void ShopLayerPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "Close");
        GameObject body = Child(prefab, "Body");
        // The heart tab's button that asks friends for hearts.
        ButtonTo(Child(body, "Req_Heart"), prefab, "RequestHeart");
        foreach (string list in new[] { "GemList", "CoinList", "HeartList", "SpadeList", "SpecialList" })
        {
            GameObject go = new GameObject(list);
            go.transform.SetParent(body.transform, false);
            go.AddComponent<UIPanel>();
            go.AddComponent<UIScrollView>();
        }
    }

    // A product row: its component, and its buy button (the row itself or a child) that calls the row's Buy.
    static void ShopItem<T>(GameObject prefab, GameObject button) where T : Component
    {
        prefab.AddComponent<T>();
        ButtonTo(button, prefab, "Buy");
    }

    // A special shop row: its buy button, its detail button (shown for a package or mystery box), and the banner
    // (url_image) a month package shows instead, which opens the package shop.
    static void ShopSpecialItemPrefab(GameObject prefab)
    {
        ShopItem<ShopSpecialItem>(prefab, Child(prefab, "buy_button"));
        ButtonTo(MadeAt(prefab, "special_item_icon/detail"), prefab, "ShowDetail");
        GameObject banner = Child(prefab, "url_image");
        banner.AddComponent<UITexture>();
        ButtonTo(banner, prefab, "OpenMonthPackageSale");
    }

    // The package shop: its goods (three item slots, each an icon and a count), its buy and close buttons.
    static void PackageShopPrefab(GameObject prefab)
    {
        GameObject body = Child(prefab, "Body");
        ItemSlots(Child(body, "Goods").AddComponent<ItemInfoListUI>(), 3);
        ButtonTo(Child(body, "Buy"), prefab, "OnClickBuy");
        ButtonTo(Child(prefab, "Close"), prefab, "OnClickClose");
    }

    // A special sale's detail: its three rows of package goods (three slots each) and its close button.
    static void SpecialShopDetailPrefab(GameObject prefab)
    {
        prefab.AddComponent<SpecialShopDetailLayer>();
        for (int i = 1; i <= 3; i++) ItemSlots(MadeAt(prefab, "Body/Rewards/" + i).AddComponent<ItemInfoListUI>(), 3);
        ButtonTo(Child(prefab, "Close"), prefab, "Close");
    }

    // A row of reward slots (ItemInfoListUI): count slots "1".., each an icon and a count.
    static void ItemSlots(ItemInfoListUI list, int count)
    {
        list.itemUis = new ItemInfoUI[count];
        for (int i = 0; i < count; i++)
        {
            GameObject slot = Child(list.gameObject, (i + 1).ToString());
            list.itemUis[i] = slot.AddComponent<ItemInfoUI>();
            list.itemUis[i].itemUi = Child(slot, "Icon").AddComponent<UISprite>();
            list.itemUis[i].countUi = Child(slot, "Count").AddComponent<UILabel>();
        }
    }

    // The mailbox: its close button and the grid of posts, whose first row "0" is the template of the others.
    // A row's friend and gift buttons receive its post.
    static void PostLayerPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "OnClickClose");
        GameObject grid = Child(Child(Child(prefab, "Body"), "ScrollView"), "Grid");
        grid.AddComponent<UIGrid>();
        GameObject row = Child(grid, "0");
        PostItem item = row.AddComponent<PostItem>();
        ButtonTo(item.friendButton, row, "Receive");
        ButtonTo(item.giftButton, row, "Receive");
    }

    // The missions: the daily and weekly tabs, the two lists (plain scroll views with their grids: the layer fills
    // a list once, while it holds no row), the row template, whose reward button calls the row's GetReward, and the
    // all-clear's result, whose touch hides it.
    static void DailyMissionLayerPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "Close");
        ButtonTo(Child(prefab, "AllClearResultRewardLayer"), prefab, "HideAllClearRewardItemLayer");
        GameObject tab = Child(prefab, "Tab");
        ButtonTo(Child(tab, "Daily"), prefab, "ShowDailyMission");
        ButtonTo(Child(tab, "Weekly"), prefab, "ShowWeeklyMission");
        GameObject contents = Child(prefab, "Contents");
        foreach (string kind in new[] { "Daily", "Weekly" })
        {
            GameObject list = new GameObject("MissionList");
            list.transform.SetParent(Child(contents, kind).transform, false);
            list.AddComponent<UIScrollView>();
            list.AddComponent<UIGrid>();
        }
        GameObject row = Child(contents, "MissionItem");
        row.AddComponent<DailyMissionItem>();
        ButtonTo(Child(row, "RewardButton"), row, "GetReward");
    }

    // The days of a login reward layer, and one part of each day (its amount, icon, stamp...).
    static GameObject[] Days(GameObject prefab, int count)
    {
        GameObject[] days = new GameObject[count];
        for (int i = 0; i < count; i++) days[i] = Child(prefab, "Day" + (i + 1));
        return days;
    }

    static T[] Parts<T>(GameObject[] days, string name) where T : Component
    {
        return System.Array.ConvertAll(days, day => Child(day, name).AddComponent<T>());
    }

    // The consecutive login days' rewards: seven days, each with its item, amount, icon, background, stamp and
    // day labels; the panda that stands on today; the button (today's reward) that closes it.
    static void ContinueAttendancePrefab(GameObject prefab)
    {
        ContinueAttendanceRewardLayer layer = prefab.AddComponent<ContinueAttendanceRewardLayer>();
        layer.items = Days(prefab, 7);
        layer.itemAmounts = Parts<UILabel>(layer.items, "Amount");
        layer.itemIcons = Parts<UISprite>(layer.items, "Icon");
        layer.itemRewardBgs = Parts<UISprite>(layer.items, "RewardBg");
        layer.rewardMarkers = Parts<UISprite>(layer.items, "Stamp");
        layer.readyDays = Parts<UILabel>(layer.items, "ReadyDay");
        layer.rewardDays = Parts<UILabel>(layer.items, "RewardDay");
        ButtonTo(Child(prefab, "Ok"), prefab, "Close");
    }

    // The month's login rewards: ten days, each with its amount, icon and stamp; the button that closes it.
    static void CumulativeAttendancePrefab(GameObject prefab)
    {
        CumulativeAttendanceRewardsLayer layer = prefab.AddComponent<CumulativeAttendanceRewardsLayer>();
        layer.items = Days(prefab, 10);
        layer.itemAmounts = Parts<UILabel>(layer.items, "Amount");
        layer.itemIcons = Parts<UISprite>(layer.items, "Icon");
        layer.rewardMarkers = Parts<UISprite>(layer.items, "Stamp");
        ButtonTo(Child(prefab, "Ok"), prefab, "Close");
    }

    // A new user's login rewards: seven days, each with its amount, icon and received mark; the button that closes it.
    static void NewbieAttendancePrefab(GameObject prefab)
    {
        NewbieAttendanceRewardsLayer layer = prefab.AddComponent<NewbieAttendanceRewardsLayer>();
        layer.items = Days(prefab, 7);
        layer.itemAmounts = Parts<UILabel>(layer.items, "Amount");
        layer.itemIcons = Parts<UISprite>(layer.items, "Icon");
        layer.receivedMarkers = System.Array.ConvertAll(layer.items, day => Child(day, "Received"));
        ButtonTo(Child(prefab, "Ok"), prefab, "Close");
    }

    // The events popup: its list of events (a grid the layer fills from the row template, whose click opens the
    // event's layer) and its hot time events.
    static void WorldEventPopPrefab(GameObject prefab)
    {
        prefab.AddComponent<WorldEventPopLayer>();
        // Its panel drawn above the map's, so a tap on a row reaches the row.
        prefab.AddComponent<UIPanel>().depth = 10;
        GameObject events = Child(prefab, "Event");
        GameObject list = new GameObject("List");
        list.transform.SetParent(events.transform, false);
        list.AddComponent<UIGrid>();
        GameObject row = Child(events, "EventItem");
        row.AddComponent<WorldEventPopEventItem>();
        ButtonTo(row, row, "ShowEventLayer");
    }

    // The medal slot's spin and close buttons, and the OK button of its result panel.
    static void MedalSlotPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "Close");
        ButtonTo(Child(Child(Child(prefab, "SlotMachine"), "BottomButton"), "Spin"), prefab, "MedalSlotSpin");
        ButtonTo(Child(Child(prefab, "Result"), "Ok"), prefab, "ResultClose");
    }

    // The lucky bags: the row template of their list, whose buy button calls the row's Buy.
    static void LuckyBagShopPrefab(GameObject prefab)
    {
        GameObject row = Child(Child(prefab, "Body"), "LuckyBagListItem");
        row.AddComponent<LuckyBagShopItem>();
        ButtonTo(Child(row, "BuyButton"), row, "Buy");
    }

    // The mission ranking: its rank, point bonus and first place's reward buttons, and its missions' row template,
    // whose accept and change buttons call the row's OnAccept and OnChange.
    static void MissionRankingPrefab(GameObject prefab)
    {
        ButtonTo(MadeAt(prefab, "Contents/MainPanel/Point/Ranking"), prefab, "ShowRanking");
        ButtonTo(MadeAt(prefab, "Contents/TopPanel/Button/PointBonus"), prefab, "ShowPointBonus");
        ButtonTo(MadeAt(prefab, "Contents/TopPanel/Reward"), prefab, "ShowRankingReward");
        GameObject row = MadeAt(prefab, "Contents/MainPanel/MissionList/MissionListItem");
        ButtonTo(MadeAt(row, "Button/Accept"), row, "OnAccept");
        ButtonTo(MadeAt(row, "Button/Change"), row, "OnChange");
    }
}
