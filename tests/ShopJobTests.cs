using System;
using System.Collections.Generic;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;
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
        server = ServerWith(changes);
        Start(input);
    }

    [Fact]
    public void ShopSellsForDiamondsRefusesTooFewTheStoreAnswersUnpaidAndOpensTheLimitedSaleAndThePackage()
    {
        // The diamond list ends with DP010, which the shop leaves out.
        JsonData diamonds = TestServerData.Read()["player"]["productsMap"]["DIAMOND"];
        diamonds.Add(JsonMapper.ToObject("{\"productId\": \"DP010\", \"productGroup\": 1, \"purchaseMethod\": 2, \"salePrice\": 1200, \"goodsType\": 2, \"totalGoodsAmount\": 110}"));
        StartWith("shop.txt", ("player|productsMap|DIAMOND", diamonds));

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
        // Bought again, the one-time sale is refused by the server: nothing taken or given, one buy counted.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 56.5f, 10f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/PopupLayer"));
        Assert.Equal(new[] { 900, 8, 1 }, new[] { (int)User()["totalCoin"], (int)User()["hintItem"], (int)Kept()["specialShop"][1]["userBoughtCount"] });
        // The special tab's month package: the package shop with its goods; the store answers unpaid, nothing given.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PackageShopLayer/Body/Goods/2/Count") == "x3000", 8f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 8f));
        Assert.Equal(new[] { 900, 9 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"] });
        // The world reply the special tab asked for carries the sale's count.
        Assert.Equal(1, Zenletia.Support.SharedData.instance.limitedSales[0].userBoughtCount);
        // The special package's detail button: its two lists of package goods; its close reopens the special tab.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/SpecialShopDetailLayer/Body/Rewards/1/1/Count") == "x2000", 15f));
        Assert.Equal("x3", Label("UI Root/Layers/SpecialShopDetailLayer/Body/Rewards/2/2/Count"));
        Assert.Null(GameObject.Find("UI Root/Layers/SpecialShopDetailLayer/Body/Rewards/3"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer/Body/SpecialList/SP_PACKAGE_A") != null, 6f));
        Assert.Null(GameObject.Find("UI Root/Layers/SpecialShopDetailLayer"));
        // Bought for 5 diamonds, the package gives those goods: 2000 coins, 3 hint and 3 shuffle items.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer") == null, 10f));
        Assert.Equal(new[] { 2900, 4, 11, 6 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"], (int)User()["hintItem"], (int)User()["shuffleItem"] });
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
        // The slot's 3 diamonds (the second spin's draw) are a treasure (tr_2, not owned yet) instead.
        JsonData slotGoods = TestServerData.Read()["player"]["medalSlot"]["medalPointGoods"];
        slotGoods[1] = JsonMapper.ToObject("{\"goodsType\": 0, \"amount\": 1, \"petId\": -1, \"costumeId\": \"ct_0\", \"treasureId\": \"tr_2\", \"receive\": false}");
        (string, JsonData) medalEvent = ("calls|/api/world|reply|medalPointEvent", JsonMapper.ToObject("{\"remainSeconds\": 86400, \"end\": 0, \"medalPointType\": \"SLOTMACHINE\"}"));
        StartWith("luckydraw.txt", medalEvent, ("player|medalSlot|medalPointGoods", slotGoods));

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MedalSlotLayer/SlotMachine/Frame/MedalPanel/Amount") == "25", 25f));
        // The first spin's reward, drawn by the server's seeded draw: one hammer, shown and given.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MedalSlotLayer/Result") != null, 10f));
        Assert.Equal("item_3", GameObject.Find("UI Root/Layers/MedalSlotLayer/Result/Item/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal(4, (int)User()["hammerItem"]);
        // The second's: the treasure's first piece unlocks it at the level the server keeps (none of level 1's four pieces),
        // shown by the TreasureResultLayer; its OK closes it.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/TreasureResultLayer") != null, 10f));
        Assert.Equal(new[] { "0/4", "Lv.1" }, new[] { Label("UI Root/Layers/TreasureResultLayer/Body/Gauge/Count"), Label("UI Root/Layers/TreasureResultLayer/Body/Level") });
        Assert.Equal(1, (int)User()["ownTreasures"][2]["level"]);
        // Two spins took 20 medals; the third is refused by the game's check (5 left).
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/PopupLayer") != null, 20f));
        Assert.Null(GameObject.Find("UI Root/Layers/TreasureResultLayer"));
        Assert.Equal("5", Label("UI Root/Layers/MedalSlotLayer/SlotMachine/Frame/MedalPanel/Amount"));
        // Its OK, tapped while it slid in, was refused; the next closed it, before the slot's close.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 41.9f, 5f));
        Assert.Null(GameObject.Find("UI Root/Layers/PopupLayer"));
        // The menu's lucky bag button: the LuckyBagShopLayer lists the bags of the shop's reply.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/LuckyBagShopLayer/Body/LuckyBagList/TP001/BuyButton/Price") == "5", 15f));
        Assert.True(Player.Elapsed < 46f);
        // The shop's special tab opens it too; the lucky bag: 5 diamonds paid (10 left with the bonus's diamonds); 500 coins,
        // 2 hint items and the bag's pet given, and one bonus drawn.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LuckyBagResultLayer") != null, 15f));
        JsonData player = Kept();
        Assert.Equal(new[] { 5, 3, 1500, 10, 5, 1, 1 }, new[] { (int)player["medalSlot"]["medalPoint"], (int)player["draws"], (int)player["user"]["totalCoin"],
            (int)player["user"]["totalDiamond"], (int)player["user"]["hintItem"], (int)player["specialShop"][0]["userBoughtCount"], (int)player["user"]["ownPets"][0]["pet"] });
        // The bag tapped: the reveal shows the pet and the items, then the close button.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LuckyBagResultLayer/Result/Button") != null, 10f));
        Transform result = GameObject.Find("UI Root/Layers/LuckyBagResultLayer/Result").transform;
        Assert.Equal(new[] { "Lv.1", "x500" }, new[] { result.Find("RewardPet/Grid").GetChild(1).Find("PetInfo/Level").GetComponent<UILabel>().text,
            result.Find("RewardItem/Grid").GetChild(1).Find("Amount").GetComponent<UILabel>().text });
        // The pet's picture came from the bundle as the texture asked for.
        Assert.NotNull(result.Find("RewardPet/Grid").GetChild(1).Find("PetInfo/Icon").GetComponent<UITexture>().mainTexture);
        // The mystery box: 3 diamonds paid, its prize drawn (the seeded draw's fourth: 5 diamonds) and given; the spin's
        // button, the tongs' "finishlight" event, the reveal shows the prize.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MysterySpinResultLayer") != null, 25f));
        Assert.Equal("item_2", GameObject.Find("UI Root/Layers/MysterySpinResultLayer/Reward/Result/Item/Icon").GetComponent<UISprite>().spriteName);
        player = Kept();
        Assert.Equal(new[] { 4, 12 }, new[] { (int)player["draws"], (int)player["user"]["totalDiamond"] });
        // Its OK goes back to the shop's special tab.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ShopLayer/Body/SpecialList/SP_RANDOMBOX_B") != null, 6f));
        Assert.Null(GameObject.Find("UI Root/Layers/MysterySpinResultLayer"));

        // The game's mystery box (SP005) at 10 diamonds: its reveal's Retry, with the 5 left, is refused by the game's
        // check (the shortage prompt), and nothing is bought. The lucky bag gives no pet: its reveal goes on to the close button.
        Dispose();
        JsonData specialShop = TestServerData.Read()["player"]["specialShop"];
        specialShop[2]["product"]["productId"] = "SP005";
        specialShop[2]["product"]["salePrice"] = 10;
        StartWith("luckydraw.txt", medalEvent, ("player|medalSlot|medalPointGoods", slotGoods), ("player|specialShop", specialShop),
            ("player|luckyBagMap|TP001|rewardPets", JsonMapper.ToObject("[]")));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/LuckyBagResultLayer/Result/Button") != null, 70f));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 86.5f, 90f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/PopupLayer"));
        player = Kept();
        Assert.Equal(new[] { 4, 5 }, new[] { (int)player["draws"], (int)player["user"]["totalDiamond"] });
    }

    [Fact]
    public void MissionsGiveTheirRewardsAndTheMissionRankingShowsTheRankAmongTheBoardsPoints()
    {
        // The daily all-clear listed first.
        JsonData daily = TestServerData.Read()["player"]["dailyMissions"];
        JsonData allClear = daily[2];
        daily[2] = daily[1];
        daily[1] = daily[0];
        daily[0] = allClear;
        StartWith("mission.txt", ("player|dailyMissions", daily));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/DailyMissionLayer/Contents/Daily/MissionList/MissionItem") != null, 20f));
        Assert.Equal("3 / [FFF900]3[-]", Label("UI Root/Layers/DailyMissionLayer/Contents/Daily/MissionList/MissionItem/Progressbar/ProgressText"));
        // Every daily mission done (the second's reward taken before): the all-clear waits, claimed after the first's.
        Assert.Equal("2 / [FFF900]2[-]", Label("UI Root/Layers/DailyMissionLayer/Contents/Daily/AllClear/AllClearProgressbar/ProgressText"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/DailyMissionLayer/AllClearResultRewardLayer") != null, 6f));
        Assert.Equal("item_2", GameObject.Find("UI Root/Layers/DailyMissionLayer/AllClearResultRewardLayer/Body/Item").GetComponent<UISprite>().spriteName);
        Assert.False((bool)Kept()["dailyMissions"][0]["rewardExists"]);
        // The weekly tab's first mission and its all-clear the same way.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 29f, 10f));
        JsonData player = Kept();
        Assert.Equal(new[] { 1150, 23 }, new[] { (int)player["user"]["totalCoin"], (int)player["user"]["totalDiamond"] });
        Assert.False((bool)player["weeklyMissions"][0]["rewardExists"]);
        Assert.Equal("1,150", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
        // 120 points: three players of the board have more.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Ranking/Text") == "4", 10f));
        Assert.Equal("120", Label("UI Root/Layers/MissionRankingLayer/Contents/MainPanel/Point/Point/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingTutorialLayer") == null && Player.Elapsed > 38f, 8f));
        Assert.Equal(1, PlayerPrefs.GetInt("ShowedMissionRankingTutorial", 0));
        // Opened again: the terms agreed are kept on the server and not asked again.
        Assert.True((bool)User()["missionRankingTermsAgreed"]);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingLayer") != null && Player.Elapsed > 41f, 6f));
        Assert.Null(GameObject.Find("UI Root/Layers/PopupLayer"));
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
            // Back on the World the new user's login reward, shown once, queues nothing more: the menu shows the server's goods.
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarCollectionRewardLayer") != null, 55f));
            Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarCollectionRewardLayer") == null, 5f));
            Assert.Equal(((int)User()["totalDiamond"]).ToString(), Label("UI Root/Menu/Top/Diamond/Gem_Amount"));
            // The stage's heart counts toward the welcome back's heart gift.
            Assert.Equal(3, (int)Kept()["comebackGift"]["currentUseHeart"]);
        }
        finally
        {
            FacebookAccount.Friends = friendsBefore;
        }
    }

    [Fact]
    public void ComebackRequestCheeringGiftWelcomeBackGiftAndFirstSpiritQueueInTurnEachKeptOnce()
    {
        StartWith("queueevents.txt", ("player|comebackFriends", JsonMapper.ToObject("[\"u0003\"]")), ("player|masterHeartGift", new JsonData(true)),
            ("player|comeback", new JsonData(true)), ("comeback|userComebackGift|currentUseHeart", new JsonData(10)),
            ("player|userSpirits", JsonMapper.ToObject("[]")));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ComebackRequestLayer") != null, 20f));
        Assert.Equal("Bob", Label("UI Root/Layers/ComebackRequestLayer/Body/Post/Paper/User/Name"));
        Assert.Equal("x3", Label("UI Root/Layers/ComebackRequestLayer/Body/Button/Amount"));
        // Asked back once: kept, its 3 diamonds given; the next world call offers it no more.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StarRankingLayer") != null, 8f));
        Assert.Equal("u0003", (string)Kept()["comebackRequests"][0]);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/CheeringGift_Layer/Body/Middle/Gift/Heart") != null, 5f));
        Assert.False((bool)Kept()["masterHeartGift"]);
        // The heart the master gave (6 of the 5 the player had), the welcome back's gift of step 1 (5 diamonds): step 2 begins.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/WelcomeBackLayer/Body/Gift/Progress/Bar/Text") == "0/10", 8f));
        Assert.Equal("6", Label("UI Root/Menu/Top/Heart/Heart_Amount"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/WelcomeBackLayer/Body/Gift/Step/2/On"));
        Assert.Equal(new[] { 6, 20, 2 }, new[] { (int)User()["totalHeart"], (int)User()["totalDiamond"], (int)Kept()["comebackGift"]["step"] });
        // The first spirit: the catalogue's first, out, shown from the chest; then its tutorial.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/SpiritGetResultLayer/ResultContents/SpineContainer/spirit_sp_0_1") != null, 8f));
        Assert.Equal("sp_0", (string)Kept()["userSpirits"][0]["id"]);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/TutorialPagesLayer") != null, 4f));
    }

    [Fact]
    public void BonusPackOpensFromTheQueueAndTheEventRowAndGivesAClearedStagesRewardOnce()
    {
        // The event running, the pack bought (the store pays nothing here: only a test sets it), stages 1 to 3 cleared.
        StartWith("bonuspack.txt", ("bonusPack|remainSeconds", new JsonData(86400)), ("player|bonusPackBought", new JsonData(true)),
            ("player|user|maxClearedStage", new JsonData(3)));

        // The store lists the pack's product, as a store does (its stand-in lists none).
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer") != null, 25f));
        Zenletia.Support.IAP.instance.AppendProduct("bonus_pack_50", new Zenletia.Model.IosIapProduct { productId = "bonus_pack_50" });
        // Bought: the cleared stages 1 and 3 offer their rewards, stage 5 shows its number.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer/DoneButton") != null, 3f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer/Map/Stages/Stage2/AcceptButton"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer/Map/Stages/Stage3/StageNum"));
        Assert.Null(GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer/BuyButton"));
        // Stage 1's 500 coins, given and kept once; reopened from the event popup's row, stage 1 shows received.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ItemResultLayer") != null, 5f));
        Assert.Equal(1500, (int)User()["totalCoin"]);
        Assert.Equal(1, (int)Kept()["bonusPackAccepted"][0]);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/WorldEventPopLayer") != null, 8f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer/Map/Stages/Stage1/Clear") != null, 5f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/ZenleTiaBonusPackLayer/Map/Stages/Stage2/AcceptButton"));
    }

    [Fact]
    public void MailboxReceivesAPostKeepsTheHeartPostWhenHeartsAreFullAndAnswersAKeyRequest()
    {
        // The friend who asked for the key (u0002, the second player) cleared the first world's last stage, with no key yet.
        server = ServerWith(("users", JsonMapper.ToObject("{\"u0002\": {\"user\": {\"maxClearedStage\": 12, \"activeStage\": 12}, \"gateKeys\": []}}")));
        Start("post.txt", second: "post2.txt");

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
        // The friend who asked gets the key: its gate shows it.
        Assert.True(Player.RunUntil(() => SecondScreen().Contains("ProfileImg1 screen"), 8f));
        Assert.DoesNotContain("ProfileImg2 screen", SecondScreen());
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

    [Fact]
    public void MissionStampRowShowsTheProgressTowardTheStickerThatTheServerComputes()
    {
        // The World's reply names the mission stamp event, and a special episode whose end has passed: no row of it, the
        // stamp's row stays the third.
        StartWith("missionstamp.txt", ("calls|/api/world|reply|lineStickerEvent", JsonMapper.ToObject("{\"active\": true}")),
            ("calls|/api/world|reply|specialEpisode", JsonMapper.ToObject("{\"episodeSpecialType\": 0, \"petId\": 1, \"begin\": 0, \"end\": 1000}")));

        // Its row of the event popup: no stage cleared of the goal's 20, the account not followed, no sticker yet.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MissionStampLayer/Mission/Stage") == "0/20", 22f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/MissionStampLayer/Mission/Follow"));
        Assert.Null(GameObject.Find("UI Root/Layers/MissionStampLayer/Complete"));
        // Its close button.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionStampLayer") == null, 5f));
    }

    [Fact]
    public void OnTimeEventsAndLastPeriodsRankRewardsShowInThePopupQueueAndAreGivenOnce()
    {
        // Two on-time events running; last period's mission ranking points (160: third on the board) and grand prix
        // times (45 s over two stages: second, behind Aoi's 42.6 s).
        StartWith("queue.txt", ("ontimeEvents", JsonMapper.ToObject("{\"ontimeEvent\": {\"remainSeconds\": 3600, \"goodsList\": [{\"goodsType\": 1, \"amount\": 100}, {\"goodsType\": 2, \"amount\": 1}]}, " +
            "\"ontimeEvent4\": {\"remainSeconds\": 3600, \"goodsList\": [{\"goodsType\": 2, \"amount\": 3}, {\"goodsType\": 4, \"amount\": 2}]}}")),
            ("player|lastMissionRanking", JsonMapper.ToObject("{\"point\": 160}")), ("player|lastGrandPrix", JsonMapper.ToObject("[20.0, 25.0]")));
        int[] before = { (int)User()["totalCoin"], (int)User()["totalDiamond"], (int)User()["hintItem"] };

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/OnTimeEventLayer/Reward/1/Amount") == "x100", 21f));
        Assert.Equal("x1", Label("UI Root/Layers/OnTimeEventLayer/Reward/2/Amount"));
        // The fourth event's reward, drawn among its goods, alone in the layer shown again.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/OnTimeEventLayer/Reward/1/Amount") == "x2", 3f));
        Assert.Null(GameObject.Find("UI Root/Layers/OnTimeEventLayer/Reward/2"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MissionRankingRewardResultLayer") != null, 3f));
        Assert.Equal(new[] { "3", "160", "x10" }, new[] { Label("UI Root/Layers/MissionRankingRewardResultLayer/Rank/Text"),
            Label("UI Root/Layers/MissionRankingRewardResultLayer/Point/Text"), Label("UI Root/Layers/MissionRankingRewardResultLayer/Reward/1/Amount") });
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/GrandPrixRewardResultLayer") != null, 3f));
        Assert.Equal(new[] { "2", "00:45:00", "x500", "x5" }, new[] { Label("UI Root/Layers/GrandPrixRewardResultLayer/Rank/Text"),
            Label("UI Root/Layers/GrandPrixRewardResultLayer/Record/Text"), Label("UI Root/Layers/GrandPrixRewardResultLayer/Reward/1/Amount"),
            Label("UI Root/Layers/GrandPrixRewardResultLayer/Reward/2/Amount") });
        // Back from the background, the World's call gives none of them again.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 31f, 8f));
        Assert.Equal(new[] { before[0] + 600, before[1] + 16, before[2] + 2 }, new[] { (int)User()["totalCoin"], (int)User()["totalDiamond"], (int)User()["hintItem"] });
        Assert.Equal("1,600", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
    }

    [Fact]
    public void ABannedUserSeesTheBanPopupFirstAndItsOkEndsTheApp()
    {
        StartWith("banned.txt", ("calls|/api/world|reply|banUserInfo", JsonMapper.ToObject("{}")));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BannedUserPopupLayer") != null, 18f));
        Assert.Null(GameObject.Find("UI Root/Layers/StarRankingLayer"));
        Assert.True(Player.RunUntil(() => Application.quitRequested, 6f));
    }
}
