using System.Collections.Generic;
using Unity.Notifications.Android;
using UnityEngine;
using Xunit;

/// <summary>
/// What the Player does as the engine's player would beyond one run from its start: the app paused and resumed.
/// </summary>
[Collection("engine")]
public class PlayerScenesJobTests : PlayerRun
{
    [Fact]
    public void PauseInAStagePausesTheGameAndKeepsTheHeartsNotificationUntilTheResume()
    {
        Start("pause.txt");

        Assert.True(Player.RunUntil(() => Player.Elapsed >= 33f, 40f));
        // A heart was spent on the stage, so the paused app tells when the hearts are full again.
        Assert.NotNull(GameObject.Find("UI Root/Layers/PauseLayer"));
        Assert.Contains(AndroidNotificationCenter.Scheduled.Values, n => n.Key == "Heart");
        Player.RunSeconds(2f);
        Assert.DoesNotContain(AndroidNotificationCenter.Scheduled.Values, n => n.Key == "Heart");
    }
}
