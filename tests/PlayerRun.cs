using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using GameServer;
using LitJson;
using UnityEngine;
using ZaldaTra;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// What the job tests share: the Player started as its command line does, against the game server
/// stand-in on loopback, the scenes it loaded, and what a screen shows.
/// </summary>
public abstract class PlayerRun : IDisposable
{
    protected readonly List<string> scenes = new List<string>();
    protected ApiServer server;
    // The Player's data folder (--data), kept from one start to the next; none: a fresh one per start.
    protected string dataFolder;

    // Starts the Player as its command line does, signed in as the stand-in's player; with a
    // change to the server's data (or a server the test started, ServerWith), against that server; with a scene, on that scene (--scene);
    // with a second input, a second player (u0002) on it (--second-player u0002 SECOND).
    protected void Start(string input = null, string dataPath = null, JsonData dataValue = null, int seed = 0, string scene = null, string second = null)
    {
        FacebookAccount.UserId = "u0001";
        ZaldaTraAccount.UserId = "u0001";
        PlayerOptions options = new PlayerOptions { Seed = seed, DataFolder = dataFolder, Scene = scene };
        if (input != null) options.InputFile = Path.Combine(AppContext.BaseDirectory, "host", input);
        if (second != null) (options.SecondUser, options.SecondInput) = ("u0002", Path.Combine(AppContext.BaseDirectory, "host", second));
        if (dataPath != null) server = ServerWith((dataPath, dataValue));
        // A server the test started on changed data (ServerWith) serves the run.
        if (server != null) options.Server = server.Url;
        // A test of the engine alone may have left its objects: the Player starts on a fresh engine, as a process does.
        EngineLoop.Reset();
        USceneManager.sceneLoaded += OnSceneLoaded;
        Player.Boot(options);
    }

    // A server started on the data with changes: each member at its path (its keys split by '|') set to its value.
    protected static ApiServer ServerWith(params (string path, JsonData value)[] changes)
    {
        return ApiServer.Start(TestServerData.FolderWith(data =>
        {
            foreach ((string path, JsonData value) in changes)
            {
                string[] keys = path.Split('|');
                JsonData at = data;
                for (int i = 0; i < keys.Length - 1; i++) at = at[keys[i]];
                at[keys[keys.Length - 1]] = value;
            }
        }));
    }

    // The stand-in's user as it ships, who cleared the stages up to cleared and is at stage active.
    protected static JsonData UserAt(int cleared, int active)
    {
        JsonData user = TestServerData.Read()["player"]["user"];
        user["maxClearedStage"] = cleared;
        user["activeStage"] = active;
        return user;
    }

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        scenes.Add(scene.name);
    }

    // What the server keeps (the server a test started on changed data, else the Player's): all its data, and the player's.
    protected JsonData KeptData()
    {
        return JsonMapper.ToObject(File.ReadAllText((server ?? Player.Server).DataFile));
    }

    protected JsonData Kept()
    {
        return KeptData()["player"];
    }

    // What the second player's screen shows (its --dump).
    protected static string SecondScreen()
    {
        StringWriter dump = new StringWriter();
        Player.Second.Dump(dump);
        return dump.ToString();
    }

    protected static string ActiveScene()
    {
        return USceneManager.GetActiveScene().name;
    }

    protected static string Label(string path)
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    public void Dispose()
    {
        USceneManager.sceneLoaded -= OnSceneLoaded;
        Player.Shutdown();
        if (server != null)
        {
            server.Match?.Stop();
            server.Stop();
        }
    }
}
