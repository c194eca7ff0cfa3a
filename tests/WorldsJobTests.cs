using System;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;
using Zenletia.Support;

/// <summary>
/// The worlds beside the map from the Player's start: the quest world, the grand prix and the magic tower.
/// </summary>
[Collection("engine")]
public class WorldsJobTests : PlayerRun
{

    [Fact]
    public void QuestWorldStageClearMovesTheQuestWorldOnWithItsReward()
    {
        Start("questworld.txt", seed: 0);

        // The quest world from the server's state: stage 1 cleared, stage 2 open; the tap on the closed stage 3
        // opened nothing.
        Assert.True(Player.RunUntil(() => ActiveScene() == "QuestWorld", 25f));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 23.5f, 5f));
        Assert.Equal("2", Label("UI Root/WorldMap/WorldPanel/World/StagePanel/1/StageGate/Num"));
        Assert.Null(GameObject.Find("UI Root/Layers/StageInfoLayer"));

        // Stage 2 plays as stage 10002; back in the quest world its clear reward shows, and its tap sends the bear
        // to stage 3, whose info opens.
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 15f));
        Assert.Equal(10002, SharedData.instance.stage);
        Assert.True(Player.RunUntil(() => ActiveScene() == "QuestWorld", 40f));
        Assert.True(Player.RunUntil(() => Label("UI Root/WorldMap/WorldPanel/StageClearReward/Item/Amount") == "x50", 3f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/StageInfoLayer/stageNum") == "3", 10f));
        Assert.Equal(10003, SharedData.instance.stage);

        // The server kept stage 2's grade and gave the clear's 20 coins and the reward's 50.
        JsonData kept = Kept();
        Assert.Equal(2, kept["questWorld"]["clearGrades"].Count);
        Assert.Equal(1070, (int)kept["user"]["totalCoin"]);
        Assert.Equal(0, kept["clearGrades"].Count);
        // Its info closed, the cleared stage 2 opens again with the grade the server kept (2 stars).
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/StageInfoLayer/stageNum") == "2", 15f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/StageInfoLayer/Star2"));
        Assert.Null(GameObject.Find("UI Root/Layers/StageInfoLayer/Star3"));

        // With an arrival reward on stage 3 (100 coins), the server gives it with the clear and the bear's arrival
        // shows it (StageArriveLayer).
        Dispose();
        Start("questworld.txt", "player|questWorld|stageArriveRewards", JsonMapper.ToObject("[{\"stageNum\": 10003, \"goodsType\": 1, \"amount\": 100}]"), seed: 0);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StageArriveLayer") != null, 80f));
        Assert.Equal(1170, (int)Kept()["user"]["totalCoin"]);
    }

    [Fact]
    public void GrandPrixRaceRanksThePlayerAgainstTheRacersAndMovesOn()
    {
        Start("grandprix.txt", seed: 0);

        // The join layer's ready and the privacy popup's OK lead to the grand prix; after its cut scene the
        // tap on the closed stage 2 opened nothing.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/GrandPrixJoinLayer") != null, 20f));
        Assert.True(Player.RunUntil(() => ActiveScene() == "GrandPrix", 10f));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 45.2f, 25f));
        Assert.Null(GameObject.Find("UI Root/Layers/StageInfoLayer"));

        // Stage 1 plays as stage 50001; cleared in 21.98 seconds of its 70-second grand prix clock it ranks second
        // behind racer A (the stage's time 60 less the time grade 40), ahead of racers B and C.
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 10f));
        Assert.Equal(50001, SharedData.instance.stage);
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/ResultGrandPrixLayer/Body/Friends/1/Time") == "00:21:98", 40f));
        Assert.Equal("Player", Label("UI Root/Layers/ResultGrandPrixLayer/Body/Friends/1/Name"));
        Assert.Equal("00:20:00", Label("UI Root/Layers/ResultGrandPrixLayer/Body/Friends/0/Time"));
        JsonData record = Kept()["grandPrix"]["clearRecords"][0];
        Assert.Equal(2, (int)record["rank"]);
        Assert.Equal(21.98, (double)record["clearSeconds"], 2);
        // The 48.02 seconds left reach all three time grades: grade 3, 30 coins.
        Assert.Equal(1030, (int)Kept()["user"]["totalCoin"]);

        // Next: back in the grand prix the bear walks to stage 2, whose info opens.
        Assert.True(Player.RunUntil(() => ActiveScene() == "GrandPrix", 15f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/StageInfoLayer") != null, 10f));
        Assert.Equal(50002, SharedData.instance.stage);
        Assert.Equal("1/8", Label("UI Root/Menu/Top/MainRecord/Frame/StageClearProgress"));

        // Its ranking: the race's single ranking, then the world's, from the other players' times the server holds.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/GrandPrixRankingLayer/World/Ranking/List/RankingListItem/Name") == "Aoi", 12f));
        Assert.Equal("00:24:10", Label("UI Root/Layers/GrandPrixRankingLayer/World/Ranking/List/RankingListItem/Record"));
    }

    [Fact]
    public void GrandPrixLastStageFirstClearShowsTheAllClearWithTheWorldRank()
    {
        // Stages 1 to 7 cleared in 20 seconds each.
        JsonData records = new JsonData();
        for (int i = 1; i <= 7; i++) records.Add(JsonMapper.ToObject("{\"stageNum\": " + i + ", \"rank\": 2, \"clearSeconds\": 20.0}"));
        Start("grandprixallclear.txt", "player|grandPrix|clearRecords", records, seed: 0);

        // Stage 8 raced and cleared in 22 seconds: back in the grand prix the all-clear shows the total of the eight
        // and its world rank, first of the players the server holds (the others cleared fewer stages).
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 40f));
        Assert.Equal(50008, SharedData.instance.stage);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/GrandPrixAllClearLayer") != null, 45f));
        Assert.Equal("GrandPrix", ActiveScene());
        Assert.Equal("02:42:00", Label("UI Root/Layers/GrandPrixAllClearLayer/Body/Record"));
        Assert.Equal("1", Label("UI Root/Layers/GrandPrixAllClearLayer/Body/Rank"));
        Assert.Equal(8, Kept()["grandPrix"]["clearRecords"].Count);
        // Its OK closes it.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/GrandPrixAllClearLayer") == null, 8f));
        Assert.False(SharedData.instance.grandPrixFirstCleared);

        // With stage 8 cleared too (in 30 seconds), its info shows the player's record on it.
        Dispose();
        records.Add(JsonMapper.ToObject("{\"stageNum\": 8, \"rank\": 4, \"clearSeconds\": 30.0}"));
        Start("grandprixallclear.txt", "player|grandPrix|clearRecords", records, seed: 0);
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/StageInfoLayer/Top/GrandPrixStage/Time/Text") == "00:30:00", 28f));
    }

    [Fact]
    public void SpecialQuestEpisodeIsNoticedOnTheWorldAndGivesItsRewardWhenTheQuestWorldIsCleared()
    {
        // A special quest episode running, and the quest world's stages 1 to 14 cleared.
        JsonData grades = JsonMapper.ToObject("[3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3]");
        server = ServerWith(("calls|/api/world|reply|specialEpisode", JsonMapper.ToObject("{\"episodeSpecialType\": 0, \"petId\": 1, " +
            "\"rewardGoods\": {\"goodsType\": 2, \"amount\": 3, \"petId\": -1, \"costumeId\": \"ct_0\"}, \"begin\": 0, \"end\": 4102444800000}")),
            ("player|questWorld|clearGrades", grades));
        Start("specialepisode.txt", seed: 0);

        // The World's popup queue: the special episode's notice with its reward, shown once for its time.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/EpisodeNoticeLayer/background/paper/content/right/bg/text") == "x3", 19f));
        Assert.Equal("4102444800000", PlayerPrefs.GetString("special_episode_notice_end"));

        // The quest world's last stage (10015) cleared: the quest world's reward (10 diamonds), whose tap goes on to the
        // special episode, complete: its reward, given by the server (3 diamonds).
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 20f));
        Assert.Equal(10015, SharedData.instance.stage);
        Assert.True(Player.RunUntil(() => Label("UI Root/WorldMap/WorldPanel/Clear/Item/Amount") == "x10", 40f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/EpisodeRewardLayer/Body/Reward/Amount") == "x3", 5f));
        Assert.True(SharedData.instance.episodeInfo.isSpecialEpisodeReward);
        Assert.Equal(23, (int)Kept()["user"]["totalDiamond"]);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/EpisodeRewardLayer") == null, 3f));
    }

    [Fact]
    public void GrandPrixJoinBelowItsLevelShowsTheRestriction()
    {
        // A senior grand prix (active stage 301 on) for a player on stage 1.
        Start("grandprix.txt", "calls|/api/world|reply|grandPrix|grandPrixJoinType", new JsonData(1));

        Assert.True(Player.RunUntil(() => Player.Elapsed >= 20.5f, 25f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/PopupLayer"));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 24f, 5f));
        Assert.Equal("World", ActiveScene());
    }

    [Fact]
    public void MagicTowerFloorClearCountsInTheTowerAndEarnsItsAreaRewards()
    {
        Start("magictower.txt", seed: 0);

        // The tower from the server's state: floors 1 and 2 cleared, floor 3 open, floor 4 locked.
        Assert.True(Player.RunUntil(() => ActiveScene() == "MagicTower", 25f));
        // The final reward button's preview, closed by its OK.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MagicTowerPopupLayer") != null, 2f));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 22.5f, 5f));
        Assert.Null(GameObject.Find("UI Root/Layers/MagicTowerPopupLayer"));
        Assert.Equal("4", Label("UI Root/Tower/Areas/Area2/Floor1/_stageLabel"));
        Assert.NotNull(GameObject.Find("UI Root/Tower/Areas/Area2/Floor1/_lock"));
        Assert.NotNull(GameObject.Find("UI Root/Tower/Areas/Area1/Floor3/_open"));
        // The tap on the locked floor 4 opened nothing.
        Assert.Null(GameObject.Find("UI Root/Layers/StageInfoLayer"));

        // Floor 3 plays as stage 60003 and, cleared, counts in the tower: back there its area's rewards show,
        // floor 3 is cleared and floor 4 open.
        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 15f));
        Assert.Equal(60003, SharedData.instance.stage);
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/MagicTowerResultRewardLayer") != null, 45f));
        Assert.Equal("MagicTower", ActiveScene());
        Assert.Equal("X100", Label("UI Root/Layers/MagicTowerResultRewardLayer/_grid/MagicTowerResultRewardItem/_amount"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Tower/Areas/Area2/Floor1/_open") != null, 2f));
        Assert.NotNull(GameObject.Find("UI Root/Tower/Areas/Area1/Floor3/_clear"));
        Assert.Null(GameObject.Find("UI Root/Tower/Areas/Area1/Floor3/_open"));

        // The server kept floor 3's grade (2: 39 seconds left of 40, 30, 20) and gave the clear's 20 coins and
        // the area's 100 coins and hint (to the 2 left of 3 after the hint used).
        JsonData kept = Kept();
        Assert.Equal(3, kept["magicTower"]["clearGrades"].Count);
        Assert.Equal(2, (int)kept["magicTower"]["clearGrades"][2]);
        Assert.Equal(1120, (int)kept["user"]["totalCoin"]);
        Assert.Equal(3, (int)kept["user"]["hintItem"]);
        // The map's own stages are not touched.
        Assert.Equal(0, kept["clearGrades"].Count);
        // The tower's close goes back to the World.
        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 20f));

        // With five floors, four cleared, floor 5 (the script's floor 3 tap on it, no tap on floor 4) is the last and ends
        // the second area short: after its area's rewards (5 diamonds) the layer's close shows the final reward.
        Dispose();
        string floor5 = Path.Combine(Path.GetTempPath(), "magictower-floor5.txt");
        File.WriteAllText(floor5, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "host", "magictower.txt"))
            .Replace("at 22 click UI Root/Tower/Areas/Area2/Floor1\n", string.Empty).Replace("Area1/Floor3", "Area2/Floor2"));
        server = ServerWith(("player|magicTower|stageCount", new JsonData(5)), ("player|magicTower|clearGrades", JsonMapper.ToObject("[3, 2, 3, 3]")));
        Start(floor5, seed: 0);
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MagicTowerResultRewardLayer/_grid/MagicTowerResultRewardItem/_amount") == "X5", 70f));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/MagicTowerResultRewardLayer/_grid/MagicTowerResultRewardItem/_amount") == "X20", 5f));
    }
}
