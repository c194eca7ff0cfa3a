using System;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;
using Zenletia.Support;

/// <summary>
/// Spirits, pets, costumes and treasures from the Player's start, through the World menu's buttons.
/// </summary>
[Collection("engine")]
public class CollectionsJobTests : PlayerRun
{
    [Fact]
    public void SpiritGivesItsPresentIsFedChangedAndLaidOnAnotherGround()
    {
        // A user with 400 diamonds, enough for the ground on sale (300).
        JsonData user = TestServerData.Read()["player"]["user"];
        user["freeDiamond"] = 400;
        user["totalDiamond"] = 400;
        Start("spirit.txt", "player|user", user);

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        // The menu's spirit button: the waiting present's 50 coins.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ItemResultLayer") != null, 20f));
        JsonData kept = Kept();
        Assert.Equal(1050, (int)kept["user"]["totalCoin"]);
        Assert.Null(kept["spiritPresent"]);
        // Two feeds: the first lifts sp_0 to level 2, the second is the last one held.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 54f, 40f));
        Assert.Equal("0", Label("UI Root/Layers/SpiritMainLayer/Menu/Feed/Amount"));
        Assert.Equal("LV 2", Label("UI Root/Layers/SpiritMainLayer/Contents/SpiritBaseModelContainer/SpiritBaseModel/NormalContainer/Level"));
        // A third feed with none left only tells so.
        Assert.NotNull(GameObject.Find("UI Root/Layers/PopupLayer"));
        kept = Kept();
        Assert.Equal(0, (int)kept["userSpiritFeedCount"]);
        Assert.Equal(new[] { 2, 160, 500 + 900 + 900 }, new[] { (int)kept["userSpirits"][0]["level"], (int)kept["userSpirits"][0]["exp"], (int)kept["userSpirits"][0]["satietyRemainSeconds"] });
        // The menu's spirit looks full now.
        Assert.Equal("spirit_eat_level_face2", GameObject.Find("UI Root/Menu/Bottom/Spirit/Satiety").GetComponent<UISprite>().spriteName);

        // sp_1 is put out from the book, ground sg_1 laid.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 72f, 20f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/SpiritMainLayer/Contents/SpiritBaseModelContainer/SpiritBaseModel/SpiritContainer/spirit_sp_1_2"));
        kept = Kept();
        Assert.Equal(new[] { false, true }, new[] { (bool)kept["userSpirits"][0]["isActive"], (bool)kept["userSpirits"][1]["isActive"] });
        Assert.Equal(new[] { false, true }, new[] { (bool)kept["userSpiritBackgrounds"][0]["isActive"], (bool)kept["userSpiritBackgrounds"][1]["isActive"] });
        // Sorted by new, the ground on sale (sg_2) bought: the player's, listed first as owned.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 74f, 5f));
        kept = Kept();
        Assert.Equal(new[] { "sg_2", "100" }, new[] { (string)kept["userSpiritBackgrounds"][2]["id"], kept["user"]["totalDiamond"].ToString() });
        Assert.NotNull(GameObject.Find("UI Root/Layers/SpiritGroundLayer/Contents/SpiritList/Scroll/Grid/SpiritGroundListItem/Change"));
    }

