using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

/// <summary>
/// Plays the game's sounds by file name (the *SoundFileName constants). Effects each get their
/// own AudioSource, so one name can be stopped or paused on its own. Background music keeps a
/// history: PlayBGM puts a track on top, RestoreBGM drops the top and plays the one under it, so a
/// screen with its own music gives back the music of the screen it was opened over. The sound and
/// music switches are kept in PlayerPrefs.
/// </summary>
public class SoundManager : SingletonGameobject<SoundManager>
{
    private const string PREF_SE = "SoundEffectEnable";
    private const string PREF_BGM = "BGMEnable";
    private const string COLLABO_BGM_PREFIX = "bgm_collabo_";
    private const string INGAME_BGM = "bgm_ingame";

    private bool enableSE = true;
    private bool enableBGM = true;
    private AudioSource bgmSource;
    private AudioSource clipSource;
    private string currentBGM;
    private bool bgmPaused;
    private List<string> bgmHistory = new List<string>();
    private Dictionary<string, AudioSource> soundPool = new Dictionary<string, AudioSource>();

    private void Awake()
    {
        _dontDestroyOnLoad();
        enableSE = PlayerPrefs.GetInt(PREF_SE, 1) == 1;
        enableBGM = PlayerPrefs.GetInt(PREF_BGM, 1) == 1;
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.loop = true;
        clipSource = gameObject.AddComponent<AudioSource>();
    }

    #region settings
    public bool isEnableSE()
    {
        return enableSE;
    }

    public bool isEnableBGM()
    {
        return enableBGM;
    }

    /// <summary>
    /// Turning effects off stops every effect that is sounding.
    /// </summary>
    public void SetEanbleSE(bool enable)
    {
        enableSE = enable;
        PlayerPrefs.SetInt(PREF_SE, enable ? 1 : 0);
        PlayerPrefs.Save();

        if (!enable)
        {
            foreach (AudioSource source in soundPool.Values)
                source.Stop();
            clipSource.Stop();
        }
    }

    /// <summary>
    /// Turning music off stops it. Turning it on starts the current track at once when playNow
    /// is set; otherwise (a paused game) it starts with the next ResumeBGM or PlayBGM.
    /// </summary>
    public void SetEanbleBGM(bool enable, bool playNow)
    {
        enableBGM = enable;
        PlayerPrefs.SetInt(PREF_BGM, enable ? 1 : 0);
        PlayerPrefs.Save();

        if (!enable)
        {
            bgmSource.Stop();
        }
        else if (playNow && bgmHistory.Count > 0)
        {
            bgmPaused = false;
            StartBGM(bgmHistory[bgmHistory.Count - 1]);
        }
    }
    #endregion

    #region effects
    public void PlaySound(string soundName, bool loop = false)
    {
        if (!enableSE || string.IsNullOrEmpty(soundName))
            return;

        AudioSource source = GetSoundSource(soundName);
        if (source == null)
            return;
        source.loop = loop;
        source.Play();
    }

    /// <summary>
    /// Makes the AudioSource of a sound ahead of its first PlaySound.
    /// </summary>
    public void AddSoundAudioPool(string soundName)
    {
        GetSoundSource(soundName);
    }

    public void StopSound(string soundName)
    {
        AudioSource source;
        if (soundPool.TryGetValue(soundName, out source))
            source.Stop();
    }

    public void PauseSound(string soundName)
    {
        AudioSource source;
        if (soundPool.TryGetValue(soundName, out source) && source.isPlaying)
            source.Pause();
    }

    /// <summary>
    /// Plays a clip that a scene object holds itself, as a sound effect.
    /// </summary>
    public void PlayAudioClip(AudioClip clip, float volume, float pitch, bool loop)
    {
        if (!enableSE || clip == null)
            return;

        clipSource.clip = clip;
        clipSource.volume = volume;
        clipSource.pitch = pitch;
        clipSource.loop = loop;
        clipSource.Play();
    }

    private AudioSource GetSoundSource(string soundName)
    {
        AudioSource source;
        if (soundPool.TryGetValue(soundName, out source))
            return source;

        AudioClip clip = LoadClip(soundName);
        if (clip == null)
            return null;

        source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        soundPool.Add(soundName, source);
        return source;
    }
    #endregion

    #region background music
    /// <summary>
    /// Puts the track on top of the music history (unless it is already there) and plays it.
    /// </summary>
    public void PlayBGM(string bgmName)
    {
        if (string.IsNullOrEmpty(bgmName))
            return;

        if (bgmHistory.Count == 0 || bgmHistory[bgmHistory.Count - 1] != bgmName)
            bgmHistory.Add(bgmName);

        bgmPaused = false;
        if (currentBGM == bgmName && bgmSource.isPlaying)
            return;
        StartBGM(bgmName);
    }

    /// <summary>
    /// The music of the play screen; the grand prix has its own.
    /// </summary>
    public void PlayIngameBGM()
    {
        PlayBGM(ZenleTiaUtils.IsGrandPrixIngame() ? GrandPrixIngameSoundFileName.BGM : INGAME_BGM);
    }

    /// <summary>
    /// Drops the top of the history and plays the track under it; with none left the music stops.
    /// </summary>
    public void RestoreBGM()
    {
        if (bgmHistory.Count > 0)
            bgmHistory.RemoveAt(bgmHistory.Count - 1);

        bgmPaused = false;
        if (bgmHistory.Count > 0)
        {
            StartBGM(bgmHistory[bgmHistory.Count - 1]);
        }
        else
        {
            bgmSource.Stop();
            currentBGM = null;
        }
    }

    /// <summary>
    /// Stops the music and takes its track off the top of the history.
    /// </summary>
    public void StopBgmWithRemoveHistory()
    {
        bgmSource.Stop();
        currentBGM = null;
        if (bgmHistory.Count > 0)
            bgmHistory.RemoveAt(bgmHistory.Count - 1);
    }

    public void ClearBgmHistory()
    {
        bgmHistory.Clear();
    }

    public void PauseBGM()
    {
        bgmPaused = true;
        if (bgmSource.isPlaying)
            bgmSource.Pause();
    }

    /// <summary>
    /// Continues the paused track; if the music was switched on meanwhile, starts it.
    /// </summary>
    public void ResumeBGM()
    {
        if (!bgmPaused)
            return;
        bgmPaused = false;
        if (!enableBGM || bgmHistory.Count == 0)
            return;

        string top = bgmHistory[bgmHistory.Count - 1];
        if (currentBGM == top && bgmSource.clip != null)
            bgmSource.Play();
        else
            StartBGM(top);
    }

    private void StartBGM(string bgmName)
    {
        bgmSource.Stop();
        currentBGM = bgmName;
        bgmSource.clip = LoadClip(bgmName);
        if (enableBGM && bgmSource.clip != null)
            bgmSource.Play();
    }
    #endregion

    private AudioClip LoadClip(string soundName)
    {
        string bundleName = soundName.StartsWith(COLLABO_BGM_PREFIX) ? "collabo" : Constant.ASSET_BUNDLE_NAME_SOUND;
        AudioClip clip = AssetBundleManager.instance.LoadFrom<AudioClip>(bundleName, soundName, false);
        if (clip == null)
            TLog.LogWarning("SoundManager> sound not found: ", soundName);
        return clip;
    }
}
