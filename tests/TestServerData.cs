using System;
using System.IO;
using LitJson;

/// <summary>
/// The game server stand-in's data (data/*.json, merged), and with a change, written to a fresh
/// temporary folder for ApiServer.Start.
/// </summary>
static class TestServerData
{
    internal static string FolderWith(Action<JsonData> change)
    {
        string folder = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        JsonData data = Read();
        change(data);
        File.WriteAllText(Path.Combine(folder, "player.json"), data.ToJson());
        return folder;
    }

    // The stand-in's data as it ships (data/*.json, merged).
    internal static JsonData Read()
    {
        return GameServer.ApiServer.ReadData(Path.Combine(AppContext.BaseDirectory, "data"));
    }
}
