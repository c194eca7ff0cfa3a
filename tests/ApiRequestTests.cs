using GameServer;
using UnityEngine;
using Xunit;
using static TestFrames;
using Zenletia.Support;

/// <summary>
/// A call's round trip between ApiRequest and the game server stand-in on loopback; the replies
/// come back through the engine's frame loop.
/// </summary>
[Collection("engine")]
public class ApiRequestTests
{
    static ApiServer StartServer(string path = null, int errorCode = 0)
    {
        // Clears the engine first so scenes and objects from an earlier test do not linger.
        EngineLoop.Reset();
        string folder = null;
        if (path != null)
        {
            // A server data folder in which only this call path answers with errorCode.
            folder = TestServerData.FolderWith(data => data["calls"][path]["code"] = errorCode);
        }
        ApiServer server = ApiServer.Start(folder);
        // A scene holding the SharedData, pointed at the server as the Player's boot scene does.
        UnityEngine.SceneManagement.SceneManager.RegisterScene("ApiTest", () =>
            new GameObject("SharedData").AddComponent<SharedData>().gameServerHost = server.Url);
        UnityEngine.SceneManagement.SceneManager.LoadScene("ApiTest");
        // One frame so the scene loads and SharedData holds the host before any call is made.
        EngineLoop.Frame(1f / 60f);
        return server;
    }

    [Fact]
    public void TreasureBookOfLoadDataFillsTheInspector()
    {
        ApiServer server = StartServer();
        LoadData.instance.UpdateTreasureBook(true);
        RunFramesUntil(() => TreasureInspector.instance.treasureBookList != null);
        server.Stop();

        Assert.Equal("tr_1", TreasureInspector.instance.treasureBookList[0].id);
    }

    [Fact]
    public void ErrorCodeReachesOnErrorAsItsType()
    {
        ApiServer server = StartServer("/api/user/nickname", (int)ApiErrorType.BANNED_WORD);
        ApiErrorType? error = null;
        int seenCode = 0;
        ApiRequest.ChangeNickName(new System.Collections.Hashtable { { "displayNickName", "x" } })
            .Call(r => Assert.Fail("success"), e => error = e, res => { seenCode = res.code; return false; });
        RunFramesUntil(() => error != null);
        server.Stop();

        Assert.Equal(ApiErrorType.BANNED_WORD, error);
        Assert.Equal((int)ApiErrorType.BANNED_WORD, seenCode);
    }

    [Fact]
    public void NoServerReachesOnError()
    {
        ApiServer server = StartServer();
        // Stopped before the call, so nothing listens and the failure arrives as UNKNOWN_ERROR.
        server.Stop();
        ApiErrorType? error = null;
        ApiRequest.CheckService().Call(r => Assert.Fail("success"), e => error = e);
        RunFramesUntil(() => error != null);

        Assert.Equal(ApiErrorType.UNKNOWN_ERROR, error);
    }
}