    [Fact]
    public void PetIsDrawnFromTheCatalogueForItsPrice()
    {
        // The player owns pets 4 and 1 at level 1.
        Start("pets.txt", "player|user|ownPets", JsonMapper.ToObject("[{\"pet\":4,\"level\":1,\"active\":false},{\"pet\":1,\"level\":1,\"active\":false}]"));

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        // The menu's pet button opens the gacha; the premium spin's 8 diamonds of 10 drew the catalogue's platinum pet 4 (pet_fox) again (the
        // seeded draw repeats): the result's power-up clip raises the level shown to the server's 2, then gives Retry its touch back.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PetSpinResultLayer") != null, 20f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PetSpinResultLayer/Result/PetInfo/Pet/Level") == "Lv.2", 5f));
        Assert.Equal("psm_bg_plat", GameObject.Find("UI Root/Layers/PetSpinResultLayer/Result/PetInfo/Grade").GetComponent<UISprite>().spriteName);
        BoxCollider retry = GameObject.Find("UI Root/Layers/PetSpinResultLayer/Result/Button/Retry").GetComponent<BoxCollider>();
        Assert.True(Player.RunUntil(() => retry.enabled, 2f));
        JsonData user = Kept()["user"];
        Assert.Equal(2, (int)user["totalDiamond"]);
        Assert.Equal(new[] { 4, 2 }, new[] { (int)user["ownPets"][0]["pet"], (int)user["ownPets"][0]["level"] });
        // Retry tapped with 2 diamonds left only tells of the shortage.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 10f));
        Assert.Equal(2, Kept()["user"]["ownPets"].Count);
        // The menu's pet shop button: it lists pet 4; equipped from its info, it fills the first slot.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PetShopLayer/Body/Pets/Grid/4/Level") == "Lv.2", 10f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PetShopLayer/Body/Slots/1") != null, 8f));  // an empty slot hides
        Assert.Equal(4, LocalInfo.instance.User.activePets[1].pet);
        // The list drawn again: the old rows gone, the new one in the grid's first cell.
        Assert.Equal(0f, GameObject.Find("UI Root/Layers/PetShopLayer/Body/Pets/Grid/4").transform.localPosition.x);
    }

    [Fact]
    public void CostumeLoginBonusIsGivenAndTheSpinDrawsACostume()
    {
        // The player wears ct_1 (off in the stand-in's data, where its bonus would queue before every other job's screens).
        Start("costumes.txt", "player|user|activeCostume", JsonMapper.ToObject("{\"costumeId\":\"ct_1\",\"level\":1}"));

        // The login bonus of ct_1 at level 1 (a hint item) is queued after last week's star ranking.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 21f, 40f));
        Assert.Equal("item_4", GameObject.Find("UI Root/Layers/CostumeLoginBonusLayer/Reward/Item").GetComponent<UISprite>().spriteName);
        Assert.Equal(4, (int)Kept()["user"]["hintItem"]);
        // The menu's costume button opens the gacha's costume tab; the spin's 5 diamonds drew ct_3 (the seeded draw repeats), which the player had not: it shows at level 1 and is kept.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/CostumeSpinResultLayer/Body/Level") == "Lv.1", 20f));
        JsonData user = Kept()["user"];
        Assert.Equal(5, (int)user["totalDiamond"]);
        Assert.Equal("ct_3", (string)user["ownCostumes"][1]["costumeId"]);
    }

    [Fact]
    public void SpinsWhosePetsOrCostumesAreAllOwnedAtTheLastLevelShowTheirPopupsInstead()
    {
        // The premium spin's pets (grades 2 to 4: pets 1, 2, 4, 5) at level 10 but pet 4 at 9, every costume at its
        // last level; 20 diamonds.
        JsonData user = TestServerData.Read()["player"]["user"];
        user["ownPets"] = JsonMapper.ToObject("[{\"pet\":1,\"level\":10},{\"pet\":2,\"level\":10},{\"pet\":4,\"level\":9},{\"pet\":5,\"level\":10}]");
        user["ownCostumes"] = JsonMapper.ToObject("[{\"costumeId\":\"ct_1\",\"level\":3},{\"costumeId\":\"ct_2\",\"level\":3},{\"costumeId\":\"ct_3\",\"level\":3}]");
        user["freeDiamond"] = 20;
        user["totalDiamond"] = 20;
        Start("spinsowned.txt", "player|user", user);

        // The premium spin (8 diamonds) draws pet 4 to level 10; its retry shows the popup of the premium spin
        // instead of its confirm, nothing spent or drawn.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PetAllPopupLayer/Body/Premium") != null, 40f));
        Assert.Null(GameObject.Find("UI Root/Layers/PetAllPopupLayer/Body/Normal"));
        Assert.Null(GameObject.Find("UI Root/Layers/PopupLayer"));
        user = Kept()["user"];
        Assert.Equal(new[] { 12, 10 }, new[] { (int)user["totalDiamond"], (int)user["ownPets"][2]["level"] });
        // Closed, the costume tab's spin.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/CostumeAllPopupLayer") != null, 12f));
        Assert.Null(GameObject.Find("UI Root/Layers/CostumeSpinConfirmLayer"));
        Assert.Equal(12, (int)Kept()["user"]["totalDiamond"]);
    }

