/*
 * Plays background music and effect clips through two AudioSources that Awake adds to this object.
 * Each clip is loaded from Resources on first use and cached in an array indexed by its enum
 * value. ApplyVolume works out the output volume from two inputs: the on/off flags and a per-mixer
 * volume array that PlayBGM resets and the fade coroutine animates. Start applies the saved on/off
 * settings from GameManager, so GameManager must exist by then. Only one fade runs at a time,
 * because a new fade or new music stops the previous one.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 사운드 관리 : 배경음(BGMCLIP), 효과음(AUDIOCLIP), 배경음/효과음 on/off, 믹서 볼륨 페이드
/// 클립은 Resources/Sound/BGM, Resources/Sound/Effect 에서 enum 이름으로 읽음
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    public AudioSource _bgmSource;          //배경음 소스
    public AudioSource _effectSource;       //기본 효과음 소스 (UI)

    public bool _isBgm { get; private set; }
    public bool _isEffect { get; private set; }

    /// <summary>
    /// The arrays are sized by the enum counts, so each enum value has one slot, and a null slot
    /// means the clip is not loaded yet.
    /// </summary>
    private AudioClip[] _bgmClips = new AudioClip[System.Enum.GetValues(typeof(BGMCLIP)).Length];
    private AudioClip[] _effectClips = new AudioClip[System.Enum.GetValues(typeof(AUDIOCLIP)).Length];
    /// <summary>
    /// This array is indexed by AUDIOMIXER cast to int and has two slots, so the mixer values used
    /// must be 0 or 1.
    /// </summary>
    private float[] _volumes = new float[] { 1f, 1f };     //AUDIOMIXER 별 볼륨
    /// <summary>
    /// Holds the running fade so that a later fade or PlayBGM can stop it.
    /// </summary>
    private IEnumerator _volumeProc;

    protected override void Awake()
    {
        base.Awake();
        _isBgm = _isEffect = true;
        _bgmSource = gameObject.AddComponent<AudioSource>();
        _bgmSource.loop = true;
        _effectSource = gameObject.AddComponent<AudioSource>();
    }

    //저장된 설정 적용 (EncryptedPlayerPrefs "BGM" / "Effect")
    private void Start()
    {
        SwitchBgm(GameManager.Instance.isBgm);
        SwitchEffect(GameManager.Instance.isEffect);
    }

    #region 클립
    private AudioClip GetClip(BGMCLIP clip)
    {
        // If Resources.Load finds nothing, the slot stays null and the load is tried again on the
        // next call.
        if (null == _bgmClips[(int)clip])
        {
            _bgmClips[(int)clip] = Resources.Load<AudioClip>("Sound/BGM/" + clip);
        }
        return _bgmClips[(int)clip];
    }

    private AudioClip GetClip(AUDIOCLIP clip)
    {
        if (null == _effectClips[(int)clip])
        {
            _effectClips[(int)clip] = Resources.Load<AudioClip>("Sound/Effect/" + clip);
        }
        return _effectClips[(int)clip];
    }
    #endregion

    #region 배경음
    public void PlayBGM(BGMCLIP clip, bool isLoop = true)
    {
        if (null != _volumeProc)
        {
            StopCoroutine(_volumeProc);
            _volumeProc = null;
        }
        // Without this reset, music started after a fade-out to 0 would stay silent.
        _volumes[(int)AUDIOMIXER.BGM] = 1f;
        ApplyVolume();
        _bgmSource.clip = GetClip(clip);
        _bgmSource.loop = isLoop;
        _bgmSource.Play();
    }

    public void SwitchBgm(bool on)
    {
        _isBgm = on;
        ApplyVolume();
    }

    //믹서 볼륨 페이드 (fadeIn : 0 -> 1, 아니면 현재 -> 0), 시간정지 중에도 진행
    public void VolumeControlLerp(AUDIOMIXER mixer, float time, bool fadeIn)
    {
        if (null != _volumeProc)
        {
            StopCoroutine(_volumeProc);
        }
        _volumeProc = VolumeLerpProc((int)mixer, time, fadeIn);
        StartCoroutine(_volumeProc);
    }

    private IEnumerator VolumeLerpProc(int mixer, float time, bool fadeIn)
    {
        float from = fadeIn ? 0f : _volumes[mixer];
        float to = fadeIn ? 1f : 0f;
        // Uses unscaled time, so the fade still advances when Time.timeScale is 0. Example: with
        // time 2, fadeIn false and a start volume of 0.8, the volume is 0.4 after one second. With
        // time 0 the loop is skipped.
        for (float fs = 0f; fs < time; fs += Time.unscaledDeltaTime)
        {
            _volumes[mixer] = Mathf.Lerp(from, to, fs / time);
            ApplyVolume();
            yield return null;
        }
        // Sets the exact target, because the last loop step stops short of the full time.
        _volumes[mixer] = to;
        ApplyVolume();
        _volumeProc = null;
    }

    private void ApplyVolume()
    {
        // A switched-off channel is muted through its volume, not stopped, so music keeps playing
        // silently and is heard again when switched back on.
        _bgmSource.volume = _isBgm ? _volumes[(int)AUDIOMIXER.BGM] : 0f;
        _effectSource.volume = _isEffect ? _volumes[(int)AUDIOMIXER.EFFECT] : 0f;
    }
    #endregion

    #region 효과음
    public void SwitchEffect(bool on)
    {
        _isEffect = on;
        ApplyVolume();
    }

    //한번 재생, 클립 길이 반환
    public float PlayOneshot(AUDIOMIXERGROUP group, AudioSource source, AUDIOCLIP clip)
    {
        AudioClip audioClip = GetClip(clip);
        // BGM_MASTER checks the BGM flag and any other group checks the effect flag. A muted
        // channel plays nothing but still returns the clip length.
        if (group == AUDIOMIXERGROUP.BGM_MASTER ? _isBgm : _isEffect)
        {
            source.PlayOneShot(audioClip);
        }
        return audioClip.length;
    }

    public float PlayOneShotDefaultSource(AUDIOMIXERGROUP group, AUDIOCLIP clip)
    {
        return PlayOneshot(group, _effectSource, clip);
    }

    public void PlayLoop(AUDIOMIXERGROUP group, AudioSource source, AUDIOCLIP clip)
    {
        source.clip = GetClip(clip);
        source.loop = true;
        // When the channel is off, the clip and loop flag are still set but playback is not
        // started.
        if (group == AUDIOMIXERGROUP.BGM_MASTER ? _isBgm : _isEffect)
        {
            source.Play();
        }
    }

    public void StopLoop(AudioSource source)
    {
        source.loop = false;
        source.Stop();
    }
    #endregion
}
