// The Player's part for the menu over the maps: the "Menu" prefab that ZenleTiaUtils.LoadMenu loads into the
// UI root (MenuManager and its subclasses are added to it there). Its buttons, their paths on the World and
// what a click reaches (a MenuManager opener, by UIButtonMessage to the menu; a side button's own OnClick):
//   UI Root/Menu/Top/Coin               MenuManager.ShowCoinShop      ShopLayer (COIN)
//   UI Root/Menu/Top/Diamond            MenuManager.ShowDiamondShop   ShopLayer (DIAMOND)
//   UI Root/Menu/Top/Heart              MenuManager.ShowHeartShop     ShopLayer (HEART)
//   UI Root/Menu/Bottom/Spirit          MenuManager.ShowSpirit        SpiritRewardLayer when a present waits, else SpiritMainLayer
//   UI Root/Menu/Bottom/Pet             MenuManager.ShowPetGacha      SpecialGachaLayer (PREMIUM_PET)
//   UI Root/Menu/Bottom/PetShop         MenuManager.ShowPetShop       PetShopLayer
//   UI Root/Menu/Bottom/Costume         MenuManager.ShowCostumeSpin   SpecialGachaLayer (COSTUME)
//   UI Root/Menu/Bottom/Treasure        MenuManager.ShowTreasure      TreasureMainLayer
//   UI Root/Menu/Bottom/Post            MenuManager.ShowPost          PostLayer
//   UI Root/Menu/Bottom/Friend          MenuManager.ShowInvite        LineFriendLayer
//   UI Root/Menu/Bottom/Setting         MenuManager.ShowSetting       SettingLayer
//   UI Root/Menu/Bottom/Battle          MenuManager.GoToBattle        scene Battle
//   UI Root/Menu/Bottom/QuestWorld      MenuManager.GoToQuestWorld    scene QuestWorld
//   UI Root/Menu/Bottom/MagicTower      MenuManager.GoToMagicTower    /api/magictower, then scene MagicTower
//   UI Root/Menu/Bottom/Home            GoToWorld (QuestWorldMenuManager's, else MenuManager's): scene World; hidden on the World
//   UI Root/Menu/Right/EventPop         WorldMenuEventPop.OnClick           WorldEventPopLayer
//   UI Root/Menu/Right/DailyMission     WorldMenuDailyMission.OnClick       DailyMissionLayer
//   UI Root/Menu/Right/LuckyBag         WorldMenuLuckyBag.OnClick           LuckyBagShopLayer
//   UI Root/Menu/Right/LimitShop        WorldMenuLimitShop.OnClick          LimitedShopLayer
//   UI Root/Menu/Right/GrandPrix        WorldMenuGrandPrix.OnClick          GrandPrixJoinLayer, or scene GrandPrix when joined
//   UI Root/Menu/Right/AlphabetCollection WorldMenuAlphabetCollection.OnClick AlphabetCollectionLayer
//   UI Root/Menu/Right/WorldNavigator   WorldMenuWorldNavigator.OnClick     its WorldNavigateLayer (Right/WorldNavigator/WorldNavigateLayer)
using UnityEngine;
using Zenletia.Menu;

public static partial class Scenes
{
    static partial void RegisterMenu()
    {
        Placeholder.PrefabContents["Menu"] = Menu;
    }

    // The menu's three rows, in the UI root's pixels: the goods along the top, the screens' buttons along the
    // bottom edge (below the map's lowest gates), the side buttons down the right edge.
    static readonly Vector3 TopButtonSize = new Vector3(200f, 80f, 1f);
    static readonly Vector3 BottomButtonSize = new Vector3(60f, 80f, 1f);
    static readonly Vector3 SideButtonSize = new Vector3(134f, 138f, 1f);

