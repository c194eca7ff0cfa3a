using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;
using ZaldaTra;
using Facebook.Unity;

/// <summary>
/// The shop area's jobs from the Player's start, one test each: the shop, the lucky draws, the missions, the login
/// rewards and event popups, the mailbox; and the branch they rest on of the popup queue's conditional shops.
/// </summary>
[Collection("engine")]
public class ShopJobTests : PlayerRun
{
    JsonData User()
    {
        return Kept()["user"];
    }

    // Starts the Player as PlayerRun.Start does, against a server whose data has each change ("a|b|member", value).
    void StartWith(string input, params (string path, JsonData value)[] changes)
    {
        FacebookAccount.UserId = "u0001";
        ZaldaTraAccount.UserId = "u0001";
        server = ServerWith(changes);
        EngineLoop.Reset();
        Player.Boot(new PlayerOptions { DataFolder = dataFolder, InputFile = Path.Combine(AppContext.BaseDirectory, "host", input), Server = server.Url });
    }

    [Fact]
    public void ShopSellsForDiamondsRefusesTooFewTheStoreAnswersUnpaidAndOpensTheLimitedSaleAndThePackage()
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
        // The menu's limit shop button: the /api/world reply's first sale, 5 hint items for 200 coins.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/LimitedShopLayer/Item/Amount") == "x5", 8f));
        Assert.Equal("x200", Label("UI Root/Layers/LimitedShopLayer/Price/Sale/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LimitedShopLayer") == null, 6f));
        Assert.Equal(new[] { 900, 8 }, new[] { (int)User()["totalCoin"], (int)User()["hintItem"] });
        Assert.Equal("900", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
        // The special tab's month package: the package shop with its goods; the store answers unpaid, nothing given.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PackageShopLayer/Body/Goods/2/Count") == "x3000", 8f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 8f));
        Assert.Equal(new[] { 900, 9 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"] });
    }

    [Fact]
    public void ConditionalShopsOpenFromThePopupQueueAndTheStoreAnswersUnpaid()
    {
        StartWith("conditionalshop.txt", ("calls|/api/world|reply|stageClearProduct", JsonMapper.ToObject(
            "{\"productId\": \"SC001\", \"productGroup\": 1, \"purchaseMethod\": 2, \"salePrice\": 360, \"goodsType\": 2, \"totalGoodsAmount\": 40, \"bonusRate\": 30, \"iapProductId\": \"stage_clear_40\"}")),
            ("calls|/api/world|reply|conditionalPackageProduct", JsonMapper.ToObject("{\"remainSeconds\": 86400, \"textureName\": \"package_banner\", \"petAllMax\": false, \"costumeAllMax\": false, " +
            "\"product\": {\"productId\": \"CP001\", \"productGroup\": 5, \"purchaseMethod\": 2, \"salePrice\": 1200, \"goodsType\": 2, \"totalGoodsAmount\": 50, \"iapProductId\": \"conditional_package\"}}")));

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/ConditionalShopLayer/Contents/Item/Amount") == "40", 25f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 8f));
        // Closed, the queue's package offer with its banner (the stand-in's blank image in place of the outside host's).
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ConditionalPackageShopLayer") != null, 12f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ConditionalPackageShopLayer/Body/Background").GetComponent<UITexture>().mainTexture != null, 2f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ConditionalPackageShopLayer") == null, 12f));
        Assert.Equal(10, (int)User()["totalDiamond"]);
    }

    [Fact]
    public void LuckyDrawsTakeTheirPriceAndGiveTheDrawnPrizes()
    {
        Start("luckydraw.txt", "calls|/api/world|reply|medalPointEvent", JsonMapper.ToObject("{\"remainSeconds\": 86400, \"end\": 0, \"medalPointType\": \"SLOTMACHINE\"}"));

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MedalSlotLayer/SlotMachine/Frame/MedalPanel/Amount") == "25", 25f));
        // The first spin's reward, drawn by the server's seeded draw: one hammer, shown and given.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MedalSlotLayer/Result") != null, 10f));
        Assert.Equal("item_3", GameObject.Find("UI Root/Layers/MedalSlotLayer/Result/Item/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal(4, (int)User()["hammerItem"]);
        // Two spins took 20 medals; the third is refused by the game's check (5 left).
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 20f));
        Assert.Equal("5", Label("UI Root/Layers/MedalSlotLayer/SlotMachine/Frame/MedalPanel/Amount"));
        // The lucky bag: 5 diamonds paid (13 left with the draws' diamonds); 500 coins and 2 hint items given, and one
        // bonus drawn.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/LuckyBagShopLayer/Body/LuckyBagList/TP001/BuyButton/Price") == "5", 15f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LuckyBagResultLayer") != null, 10f));
        JsonData player = Kept();
        Assert.Equal(new[] { 5, 3, 1500, 13, 5, 1 }, new[] { (int)player["medalSlot"]["medalPoint"], (int)player["draws"], (int)player["user"]["totalCoin"],
            (int)player["user"]["totalDiamond"], (int)player["user"]["hintItem"], (int)player["specialShop"][0]["userBoughtCount"] });
        // The mystery box: 3 diamonds paid, its prize drawn (the seeded draw's fourth: 5 diamonds) and given; the spin's
        // button, the tongs' "finishlight" event, the reveal shows the prize.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MysterySpinResultLayer") != null, 25f));
        Assert.Equal("item_2", GameObject.Find("UI Root/Layers/MysterySpinResultLayer/Reward/Result/Item/Icon").GetComponent<UISprite>().spriteName);
        player = Kept();
        Assert.Equal(new[] { 4, 15 }, new[] { (int)player["draws"], (int)player["user"]["totalDiamond"] });
    }

    [Fact]
    public void MissionsGiveTheirRewardsAndTheMissionRankingShowsTheRankAmongTheBoardsPoints()
    {
        Start("mission.txt");

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/DailyMissionLayer/Contents/Daily/MissionList/MissionItem") != null, 20f));
        Assert.Equal("3 / [FFF900]3[-]", Label("UI Root/Layers/DailyMissionLayer/Contents/Daily/MissionList/MissionItem/Progressbar/ProgressText"));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 26f, 10f));
        JsonData player = Kept();
        Assert.Equal(1150, (int)player["user"]["totalCoin"]);
        // The daily mission taken counts towards the all-clear one.
        Assert.False((bool)player["dailyMissions"][1]["rewardExists"]);
        Assert.Equal(1, (int)player["dailyMissions"][0]["progress"]);
        Assert.False((bool)player["weeklyMissions"][1]["rewardExists"]);
        Assert.Equal("1,150", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
        // 120 points: three players of the board have more.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Ranking/Text") == "4", 10f));
        Assert.Equal("120", Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Point/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingTutorialLayer") == null && Player.Elapsed > 35f, 8f));
        Assert.Equal(1, PlayerPrefs.GetInt("ShowedMissionRankingTutorial", 0));
    }

    [Fact]
    public void LoginRewardsWelcomeBackAndTheWorldClearEventQueueTheirLayersAndReachTheUsersGoods()
    {
        // The player's one friend (Bob) is dormant.
        List<KeyValuePair<string, string>> friendsBefore = FacebookAccount.Friends;
        FacebookAccount.Friends = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("u0003", "Bob") };
        try
        {
            StartWith("attendance.txt", ("player|attendanceTaken", new JsonData(false)), ("player|comeback", new JsonData(true)),
                ("calls|/api/world|reply|missionRankingEvent", null),
                ("calls|/api/world|reply|gateOpenEvent", JsonMapper.ToObject("{\"remainSeconds\": 86400, \"begin\": 0, \"end\": 0}")),
                ("player|user|maxClearedStage", new JsonData(20)), ("calls|/api/world|reply|rewardExistWorlds", JsonMapper.ToObject("[1]")),
                ("calls|/api/world|reply|normalEpisode|endStageNum", new JsonData(25)),
                ("calls|/api/friend/ranking/star|reply|dormantEvent", JsonMapper.ToObject("{\"remainSeconds\": 604800, \"begin\": 0, \"end\": 0, " +
                "\"goodsList\": [{\"goodsType\": 1, \"amount\": 30}, {\"goodsType\": 2, \"amount\": 1}]}")),
                ("player|dormantFriends", JsonMapper.ToObject("[\"u0003\"]")), ("calls|/api/friend/ranking/star|reply|maxWakeUpCount", new JsonData(3)),
                ("calls|/api/friend/ranking/star|reply|cumulativeWakeUpCount", new JsonData(5)), ("calls|/api/friend/ranking/star|reply|cumulativeWakeUpRewardsMap",
                JsonMapper.ToObject("{\"3\": {\"goodsType\": 1, \"amount\": 300}, \"5\": {\"goodsType\": 2, \"amount\": 5}, \"10\": {\"goodsType\": 2, \"amount\": 10}}")));

            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/NewbieAttendanceRewardsLayer") != null, 20f));
            Assert.True(Player.RunUntil(() => Label("UI Root/Layers/NewbieAttendanceRewardsLayer/Day1/Amount") == "x2", 2f));
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ContinueAttendanceRewards_Layer") != null, 10f));
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/CumulativeAttendanceRewards_Layer") != null, 5f));
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LoginEventLayer") != null, 5f));
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarRankingLayer") != null, 5f));
            // The wake-up event's tiers: 3 and 5 wake-ups reached of the player's 5, not 10.
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/DormantCumulativeWakeUpPopupLayer") != null, 5f));
            Transform grid = GameObject.Find("UI Root/Layers/DormantCumulativeWakeUpPopupLayer/Content/Grid").transform;
            Assert.Equal(new[] { true, true, false }, new[] { grid.GetChild(1).Find("Clear").gameObject.activeSelf,
                grid.GetChild(2).Find("Clear").gameObject.activeSelf, grid.GetChild(3).Find("Clear").gameObject.activeSelf });
            // The dormant friend's row asks it to wake up: the answer shows the player's first of 3, the reward (30 coins).
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/DormantWakeUpPopupLayer/WakeUp/Button/Response") != null, 6f));
            Assert.Equal("u0003", (string)Kept()["wakeUps"][0]);
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/WelcomeBackLayer") != null, 8f));
            Assert.Equal("2/10", Label("UI Root/Layers/WelcomeBackLayer/Body/Gift/Progress/Bar/Text"));
            // The day's rewards: 100 + 50 coins (and the wake-up's 30), 2 diamonds, the login event's third day (2 diamonds) and today's
            // comeback rewards (2 diamonds, a hint item).
            Assert.Equal(new[] { 1180, 16, 4 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"], (int)User()["hintItem"] });
            // The world clear event: worlds 1 and 2 of the event, from the player's world 1, neither cleared yet.
            Assert.True(Player.RunUntil(() => Label("UI Root/Layers/WorldClearEventLayer/WorldGates/WorldGates2/WorldGate2/Stage/Text") == "2", 10f));
            Assert.Equal("1", Label("UI Root/Layers/WorldClearEventLayer/WorldGates/WorldGates2/WorldGate1/Stage/Text"));
            Assert.Null(GameObject.Find("UI Root/Layers/WorldClearEventLayer/Reward/Complete"));
            Assert.Equal("1,180", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
            Assert.Equal("16", Label("UI Root/Menu/Top/Diamond/Gem_Amount"));
            // Past stage 20 with world 1's star reward waiting, a stage of world 1 played: the star collection popup.
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarCollectionRewardLayer") != null, 55f));
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarCollectionRewardLayer") == null, 5f));
        }
        finally
        {
            FacebookAccount.Friends = friendsBefore;
        }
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
        // The mailbox's close button closes it; opened again, the key request.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PostLayer") == null, 4f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/SocialPostInfo_Layer") != null, 8f));
        JsonData posts = Kept()["posts"];
        Assert.Equal(new[] { "p1", "p3" }, new[] { (string)posts[0]["postId"], (string)posts[1]["postId"] });
        Assert.Equal(2, posts.Count);
        // The friend who asked gets the key for its gate.
        Assert.Equal("u0001", (string)KeptData()["users"]["u0002"]["gateKeys"][0]["sender"]["mid"]);
    }

    [Fact]
    public void MissionRankingOpensItsInfoBonusAndRewardLayersGivesAMissionsRewardOnceAndChangesMissionsUpToTheMax()
    {
        Start("missionranking.txt");

        // The rank, the point bonus and the first place's reward open their layers, each closed in turn.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingInfoLayer") != null, 30f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingBonusPointLayer") != null, 3f));
        Assert.Null(GameObject.Find("UI Root/Layers/MissionRankingInfoLayer"));
        Assert.Equal("0%", Label("UI Root/Layers/MissionRankingBonusPointLayer/Body/Rate"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingRewardLayer") != null, 3f));
        Assert.Equal(new[] { "2~10", "x10" }, new[] { Label("UI Root/Layers/MissionRankingRewardLayer/Body/List/2/Rank"),
            Label("UI Root/Layers/MissionRankingRewardLayer/Body/List/2/Goods1/Amount") });
        // The first mission's reward: 50 coins and its 40 points, 160: third on the board.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Point/Text") == "160", 4f));
        Assert.Equal("3", Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Ranking/Text"));
        // Three changes of the second mission, the first asked with three left.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingChangeLayer") != null, 6f));
        Assert.Equal("3", Label("UI Root/Layers/MissionRankingChangeLayer/Body/Count"));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 46f, 12f));
        Assert.Null(GameObject.Find("UI Root/Layers/MissionRankingChangeLayer"));
        Assert.False(GameObject.Find("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/MissionList/List").transform.GetChild(1).Find("Button/Change").gameObject.activeSelf);
        // The second claim and the tap past the last change sent nothing: the reward given once, three changes,
        // the second mission the third one drawn of the pool.
        JsonData ranking = Kept()["missionRanking"];
        Assert.Equal(new[] { 160, 3, 7 }, new[] { (int)ranking["record"]["point"], (int)ranking["changeCount"], (int)ranking["missions"][1]["id"] });
        Assert.True((bool)ranking["missions"][0]["confirmed"]);
        Assert.Equal(1050, (int)User()["totalCoin"]);
    }
}
