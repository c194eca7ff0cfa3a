// The Player's part for spirits, pets, costumes and treasures: the prefab shapes their screens look up.
using UnityEngine;
using Zenletia.SpecialGacha;
using Zenletia.Spirit;

public static partial class Scenes
{
    static partial void RegisterCollections()
    {
        Placeholder.PrefabContents["SpiritMainLayer"] = SpiritMain;
        Placeholder.PrefabContents["SpiritBookLayer"] = SpiritBook;
        Placeholder.PrefabContents["SpiritInfoLayer"] = prefab => LayerButtons(prefab.AddComponent<SpiritInfoLayer>(), "Contents/Status/MyList/Change:Change", "Close:Close");
        Placeholder.PrefabContents["SpiritGroundLayer"] = SpiritGround;
        Placeholder.PrefabContents["SpecialGachaLayer"] = SpecialGacha;
        Placeholder.PrefabContents["PetSpinConfirmLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.World.PetSpinConfirmLayer>(), "Body/Ok:Ok", "Body/Close:Close");
        Placeholder.PrefabContents["PetSpinResultLayer"] = PetSpinResult;
        Placeholder.PrefabContents["PetShopLayer"] = PetShop;
        Placeholder.PrefabContents["PetInfoLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.Inventory.PetShop.PetInfoLayer>(),
            "Body/Equip/Slot1:EquipSlot1", "Body/Equip/Slot2:EquipSlot2", "Body/Equip/Slot3:EquipSlot3", "Close:OnClickClose");
        Placeholder.PrefabContents["CostumeSpinConfirmLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.World.CostumeSpinConfirmLayer>(), "Body/Ok:Ok", "Body/Close:Close");
        // The spins' "all owned" popups: their close buttons.
        Placeholder.PrefabContents["PetAllPopupLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.World.PetAllPopupLayer>(), "Body/Close:Close");
        Placeholder.PrefabContents["CostumeAllPopupLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.World.CostumeAllPopupLayer>(), "Body/Close:Close");
        Placeholder.PrefabContents["CostumeSpinLayer"] = prefab => LayerButtons(prefab.transform, "Skip:OnClickSkip");
        Placeholder.PrefabContents["CostumeSpinResultLayer"] = prefab => LayerButtons(prefab.transform, "Buttons/Again:OnClickAgain", "Buttons/Close:OnClickClose");
        Placeholder.PrefabContents["CostumeLoginBonusLayer"] = prefab => LayerButtons(prefab.transform, "ZenleTia/Touch:OnTouch", "Reward/Ok:Close");
        Placeholder.PrefabContents["TreasureMainLayer"] = prefab => LayerButtons(prefab.transform, "BtnList:OnClickList", "BtnInventory:OnClickInventory", "BtnClose:OnClickClose");
        Placeholder.PrefabContents["TreasureScrollLayer"] = TreasureScroll;
        Placeholder.PrefabContents["TreasureTutorialLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.World.TreasureTutorialLayer>(),
            "Top/Close:CloseTutorial", "Bottom/Back:BackTutorial", "Bottom/Next:NextTutorial");
        Placeholder.PrefabContents["TreasureInventoryLayer"] = prefab => LayerButtons(prefab.transform, "Body/Close:OnClickClose");
        Placeholder.PrefabContents["IngameChestPieceLayer"] = ChestPiece;
        Placeholder.PrefabContents["IngameChestRewardLayer"] = prefab => LayerButtons(prefab.AddComponent<IngameChestRewardLayer>(), "Close:OnClickClose");
        Placeholder.PrefabContents["SpiritRewardLayer"] = prefab => LayerButtons(prefab.AddComponent<SpiritRewardLayer>(), "Touch:OpenBox");
        // The first spirit event's button to the spirit, whose chest a touch opens; the result's OK.
        Placeholder.PrefabContents["SpiritGetEventLayer"] = prefab => LayerButtons(prefab.AddComponent<SpiritGetEventLayer>(), "Ok:ShowSpirit");
        Placeholder.PrefabContents["SpiritGetResultLayer"] = prefab => LayerButtons(prefab.AddComponent<SpiritGetResultLayer>(),
            "SpinContents/Touch:OpenChest", "ResultContents/Ok:Close");
    }

    // Buttons ("path:method") whose click sends the method to the component's object (a layer, a list's cell), as a designer wires them.
    static void LayerButtons(Component owner, params string[] buttons)
    {
        foreach (string button in buttons)
        {
            string[] parts = button.Split(':');
            Button(MadeAt(owner.gameObject, parts[0]), parts[1], new Vector3(100f, 100f, 0f), owner.gameObject);
        }
    }

    // The spirit screen: its menu (feed, book, ground, close) and the spirit to touch.
    static void SpiritMain(GameObject prefab)
    {
        LayerButtons(prefab.AddComponent<SpiritMainLayer>(), "Menu/Feed:Feed", "Menu/Book:ShowSpiritBook", "Menu/Ground:ShowSpiritGround",
            "Menu/Close:Close", "Contents/SpiritBaseModelContainer/Touch:TouchSpirit");
    }

    // The spirit book: the list's cell (a tap shows the spirit's info) and the sort buttons.
    static void SpiritBook(GameObject prefab)
    {
        SpiritBookLayer layer = prefab.AddComponent<SpiritBookLayer>();
        LayerButtons(layer, "Contents/SpiritList/Sort/New:SortListNew", "Contents/SpiritList/Sort/Level:SortListLevel", "Close:Close");
        GameObject cell = MadeAt(prefab, "Contents/SpiritList/Scroll/SpiritListItem");
        Button(cell, "ShowSpiritInfo", new Vector3(150f, 150f, 0f));
        cell.AddComponent<SpiritListItem>();
    }

    // The grounds: the sort buttons, the list's cell with its change and purchase buttons.
    static void SpiritGround(GameObject prefab)
    {
        SpiritGroundLayer layer = prefab.AddComponent<SpiritGroundLayer>();
        LayerButtons(layer, "Contents/SpiritList/Sort/New:SortListNew", "Contents/SpiritList/Sort/Owned:SortListUser", "Close:Close");
        GameObject cell = MadeAt(prefab, "Contents/SpiritList/Scroll/SpiritGroundListItem");
        LayerButtons(cell.AddComponent<SpiritGroundListItem>(), "Change:ChangeGround", "Purchase:PurchaseGround");
    }

    // The special gacha: its tabs, the touch on the egg, and each tab's spin buttons (its product type set on the prefab).
    static void SpecialGacha(GameObject prefab)
    {
        LayerButtons(prefab.AddComponent<SpecialGachaLayer>(), "Contents/TabMenu/Normal:SetTabNormalPet", "Contents/TabMenu/Premium:SetTabPremiumPet",
            "Contents/TabMenu/Costume:SetTabCostume", "Contents/TabContents/Touch:TouchContents", "Close:Close");
        foreach (string tab in new[] { "Normal", "Premium", "Costume" })
        {
            MadeAt(prefab, "Contents/TabContents/" + tab + "/SpinButtons/EventSpin");
            GameObject spin = MadeAt(prefab, "Contents/TabContents/" + tab + "/SpinButtons/NormalSpin/" + tab);
            spin.AddComponent<BoxCollider>().size = new Vector3(200f, 80f, 0f);
            spin.AddComponent<SpecialGachaSpinButton>().autoProductType = (SpecialGachaSpinButton.ProductType)System.Enum.Parse(typeof(SpecialGachaSpinButton.ProductType), tab);
        }
    }

    // The treasure list: its endless scroll view over a grid of three a row (the layout its rows are placed by),
    // the row it copies, and its clip.
    static void TreasureScroll(GameObject prefab)
    {
        LayerButtons(prefab.transform, "Background/Back:OnBack");
        GameObject panel = MadeAt(prefab, "Background/List/Panel");
        panel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 660f, 900f);
        Zenletia.Common.EndlessScrollView view = panel.AddComponent<Zenletia.Common.EndlessScrollView>();
        Object.DestroyImmediate(view.grid.gameObject);
        Object.DestroyImmediate(view.item_origin.gameObject);
        UIGrid grid = Child(panel, "Grid").AddComponent<UIGrid>();
        grid.maxPerLine = 3;
        grid.cellWidth = 220f;
        grid.cellHeight = 260f;
        view.grid = grid;
        GameObject row = Child(grid.gameObject, "Item");
        row.AddComponent<BoxCollider>().size = new Vector3(200f, 240f, 0f);
        view.item_origin = row.AddComponent<Zenletia.World.TreasureScrollItem>();
    }

    // The pet shop: its three slots' pictures, the grid of owned pets with the row it copies (a tap on the row
    // tells the layer which), and its close button.
    static void PetShop(GameObject prefab)
    {
        Component layer = prefab.AddComponent<Zenletia.Inventory.PetShop.PetShopLayer>();
        LayerButtons(layer, "Body/Close:OnClickClose");
        for (int i = 1; i <= 3; i++) MadeAt(prefab, "Body/Slots/" + i).AddComponent<Zenletia.Inventory.PetShop.PetImageFrame>();
        GameObject row = MadeAt(prefab, "Body/Pets/Grid/0");
        Named(Named(Named(prefab, "Body"), "Pets"), "Grid").AddComponent<UIGrid>();
        LayerButtons(layer, "Body/Pets/Grid/0:OnClickPet");
        Child(row, "Pet").AddComponent<Zenletia.Inventory.PetShop.PetImageFrame>();
    }

    // The pet spin's result: its OK and Retry buttons (Retry beside OK), and the pet's power-up clip with the events the layer waits for
    // (the level raised, then touch back).
    static void PetSpinResult(GameObject prefab)
    {
        LayerButtons(prefab.transform, "Result/Button/Ok:Close", "Result/Button/Retry:RetryPetSpin");
        MadeAt(prefab, "Result/Button/Retry").transform.localPosition = new Vector3(150f, -400f, 0f);
        GameObject pet = MadeAt(prefab, "Result/PetInfo");
        pet.AddComponent<AnimationEventReceiver>();
        ClipEvents(pet.AddComponent<Animator>(), "PetSpinPowerUp", (0.3f, "PowerUpPetLevel"), (0.6f, "EndPowerUpAnim"));
    }

    // The treasure piece found: the statue's clips (raised, arms opened, the stone shown) with the events the
    // layer waits for, the gem panel's clips (a new treasure unlocked, a level raised: the next level shown,
    // then touch back), a tap on the statue, the close button and the gem panel's.
    static void ChestPiece(GameObject prefab)
    {
        GameObject root = MadeAt(prefab, "Center/AnimationRoot");
        root.AddComponent<AnimationEventReceiver>();
        AnimationClip[] clips = new AnimationClip[3];
        string[,] states = { { "Up", "ShowComplete" }, { "Open Arms", "OpenArms" }, { "Done", "ScreenCoverComplete" } };
        for (int i = 0; i < clips.Length; i++)
            clips[i] = new AnimationClip { name = states[i, 0], events = new[] { new AnimationEvent { time = 0.5f, functionName = "AnimationTrigger", stringParameter = states[i, 1] } } };
        root.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        GameObject panel = MadeAt(prefab, "Center/GemPanel");
        panel.AddComponent<AnimationEventReceiver>();
        Animator panelAnimator = panel.AddComponent<Animator>();
        ClipEvents(panelAnimator, "Unlock", (0.3f, "LockBroken"), (0.6f, "UnlockComplete"));
        ClipEvents(panelAnimator, "Upgrade", (0.3f, "ShowNextLevel"), (0.6f, "UpgradeComplete"));
        LayerButtons(prefab.AddComponent<IngameChestPieceLayer>(), "Center/AnimationRoot/Statue:OnClickStatue", "Center/Close:OnClickClose",
            "Center/GemPanel/Close:OnClickCloseInfo");
    }
}