    static void Menu(GameObject prefab)
    {
        GameObject top = Child(prefab, "Top");
        string[,] topButtons = { { "Coin", "ShowCoinShop" }, { "Diamond", "ShowDiamondShop" }, { "Heart", "ShowHeartShop" } };
        for (int i = 0; i < topButtons.GetLength(0); i++)
            MenuButton(prefab, top, topButtons[i, 0], topButtons[i, 1], new Vector3(-220f + 220f * i, 590f, 0f), TopButtonSize);

        GameObject bottom = Child(prefab, "Bottom");
        string[,] bottomButtons = { { "Spirit", "ShowSpirit" }, { "Pet", "ShowPetGacha" }, { "PetShop", "ShowPetShop" },
            { "Costume", "ShowCostumeSpin" }, { "Treasure", "ShowTreasure" }, { "Post", "ShowPost" }, { "Friend", "ShowInvite" },
            { "Setting", "ShowSetting" }, { "Battle", "GoToBattle" }, { "QuestWorld", "GoToQuestWorld" },
            { "MagicTower", "GoToMagicTower" }, { "Home", "GoToWorld" } };
        GameObject home = null;
        for (int i = 0; i < bottomButtons.GetLength(0); i++)
            home = MenuButton(prefab, bottom, bottomButtons[i, 0], bottomButtons[i, 1], new Vector3(-330f + 60f * i, -600f, 0f), BottomButtonSize);
        // The home button's click effect, which QuestWorldMenuManager turns on.
        Child(home, "ClickEffect").SetActive(false);

        // The side buttons: each takes its own click (WorldMenuBase.OnClick) and is set up by MenuManager.SetMenu.
        GameObject right = Child(prefab, "Right");
        WorldMenuEventPop eventPop = SideButton<WorldMenuEventPop>(right, "EventPop");
        Replace(ref eventPop.hotIcon, Child(eventPop.gameObject, "Hot"));
        eventPop.hotIcon.SetActive(false);
        WorldMenuDailyMission dailyMission = SideButton<WorldMenuDailyMission>(right, "DailyMission");
        Replace(ref dailyMission.complete, Child(dailyMission.gameObject, "Complete"));
        dailyMission.complete.SetActive(false);
        SideButton<WorldMenuLuckyBag>(right, "LuckyBag");
        SideButton<WorldMenuLimitShop>(right, "LimitShop");
        WorldMenuGrandPrix grandPrix = SideButton<WorldMenuGrandPrix>(right, "GrandPrix");
        Replace(ref grandPrix.clickEffect, Child(grandPrix.gameObject, "ClickEffect"));
        grandPrix.clickEffect.SetActive(false);
        Replace(ref grandPrix.grandPrixJoinLimit, Child(grandPrix.gameObject, "JoinLimit"));
        grandPrix.grandPrixJoinLimit.SetActive(false);
        SideButton<WorldMenuAlphabetCollection>(right, "AlphabetCollection");
        WorldMenuWorldNavigator navigator = SideButton<WorldMenuWorldNavigator>(right, "WorldNavigator");
        Replace(ref navigator.dim, Child(navigator.gameObject, "Dim"));
        Replace(ref navigator.boxCollider, navigator.GetComponent<BoxCollider>());
        Replace(ref navigator.worldNavigateLayer, Child(navigator.gameObject, "WorldNavigateLayer"));
        navigator.worldNavigateLayer.AddComponent<Zenletia.World.WorldNavigateLayer>();
    }

    // A button whose click sends its message to the menu (the prefab's root, where LoadMenu adds the MenuManager).
    static GameObject MenuButton(GameObject prefab, GameObject parent, string name, string functionName, Vector3 position, Vector3 size)
    {
        GameObject go = Child(parent, name);
        go.transform.localPosition = position;
        return Button(go, functionName, size, prefab);
    }

    // A side button: its WorldMenuBase (with the collider, button and scale tween it requires), its remaining
    // time label and its new badge.
    static T SideButton<T>(GameObject right, string name) where T : WorldMenuBase
    {
        GameObject go = Child(right, name);
        go.transform.localPosition = new Vector3(320f, 480f - SideButtonSize.y * right.transform.childCount, 0f);
        T menu = go.AddComponent<T>();
        go.GetComponent<BoxCollider>().size = SideButtonSize;
        Replace(ref menu.tweenScale, go.GetComponent<TweenScale>());
        Replace(ref menu.remainTimeLabel, Child(go, "RemainTime").AddComponent<UILabel>());
        Replace(ref menu.newIcon, Child(go, "New"));
        Replace(ref menu.newIconSprite, menu.newIcon.AddComponent<UISprite>());
        return menu;
    }

    // Sets a reference that a blank object got filled in with on its own (a blank child of the field's name).
    static void Replace<T>(ref T field, T value) where T : Object
    {
        GameObject made = field is Component ? ((Component)(Object)field).gameObject : field as GameObject;
        GameObject kept = value is Component ? ((Component)(Object)value).gameObject : value as GameObject;
        if (made != null && made != kept) Object.DestroyImmediate(made);
        field = value;
    }
}
