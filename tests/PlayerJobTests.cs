using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;
using ZaldaTra;
using Zenletia.Support;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// The jobs from the Player's start: the boot scene, then what the game does with the Player's
/// input script, against the game server stand-in on loopback.
/// </summary>
[Collection("engine")]
public class PlayerJobTests : PlayerRun
{
    [Fact]
    public void BootWaitsForTheLogoAnimationThenLoadsIntro()
    {
        Start();

        Assert.True(Player.RunUntil(() => ActiveScene() == "Intro", 5f));
        // The logo's state plays one second before CI asks the MainController for the Intro.
        Assert.True(Player.Elapsed >= 1f);
        Assert.Equal(new[] { "CI", "Intro" }, scenes);
    }

    [Fact]
    public void IntroSignsInDownloadsTheBundlesAndGoesToWorldThroughLoading()
    {
        Start("intro.txt");

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        Assert.Equal(new[] { "CI", "Intro", "Loading", "World" }, scenes);
        Assert.Equal("u0001", LocalInfo.instance.User.mid);
        Assert.Equal("u0001", CFaceBook_Manager.instance.m_UserId);
        // The bundles that the service check named are unzipped into the persistent data folder.
        Assert.True(SharedData.instance.assetBundleInfos.Count > 0);
        foreach (Zenletia.Model.AssetBundleInfo info in SharedData.instance.assetBundleInfos)
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "zenletia", info.bundleName + ".unity3d")), info.bundleName);
    }

    [Theory]
    // Under maintenance: the service window is open and the server is in test.
    [InlineData("99999999999", "true", "1.0.0", "Back soon")]
    // The server serves a newer version than the Player's (src/Resources/_ClientVersion): the update popup.
    [InlineData("0", "false", "1.0.1", "There is a new version of game. Update now!")]
    public void IntroStopsAtThePopupWhenTheServerIsUnderMaintenanceOrServesANewerVersion(string end, string serverTest, string version, string message)
    {
        JsonData maintenance = JsonMapper.ToObject("{\"Start_Time\":\"0\",\"End_Time\":\"" + end + "\",\"Message\":\"Back soon\",\"Android_ServerTest\":\"" + serverTest
            + "\",\"iOS_ServerTest\":\"false\",\"Android_Server_Version\":\"" + version + "\",\"Android_Server_Shop_Close_Msg\":\"\"}");
        Start("intro.txt", "calls|/api/maintenance|reply", maintenance);

        Player.RunSeconds(20f);

        Assert.Equal("Intro", ActiveScene());
        Assert.Equal(message, Label("UI Root/Layers/PopupLayer/Body/Message"));
        // The sign-in never came: no login layer, no scene after the Intro.
        Assert.Null(GameObject.Find("UI Root/ManualLoginLayer"));
        Assert.Equal(new[] { "CI", "Intro" }, scenes);
    }

    [Fact]
    public void WorldBuildsTheMapFillsItAndStandsTheBearOnTheCurrentStage()
    {
        Start("intro.txt");

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
        Player.RunSeconds(3f);

        // Three sections of the map from data/WorldMapNew, the first world at the bottom.
        Zenletia.World.WorldItem[] sections = UnityEngine.Object.FindObjectsOfType<Zenletia.World.WorldItem>();
        Assert.Equal(3, sections.Length);
        Assert.Contains(sections, s => s.worldInfo.num == 1);
        // The world API filled the menu with the user's goods.
        Assert.Equal("1,000", Label("UI Root/Menu/Top/Coin/Coin_Amount"));
        // The player's marker stands on the active stage's gate.
        Zenletia.World.StageGate current = Array.Find(UnityEngine.Object.FindObjectsOfType<Zenletia.World.StageGate>(),
            g => g.stageNum == LocalInfo.instance.User.activeStage);
        Assert.NotNull(current);
        Assert.NotNull(current.GetComponentInChildren<Zenletia.World.MyProfileItem>());
    }

    [Fact]
    public void StageIsDealtPlayedWithItemsClearedSavedAndTheWorldComesBack()
    {
        Start("stage.txt", seed: 0);

        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 40f));
        Zenletia.Game.GameLogic logic = BoardController.instance.LogicManager;
        // The deal of stage 1's map (4 x 4) from the server's PlayMap, as the seed repeats it.
        Assert.True(Player.RunUntil(() => Label("UI Root/Header/Normal/RemainBlock/Text") == "16", 10f));
        // The pair of blocks at (4,5) and (6,6) is refused: no line of three segments reaches the enclosed one.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 33f, 10f));
        Assert.NotEqual(0, logic.GetBlockShape(4, 5, 0));
        Assert.NotEqual(0, logic.GetBlockShape(6, 6, 0));

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ResultClearLayer") != null, 30f));
        Zenletia.Game.GameManager game = BoardController.instance.GameManager;
        Assert.True(game.isCleared);
        Assert.Equal(3, game.usedItems.Count);
        // The score counts up to the server's answer, computed from the play (8 pairs, a five-combo, 39 seconds left).
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/ResultClearLayer/score") == "1,690", 10f));

        // The result went to the server with its checksum.
        JsonData saved = Kept()["savedResults"]["1"];
        Assert.Equal("true", saved["cleared"].ToString().ToLower());
        Assert.False(string.IsNullOrEmpty(saved["checksum"].ToString()));

        Assert.True(Player.RunUntil(() => ActiveScene() == "World", 15f));
        Assert.Equal(new[] { "CI", "Intro", "Loading", "World", "Loading", "Ingame", "Loading", "World" }, scenes);
        // The server counts stage 1 cleared with its computed grade (39 seconds left: 2 of the time grades 40, 30, 20)
        // and opens stage 2; the World shows that grade.
        JsonData player = Kept();
        Assert.Equal(new[] { 2, 2 }, new[] { (int)player["clearGrades"][0], (int)player["user"]["activeStage"] });
        // The hint, shuffle and hammer used in play are taken off the user's 3 each, as the World holds them.
        Zenletia.Model.User user = LocalInfo.instance.User;
        Assert.Equal(new[] { 2, 2, 2 }, new[] { user.hintItem, user.shuffleItem, user.hammerItem });
        Assert.True(Player.RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Zenletia.World.StageGate>(),
            g => g.stageNum == 1 && g.grades != null && g.grades.activeSelf && g.grades.transform.GetChild(0).gameObject.activeSelf), 5f));
    }

    [Fact]
    public void StageLeftAloneRunsOutOfTimeShowsTimeOverThenFail()
    {
        Start("timeover.txt", seed: 0);

        Assert.True(Player.RunUntil(() => ActiveScene() == "Ingame", 40f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/TimeOverLayer") != null, 80f));
        // The stage's 60 seconds have run out; the layer offers the first chance of more time.
        Assert.Equal("00", BoardController.instance.TimeManager.remainSeconds);
        Assert.True(BoardController.instance.TimeManager.IsFirstChance());
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ResultFailLayer") != null, 40f));
        Assert.False(BoardController.instance.GameManager.isCleared);
        JsonData saved = Kept()["savedResults"]["1"];
        Assert.Equal("false", saved["cleared"].ToString().ToLower());
    }
}
