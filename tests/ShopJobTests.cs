using System.IO;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop area's jobs from the Player's start: the shop, the mailbox, the missions and the login rewards.
/// </summary>
[Collection("engine")]
public class ShopJobTests : PlayerRun
{
    JsonData User()
    {
        return JsonMapper.ToObject(File.ReadAllText((server ?? Player.Server).DataFile))["player"]["user"];
    }

    [Fact]
    public void ShopSellsCoinsForDiamondsRefusesTooFewAndTheStoreAnswersUnpaid()
    {
        Start("shop.txt");

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer/Body/CoinList/coin_550") != null, 25f));
        Assert.Equal("550", Label("UI Root/Layers/ShopLayer/Body/CoinList/coin_550/labelAmountAfter"));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 26f, 10f));
        Assert.Equal(new[] { 1100, 9 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"] });
        // Too few diamonds for 60 hearts: the game's check turns to the diamond tab, nothing is bought.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer/Body/GemList/DP001") != null, 6f));
        Assert.Null(GameObject.Find("UI Root/Layers/ShopLayer/Body/HeartList"));
        // The store product: its failure popup, no diamonds given.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 37f, 10f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/PopupLayer"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer") == null, 5f));
        Assert.Equal(new[] { 1100, 9, 5 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"], (int)User()["totalHeart"] });
        Assert.True(Player.RunUntil(() => Label("UI Root/Menu/Top/Coin/Coin_Amount") == "1,100", 3f));
        Assert.Equal("9", Label("UI Root/Menu/Top/Diamond/Gem_Amount"));
    }

    [Fact]
    public void LimitedShopFromTheSpecialShopSellsItsGoods()
    {
        Start("limitedshop.txt");

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/LimitedShopLayer/Item/Amount") == "x5", 30f));
        Assert.Equal("x200", Label("UI Root/Layers/LimitedShopLayer/Price/Sale/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LimitedShopLayer") == null, 8f));
        Assert.Equal(new[] { 800, 8 }, new[] { (int)User()["totalCoin"], (int)User()["hintItem"] });
        Assert.Equal("800", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
    }

    [Fact]
    public void ConditionalShopOpensFromThePopupQueueAndTheStoreAnswersUnpaid()
    {
        Start("conditionalshop.txt", "calls|/api/world|reply|stageClearProduct", JsonMapper.ToObject(
            "{\"productId\": \"SC001\", \"productGroup\": 1, \"purchaseMethod\": 2, \"salePrice\": 360, \"goodsType\": 2, \"totalGoodsAmount\": 40, \"bonusRate\": 30, \"iapProductId\": \"stage_clear_40\"}"));

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/ConditionalShopLayer/Contents/Item/Amount") == "40", 25f));
        Assert.Equal("30%", Label("UI Root/Layers/ConditionalShopLayer/Contents/Item/Bonus/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 8f));
        Assert.Equal(10, (int)User()["totalDiamond"]);
    }

    [Fact]
    public void MailboxReceivesAPostKeepsTheHeartPostWhenHeartsAreFullAndAnswersAKeyRequest()
    {
        Start("post.txt");

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PostLayer/Top/Count") == "4", 20f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/SystemPostInfoLayer") != null, 4f));
        Assert.Equal("Diamonds for the new season", Label("UI Root/Layers/SystemPostInfoLayer/Body/Top/Title"));
        Assert.Equal(15, (int)User()["totalDiamond"]);
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PostLayer/Top/Count") == "3", 3f));
        // Hearts full: the popup, and the heart post stays on the server.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MaxHeartPopupLayer") != null, 3f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/SocialPostInfo_Layer") != null, 5f));
        JsonData posts = JsonMapper.ToObject(File.ReadAllText(Player.Server.DataFile))["player"]["posts"];
        Assert.Equal(new[] { "p1", "p3" }, new[] { (string)posts[0]["postId"], (string)posts[1]["postId"] });
        Assert.Equal(2, posts.Count);
    }

    [Fact]
    public void MissionsListTheirProgressAndTakingARewardGivesItsGoods()
    {
        Start("mission.txt");

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/DailyMissionLayer/Contents/Daily/MissionList/MissionItem") != null, 20f));
        Assert.Equal("3 / [FFF900]3[-]", Label("UI Root/Layers/DailyMissionLayer/Contents/Daily/MissionList/MissionItem/Progressbar/ProgressText"));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 26f, 10f));
        JsonData player = JsonMapper.ToObject(File.ReadAllText(Player.Server.DataFile))["player"];
        Assert.Equal(1150, (int)player["user"]["totalCoin"]);
        // The daily mission taken counts towards the all-clear one.
        Assert.False((bool)player["dailyMissions"][1]["rewardExists"]);
        Assert.Equal(1, (int)player["dailyMissions"][0]["progress"]);
        Assert.False((bool)player["weeklyMissions"][1]["rewardExists"]);
        Assert.Equal("1,150", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
    }

    [Fact]
    public void LoginRewardsQueueTheirLayersAndReachTheUsersGoods()
    {
        Start("attendance.txt", "player|attendanceTaken", new JsonData(false));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/NewbieAttendanceRewardsLayer") != null, 20f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/NewbieAttendanceRewardsLayer/Day1/Amount") == "x2", 2f));
        // The server gave the day's rewards: 100 + 50 coins, 2 diamonds, and the login event's third day, 2 diamonds.
        Assert.Equal(new[] { 1150, 14 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"] });
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ContinueAttendanceRewards_Layer") != null, 10f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/CumulativeAttendanceRewards_Layer") != null, 5f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LoginEventLayer") != null, 5f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarRankingLayer") != null, 5f));
        Assert.Equal("1,150", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
        Assert.Equal("14", Label("UI Root/Menu/Top/Diamond/Gem_Amount"));
    }

    [Fact]
    public void WelcomeBackShowsTheComebackEventAfterTheStarRankingAndGivesTodaysRewards()
    {
        Start("welcomeback.txt", "player|comeback", new JsonData(true));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/WelcomeBackLayer") != null, 25f));
        Assert.Equal("2/10", Label("UI Root/Layers/WelcomeBackLayer/Body/Gift/Progress/Bar/Text"));
        // Today's comeback rewards: 2 diamonds and a hint item.
        Assert.Equal(new[] { 12, 4 }, new[] { (int)User()["totalDiamond"], (int)User()["hintItem"] });
    }

    [Fact]
    public void WorldClearEventShowsTheWorldsToClearFromThePlayersWorld()
    {
        Start("worldclear.txt", "calls|/api/world|reply", JsonMapper.ToObject(
            "{\"currentMillis\": 0, \"dailymissionEvent\": {\"remainSeconds\": 7200}, \"grandPrix\": {\"remainSeconds\": 7200}, \"luckyBagEvent\": {\"remainSeconds\": 7200}," +
            " \"limitedSales\": [{\"remainSeconds\": 7200}], \"gateOpenEvent\": {\"remainSeconds\": 86400, \"begin\": 0, \"end\": 0}}"));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/WorldClearEventLayer") != null, 25f));
        // Worlds 1 and 2 of the event, from the player's world 1: neither cleared yet.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/WorldClearEventLayer/WorldGates/WorldGates2/WorldGate2/Stage/Text") == "2", 2f));
        Assert.Equal("1", Label("UI Root/Layers/WorldClearEventLayer/WorldGates/WorldGates2/WorldGate1/Stage/Text"));
        Assert.Null(GameObject.Find("UI Root/Layers/WorldClearEventLayer/Reward/Complete"));
    }

    [Fact]
    public void MedalSlotSpinsTakeTheirMedalsAndGiveTheDrawnReward()
    {
        Start("luckydraw.txt", "calls|/api/world|reply|medalPointEvent", JsonMapper.ToObject("{\"remainSeconds\": 86400, \"end\": 0, \"medalPointType\": \"SLOTMACHINE\"}"));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MedalSlotLayer") != null, 25f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MedalSlotLayer/SlotMachine/Frame/MedalPanel/Amount") == "25", 2f));
        // The first spin's reward, drawn by the server's seeded draw: one hammer, shown and given.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MedalSlotLayer/Result") != null, 10f));
        Assert.Equal("item_3", GameObject.Find("UI Root/Layers/MedalSlotLayer/Result/Item/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal(4, (int)User()["hammerItem"]);
        // Two spins took 20 medals; the third is refused by the game's check (5 left).
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 20f));
        JsonData player = JsonMapper.ToObject(File.ReadAllText(server.DataFile))["player"];
        Assert.Equal(new[] { 5, 2 }, new[] { (int)player["medalSlot"]["medalPoint"], (int)player["draws"] });
        Assert.Equal("5", Label("UI Root/Layers/MedalSlotLayer/SlotMachine/Frame/MedalPanel/Amount"));
    }

    [Fact]
    public void LuckyBagFromTheSpecialShopGivesItsRewardsAndADrawnBonus()
    {
        Start("luckybag.txt");

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LuckyBagShopLayer/Body/LuckyBagList/TP001") != null, 30f));
        Assert.Equal("5", Label("UI Root/Layers/LuckyBagShopLayer/Body/LuckyBagList/TP001/BuyButton/Price"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LuckyBagResultLayer") != null, 10f));
        JsonData player = JsonMapper.ToObject(File.ReadAllText(Player.Server.DataFile))["player"];
        // 5 diamonds paid; 500 coins and 2 hint items given, and one bonus drawn.
        Assert.Equal(new[] { 1500, 5, 5, 1 }, new[] { (int)player["user"]["totalCoin"], (int)player["user"]["totalDiamond"],
            (int)player["user"]["hintItem"], (int)player["draws"] });
        Assert.Equal(1, (int)player["specialShop"][0]["userBoughtCount"]);
    }

    [Fact]
    public void MissionRankingShowsTheRankAmongTheBoardsPoints()
    {
        Start("missionranking.txt");

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Ranking/Text") == "4", 30f));
        // 120 points: three players of the board have more.
        Assert.Equal("120", Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Point/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingTutorialLayer") == null && Player.Elapsed > 25f, 8f));
        Assert.Equal(1, PlayerPrefs.GetInt("ShowedMissionRankingTutorial", 0));
    }

    [Fact]
    public void MysteryBoxGivesThePrizeTheServerDrawsAndOpensTheMysterySpin()
    {
        Start("mysteryspin.txt");

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MysterySpinLayer") != null, 35f));
        JsonData player = JsonMapper.ToObject(File.ReadAllText(Player.Server.DataFile))["player"];
        // 3 diamonds paid, one prize drawn and given (the seeded draw's first: 3 hammers).
        Assert.Equal(new[] { 7, 1, 6 }, new[] { (int)player["user"]["totalDiamond"], (int)player["draws"], (int)player["user"]["hammerItem"] });
    }
}
