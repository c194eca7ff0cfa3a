using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Unity.Notifications.Android;
using UnityEngine;
using Xunit;
using Zenletia.Support;

/// <summary>
/// What the Player does as the engine's player would beyond one run from its start: a second start on the
/// data the first one kept (and the developer scene BundleList on it), the app paused and resumed.
/// </summary>
[Collection("engine")]
public class PlayerScenesJobTests : PlayerRun
{
    [Fact]
    public void ASecondStartOnTheKeptDataDownloadsNoBundleAndSendsTheUnsentResultAgainAndTheBundleListLoadsADevelopersBundle()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "player-kept-" + Guid.NewGuid().ToString("N"));
        try
        {
            // The first start plays stage 1, whose save the server refuses: the result stays on the device.
            Start("stage.txt", "calls|/api/game/save|code", new JsonData(900));
            Assert.True(Player.RunUntil(() => scenes.Count == 8 && ActiveScene() == "World", 80f));
            Assert.DoesNotContain("savedResults", Kept().Keys);
            string bundle = Path.Combine(Application.persistentDataPath, "zenletia", SharedData.instance.assetBundleInfos[0].bundleName + ".unity3d");
            string second = Path.Combine(Application.persistentDataPath, "zenletia", SharedData.instance.assetBundleInfos[1].bundleName + ".unity3d");
            DateTime downloaded = File.GetLastWriteTimeUtc(bundle);
            Dispose();
            server = null;
            scenes.Clear();

            Start("intro.txt");
            Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
            // No bundle was downloaded again; the kept result reached the server before the World.
            Assert.Equal(downloaded, File.GetLastWriteTimeUtc(bundle));
            JsonData saved = Kept()["savedResults"]["1"];
            Assert.Equal("true", saved["cleared"].ToString().ToLower());
            Dispose();

            // Two developer's bundles, without an extension, in the kept bundle folder: the bundle list shows their
            // rows, Load all loads them, Unload all lets them go, and a tap on the second row loads its bundle alone.
            File.Copy(bundle, Path.ChangeExtension(bundle, null));
            File.Copy(second, Path.ChangeExtension(second, null));
            Start("bundlelist.txt", scene: "BundleList");
            Assert.True(Player.RunUntil(() => Player.Elapsed >= 1.5f, 5f));
            Transform grid = GameObject.Find("UI Root/BundleList/scrollUI/gridUI").transform;
            Assert.Equal(2, grid.childCount);
            Assert.Equal("Loaded count: 2", Label("UI Root/BundleList/bundleCountUI"));
            Assert.True(Player.RunUntil(() => Player.Elapsed >= 2.5f, 5f));
            Assert.Equal("Loaded count: 0", Label("UI Root/BundleList/bundleCountUI"));
            Assert.True(Player.RunUntil(() => Player.Elapsed >= 4.5f, 5f));
            Assert.Equal("Loaded count: 1", Label("UI Root/BundleList/bundleCountUI"));
            Assert.Equal(new[] { Color.white, Color.yellow }, new[] { grid.GetChild(0).GetComponent<BundleEntityUI>().labelUI.color, grid.GetChild(1).GetComponent<BundleEntityUI>().labelUI.color });
        }
        finally
        {
            Dispose();
            Directory.Delete(dataFolder, true);
        }
    }

    [Fact]
    public void PauseInAStagePausesTheGameAndKeepsTheHeartsNotificationUntilTheResume()
    {
        // A player whose push switch is off: the first sign-in starts the push service to unregister, and goes on.
        Start("pause.txt", "player|user|recievePushMsg", new JsonData(false));

        Assert.True(Player.RunUntil(() => GameObject.Find("_Zenletia.Support.PushService") != null, 20f));
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 33f, 40f));
        // A heart was spent on the stage, so the paused app tells when the hearts are full again.
        Assert.NotNull(GameObject.Find("UI Root/Layers/PauseLayer"));
        Assert.Contains(AndroidNotificationCenter.Scheduled.Values, n => n.Key == "Heart");
        Player.RunSeconds(2f);
        Assert.DoesNotContain(AndroidNotificationCenter.Scheduled.Values, n => n.Key == "Heart");
    }
}
