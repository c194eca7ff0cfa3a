using UnityEngine;
using Xunit;

/// <summary>
/// The World's menu from the Player's start: its buttons reach the game's screens.
/// </summary>
[Collection("engine")]
public class MenuJobTests : PlayerRun
{
    [Fact]
    public void WorldMenuOpensTheShopAndTheMailboxFromItsButtons()
    {
        Start("menu.txt");

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        // The side buttons are set up from /api/world: the daily mission shows its remaining time.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Menu/Right/DailyMission/RemainTime") != null, 5f));

        // The coin button opens the shop on its coin tab.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer") != null, 10f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer/Body/CoinList/coin_100") != null, 5f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/ShopLayer/Tab/Coin_Tab/On"));

        // The post button opens the mailbox.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PostLayer") != null, 5f));
        Assert.Equal("World", ActiveScene());
    }
}
