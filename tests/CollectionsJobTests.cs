using System;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// Spirits, pets, costumes and treasures from the Player's start, through the World menu's buttons.
/// </summary>
[Collection("engine")]
public class CollectionsJobTests : PlayerRun
{
    static JsonData Kept()
    {
        return JsonMapper.ToObject(File.ReadAllText(Player.Server.DataFile))["player"];
    }

    [Fact]
    public void SpiritIsFedChangedAndLaidOnAnotherGround()
    {
        Start("spirit.txt");

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        Player.RunSeconds(3f);
        SceneManager.instance.ShowLayer("SpiritMainLayer");
        // Two feeds: the first lifts sp_0 to level 2, the second is the last one held.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 48f, 40f));
        Assert.Equal("0", Label("UI Root/Layers/SpiritMainLayer/Menu/Feed/Amount"));
        Assert.Equal("LV 2", Label("UI Root/Layers/SpiritMainLayer/Contents/SpiritBaseModelContainer/SpiritBaseModel/NormalContainer/Level"));
        // A third feed with none left only tells so.
        Assert.NotNull(GameObject.Find("UI Root/Layers/PopupLayer"));
        JsonData kept = Kept();
        Assert.Equal(0, (int)kept["userSpiritFeedCount"]);
        Assert.Equal(new[] { 2, 160, 500 + 900 + 900 }, new[] { (int)kept["userSpirits"][0]["level"], (int)kept["userSpirits"][0]["exp"], (int)kept["userSpirits"][0]["satietyRemainSeconds"] });
        // The menu's spirit looks full now.
        Assert.Equal("spirit_eat_level_face2", GameObject.Find("UI Root/Menu/Bottom/Spirit/Satiety").GetComponent<UISprite>().spriteName);

        // sp_1 is put out from the book, ground sg_1 laid.
        Player.RunSeconds(18f);
        Assert.NotNull(GameObject.Find("UI Root/Layers/SpiritMainLayer/Contents/SpiritBaseModelContainer/SpiritBaseModel/SpiritContainer/spirit_sp_1_2"));
        kept = Kept();
        Assert.Equal(new[] { false, true }, new[] { (bool)kept["userSpirits"][0]["isActive"], (bool)kept["userSpirits"][1]["isActive"] });
        Assert.Equal(new[] { false, true }, new[] { (bool)kept["userSpiritBackgrounds"][0]["isActive"], (bool)kept["userSpiritBackgrounds"][1]["isActive"] });
    }
}