    [Fact]
    public void TreasureBookListsTheCatalogueItsScrollAndTheInventory()
    {
        // Stage 1 with a bronze treasure box of tr_2, which the player does not own yet (the chest gives 50 coins), in the server's data.
        Start("treasures.txt", "stages|1|treasureBox", JsonMapper.ToObject("{\"boxType\":\"BRONZE\",\"treasureId\":\"tr_2\",\"type\":\"MAGIC_STAGE\",\"reward\":{\"goodsType\":1,\"amount\":50}}"));

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        // The menu's treasure button: the book's first treasure (tr_1, owned at level 1 with 2 of its 4 pieces) of the four.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/TreasureMainLayer/InfoPanel/LabelPage") == "1/4", 15f));
        Assert.Equal("2/4", Label("UI Root/Layers/TreasureMainLayer/InfoPanel/ContainerGuage/Count"));
        // The scroll lists the book three a row; its second is tr_2.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/TreasureScrollLayer/Background/List/Panel/Grid/item_3") != null, 6f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/TreasureMainLayer/InfoPanel/LabelPage") == "2/4", 6f));
        // Not owned: no level, none of the piece that unlocks it.
        Assert.Equal("0/1", Label("UI Root/Layers/TreasureMainLayer/InfoPanel/ContainerGuage/Count"));
        Assert.Null(GameObject.Find("UI Root/Layers/TreasureMainLayer/InfoPanel/ContainerGuage/Level"));
        // The inventory holds the player's two treasures.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/TreasureInventoryLayer/Body/ScrollView/Grid/2/Piece") == "1/6", 6f));
        // The tutorial's close hid it itself; the room gives it no callback.
        Assert.Null(GameObject.Find("UI Root/Layers/TreasureTutorialLayer"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/TreasureMainLayer") == null, 8f));

        // Stage 1 dealt its two treasure blocks among the pairs; all cleared, the chest's first piece of tr_2 unlocks it
        // (the gem panel, shown by the close, breaks the lock: level 1, none of its 4 pieces), the panel's own close goes on.
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame" && GameObject.Find("UI Root/BlockGrid/SpecialBlocks") != null
            && GameObject.Find("UI Root/BlockGrid/SpecialBlocks").GetComponentsInChildren<BlockTreasure>().Length == 2, 20f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/IngameChestPieceLayer/Center/GemPanel/Progressbar/label") == "0/4", 40f));
        JsonData kept = Kept()["user"]["ownTreasures"][2];
        Assert.Equal("tr_2", (string)kept["treasureId"]);
        Assert.Equal(new[] { 1, 0, 4 }, new[] { (int)kept["level"], (int)kept["piece"], (int)kept["nextRemainPiece"] });
        // The chest's reward: 50 coins beside the clear's 30.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/IngameChestRewardLayer/ResultItem") != null, 16f));
        Assert.Equal("item_1", GameObject.Find("UI Root/Layers/IngameChestRewardLayer/ResultItem/Item").GetComponent<UISprite>().spriteName);
        Assert.Equal(1080, (int)Kept()["user"]["totalCoin"]);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ResultClearLayer") != null, 8f));
    }

    [Fact]
    public void AStageStartedWithATreasureWornShowsItOnTheLoadingAndGoesOn()
    {
        // tr_1 worn, the treasure room not visited: the book the World fetched names its coin skill on the Loading.
        Start("stage.txt", "player|user|activeTreasures", JsonMapper.ToObject("[{\"treasureId\": \"tr_1\", \"level\": 1, \"active\": true}]"));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Pet/Gem/slot1/Treasure") != null, 30f));
        Assert.Equal("Text.Loading.PetSkill.Coin", GameObject.Find("UI Root/Pet/Gem/slot1/skill").GetComponent<I2.Loc.Localize>().Term);
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 5f));
    }
}
