using System.IO;
using GameServer;
using UnityEngine;
using Xunit;
using static TestFrames;
using Zenletia.Support;

/// <summary>
/// The game's own services: SoundManager's music history and sound switches, and the unsent
/// result kept encrypted by GameResultTemporaryStorage and sent again.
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

    /// <summary>
    /// A SoundManager whose clips load from a (blank) sound bundle, with both switches on.
    /// </summary>
    static SoundManager StartSound()
    {
        StartScene();
        string folder = Path.Combine(Application.persistentDataPath, "zenletia");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "sound" + AssetBundleManager.AssetBundleFileExt), new byte[0]);
        AssetBundleManager.instance.Initialize();
        PlayerPrefs.DeleteKey("BGMEnable");
        PlayerPrefs.DeleteKey("SoundEffectEnable");
        SoundManager sound = SoundManager.instance;
        sound.ClearBgmHistory();
        return sound;
    }

    static AudioSource Music(SoundManager sound)
    {
        return sound.GetComponents<AudioSource>()[0];
    }

    [Fact]
    public void RestoreBgmGivesBackTheMusicOfTheScreenBelow()
    {
        SoundManager sound = StartSound();
        sound.PlayBGM("bgm_world");
        sound.PlayBGM("spirit_bgm");
        Assert.Equal("spirit_bgm", Music(sound).clip.name);

        sound.RestoreBGM();

        Assert.Equal("bgm_world", Music(sound).clip.name);
        Assert.True(Music(sound).isPlaying);
    }

    [Fact]
    public void MusicSwitchIsKeptAndSilencesTheMusicUntilTurnedOn()
    {
        SoundManager sound = StartSound();
        sound.PlayBGM("bgm_world");

        sound.SetEanbleBGM(false, true);
        sound.PlayBGM("tower_bgm");
        Assert.False(sound.isEnableBGM());
        Assert.Equal(0, PlayerPrefs.GetInt("BGMEnable", 1));
        Assert.False(Music(sound).isPlaying);

        sound.SetEanbleBGM(true, true);
        Assert.Equal("tower_bgm", Music(sound).clip.name);
        Assert.True(Music(sound).isPlaying);
    }

    [Fact]
    public void UnsentResultIsKeptEncryptedAndSentAgain()
    {
        StartScene();
        string json = "{\"stageNum\":\"3\",\"score\":\"1234\"}";
        GameResultTemporaryStorage.SaveResultData(json);
        string stored = PlayerPrefs.GetString("RecentResult");
        Assert.DoesNotContain("score", stored);
        using (SimpleAes aes = new SimpleAes())
        {
            Assert.Equal(json, aes.Decrypt(stored));
        }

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
