using System.Collections;
using System.Collections.Generic;
using AUDIO;
using CALBETEC;
using COMDATA;
using Common;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Plays the BGM and the sound effects listed in GameManager's audio master, on AudioSources of
/// its own: one for the BGM and one per SE channel. Volumes come from the option data.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    /// <summary>
    /// Vibration patterns, named as the keys of the VibrationSetting asset.
    /// </summary>
    public enum EVIBERATION
    {
        SUPER_LOW,
    }

    private AudioSource _bgmSource;
    private readonly List<AudioSource> _seSources = new List<AudioSource>();

    private EBGM _currentBGM = EBGM.NONE;

    // Cut-scene multipliers on top of the option volume; InitBGMVolume brings them back to 1.
    private float _bgmVolumeCut = 1f;
    private float _bgmPitchCut = 1f;
    private Coroutine _initVolume;

    private ESE _cancelSE = ESE.NONE;
    private int _cancelFrame = -1;

    /// <summary>
    /// The last looping BGM started, kept to be resumed after jingles and cut scenes.
    /// </summary>
    public EBGM EBGM_backup { get; private set; } = EBGM.NONE;

    private void Awake()
    {
        _bgmSource = gameObject.AddComponent<AudioSource>();
        _bgmSource.playOnAwake = false;
        _bgmSource.loop = true;
    }

    private Audio AudioData => SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO;

    private OptionData Option => SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData;

    //==================== BGM ====================

    /// <summary>
    /// Plays a BGM; with once it plays a single time (jingles) and is not kept as the backup.
    /// The same looping BGM already playing goes on without a restart. NONE stops the BGM.
    /// </summary>
    public void PlayBGM(EBGM bgm, bool once = false)
    {
        if (bgm == EBGM.NONE)
        {
            StopBGM();
            return;
        }

        if (!once && bgm == _currentBGM && _bgmSource.loop && _bgmSource.isPlaying)
        {
            EBGM_backup = bgm;
            return;
        }

        var entry = AudioData.AUDIO_BGM_CLIPs.Find(c => c.ID == bgm);
        if (entry == null || entry.CLIP == null)
        {
            Debug.LogWarning("BGM not found: " + bgm);
            return;
        }

        _bgmSource.Stop();
        _bgmSource.clip = entry.CLIP;
        _bgmSource.loop = !once;
        _bgmSource.pitch = _bgmPitchCut;
        _bgmSource.volume = Option.BgmVolume * _bgmVolumeCut;
        _bgmSource.Play();

        _currentBGM = bgm;
        if (!once)
        {
            EBGM_backup = bgm;
        }
    }

    /// <summary>
    /// Plays the BGM set for a screen, or backUp instead when one is given. A screen with no BGM
    /// set leaves the music as it is.
    /// </summary>
    public void PlayBGM(ESCREEN screen, EBGM backUp = EBGM.NONE)
    {
        var bgm = backUp;
        if (bgm == EBGM.NONE)
        {
            var screenBGM = AudioData.ScreenBGMs.Find(s => s.SCREEN == screen);
            if (screenBGM == null)
            {
                return;
            }
            bgm = screenBGM.BGM;
        }
        PlayBGM(bgm);
    }

    /// <summary>
    /// The opening: the guild theme from its start, at plain volume and pitch.
    /// </summary>
    public void PlayOP()
    {
        StopInitVolume();
        _bgmVolumeCut = 1f;
        _bgmPitchCut = 1f;
        StopBGM();
        PlayBGM(EBGM.GUILD);
    }

    public void StopBGM()
    {
        _bgmSource.Stop();
        _currentBGM = EBGM.NONE;
    }

    /// <summary>
    /// Drops the BGM clip, so nothing can resume it.
    /// </summary>
    public void ClearBGMClip()
    {
        _bgmSource.Stop();
        _bgmSource.clip = null;
        _currentBGM = EBGM.NONE;
    }

    /// <summary>
    /// Applies a new option BGM volume (0 to 1) to the music now playing.
    /// </summary>
    public void SetBGMVolume(float volume)
    {
        _bgmSource.volume = volume * _bgmVolumeCut;
    }

    /// <summary>
    /// Cut-scene volume multiplier (0 to 1), kept until InitBGMVolume.
    /// </summary>
    public void SetBGMVolumeCut(float volume)
    {
        StopInitVolume();
        _bgmVolumeCut = volume;
        _bgmSource.volume = Option.BgmVolume * _bgmVolumeCut;
    }

    /// <summary>
    /// Cut-scene pitch, kept until InitBGMVolume.
    /// </summary>
    public void SetBGMPitchCut(float pitch)
    {
        StopInitVolume();
        _bgmPitchCut = pitch;
        _bgmSource.pitch = pitch;
    }

    /// <summary>
    /// Brings the cut-scene volume and pitch back to normal over duration seconds.
    /// </summary>
    public void InitBGMVolume(float duration)
    {
        StopInitVolume();
        _initVolume = StartCoroutine(CoInitBGMVolume(duration));
    }

    private IEnumerator CoInitBGMVolume(float duration)
    {
        float startVolume = _bgmVolumeCut;
        float startPitch = _bgmPitchCut;
        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / duration);
            _bgmVolumeCut = Mathf.Lerp(startVolume, 1f, t);
            _bgmPitchCut = Mathf.Lerp(startPitch, 1f, t);
            _bgmSource.volume = Option.BgmVolume * _bgmVolumeCut;
            _bgmSource.pitch = _bgmPitchCut;
            yield return null;
        }
        _bgmVolumeCut = 1f;
        _bgmPitchCut = 1f;
        _bgmSource.volume = Option.BgmVolume;
        _bgmSource.pitch = 1f;
        _initVolume = null;
    }

    private void StopInitVolume()
    {
        if (_initVolume != null)
        {
            StopCoroutine(_initVolume);
            _initVolume = null;
        }
    }

    //==================== SE ====================

    /// <summary>
    /// Plays a sound effect on a channel, volume scaling the option SE volume; vibe adds a light
    /// pad vibration. An SE cancelled with SetCancelSE in this frame is skipped once.
    /// </summary>
    public void PlaySE(ESE se, bool vibe = false, int channel = 0, float volume = 1f)
    {
        if (_cancelSE == se && _cancelFrame == Time.frameCount)
        {
            _cancelSE = ESE.NONE;
            return;
        }

        var entry = AudioData.AUDIO_SE_CLIPs.Find(c => c.ID == se);
        if (entry != null && entry.CLIP != null)
        {
            var source = GetSESource(channel);
            source.volume = Option.SeVolume;
            source.PlayOneShot(entry.CLIP, volume);
        }

        if (vibe)
        {
            SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration(EVIBERATION.SUPER_LOW.ToString()).Forget();
        }
    }

    public void PlaySE(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
        {
            return;
        }
        var source = GetSESource(0);
        source.volume = Option.SeVolume;
        source.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Applies a new option SE volume (0 to 1) to the sound effects now playing.
    /// </summary>
    public void SetSEVolume(float volume)
    {
        foreach (var source in _seSources)
        {
            source.volume = volume;
        }
    }

    public void StopSE()
    {
        foreach (var source in _seSources)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// The next PlaySE of se in this frame is skipped, e.g. the select sound of a button that is
    /// selected by code.
    /// </summary>
    public void SetCancelSE(ESE se)
    {
        _cancelSE = se;
        _cancelFrame = Time.frameCount;
    }

    private AudioSource GetSESource(int channel)
    {
        while (_seSources.Count <= channel)
        {
            var source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            _seSources.Add(source);
        }
        return _seSources[channel];
    }

    //==================== Vibration ====================

    /// <summary>
    /// Vibrates the pad at power for duration seconds, e.g. along with a camera shake.
    /// </summary>
    public void TaskVibe(float duration, float power)
    {
        SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration(power, duration).Forget();
    }
}
