using GameServer;
using UnityEngine;
using Xunit;
using static TestFrames;
using Zenletia.Support;

/// <summary>
/// The game's own services: the unsent result kept encrypted by GameResultTemporaryStorage and
/// sent again.
/// </summary>
[Collection("engine")]
public class ServicesTests
{
    /// <summary>
    /// A fresh engine in an (empty) loaded scene.
    /// </summary>
    static void StartScene()
    {
        EngineLoop.Reset();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Test");
        EngineLoop.Frame(1f / 60f);
    }

    [Fact]
    public void UnsentResultIsKeptEncryptedAndSentAgain()
    {
        StartScene();
        string json = "{\"stageNum\":\"3\",\"score\":\"1234\"}";
        GameResultTemporaryStorage.SaveResultData(json);
        string stored = PlayerPrefs.GetString("RecentResult");
        Assert.DoesNotContain("score", stored);

        ApiServer server = ApiServer.Start();
        new GameObject("SharedData").AddComponent<SharedData>().gameServerHost = server.Url;
        bool done = false;
        GameResultTemporaryStorage.RestoreResultData(() => done = true);
        RunFramesUntil(() => done);
        server.Stop();

        Assert.True(done);
        Assert.False(PlayerPrefs.HasKey("RecentResult"));
    }
}
