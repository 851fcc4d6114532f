/*
 * Fills one tier row of the level list: its wave range, its tier badge, and up to four unlock
 * icons centred in a row. It also plays the badge fly-in once the tier is reached. Init must run
 * first, since it sets the badge sprites and grey state that FlyingAniProc later changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelItem : MonoBehaviour
{
    [SerializeField] public UILabel _wave;
    [SerializeField] public UISprite _ForeLine;
    [SerializeField] public UISprite _badge;
    [SerializeField] public UISprite _flyingBadge;
    private Animation _flyingAni;
    [SerializeField] public UILabel _level;
    [SerializeField] public Transform[] _photosTr;
    [SerializeField] public UISprite[] _back;
    [SerializeField] public UISprite[] _photos;
    [SerializeField] public UISprite[] _properties;
    [SerializeField] public UILabel _unlockLabel;

    /// <summary>
    /// Unlock entries for this row's wave group, replaced on each Init.
    /// </summary>
    private List<LEVEL_DATA> data = new List<LEVEL_DATA>();

    /// <summary>
    /// Assigned to property icons of entries that have no property.
    /// </summary>
    private string _noProperty = string.Empty;
    /// <summary>
    /// Indexed by the entry's _type cast to int.
    /// </summary>
    private readonly string[] _propertyNames = { "attack1_icon", "attack2_icon" };
    private readonly string[] _foreLineNames = { "leveleffect2", "leveleffect3" };

    /// <summary>
    /// Icon layout presets: x positions 140 apart, centred on 0, on a shared y of -226; one preset
    /// is used for each icon count from 1 to 4.
    /// </summary>
    private Vector3 _one = new Vector3(0, -226, 0);

    private Vector3[] _two = new[]
    {
        new Vector3(-70, -226, 0),
        new Vector3(70, -226, 0)
    };

    private Vector3[] _three =
    {
        new Vector3(-140, -226, 0),
        new Vector3(0, -226, 0),
        new Vector3(140, -226, 0)
    };

    private Vector3[] _four =
    {
        new Vector3(-210, -226, 0),
        new Vector3(-70, -226, 0),
        new Vector3(70, -226, 0),
        new Vector3(210, -226, 0)
    };

    public int _currentTier;
    private Action<bool> _action;

    private void Awake()
    {
        _flyingAni = _flyingBadge.GetComponent<Animation>();
    }

    public void Init(int wave)
    {
        data.Clear();
        // Row index wave is zero-based; tier numbers start at 1.
        _currentTier = wave + 1;

        // Each tier covers five waves: wave 0 gives "WAVE 1 ~ WAVE 5" and wave 2 gives "WAVE 11 ~
        // WAVE 15".
        _wave.text = string.Format("WAVE {0} ~ WAVE {1}", wave * 5 + 1, wave * 5 + 5);

        // Both badges share a two-digit tier sprite name, e.g. tier 3 gives "tier03".
        _flyingBadge.spriteName = _badge.spriteName = String.Format("tier{0:00}", _currentTier);
        _level.text = string.Format("TIER {0}", _currentTier);
        // The badge is greyed while the tier is above the player's current tier.
        if (_currentTier > SingletonMonoBehaviour<GameManager>.Instance._playData._tier)
            _badge.GrayScale(true);
        else
            _badge.GrayScale(false);

        // The tier the player has reached, and every tier below it, gets the second fore-line
        // sprite.
        if (SingletonMonoBehaviour<GameManager>.Instance._playData._tier >= _currentTier)
            _ForeLine.spriteName = _foreLineNames[1];
        else
            _ForeLine.spriteName = _foreLineNames[0];

        data = SingletonMonoBehaviour<GameManager>.Instance.GetLevelData(wave, LEVEL_DATA_KIND.ALL);

        int max = data.Count;

        bool active = false;

        // All four slots are shown or hidden, so slots left over from a larger earlier Init are
        // hidden again.
        for (int i = 0; i < 4; ++i)
        {
            active = i < max;
            _back[i].enabled = active;
            _photos[i].enabled = active;
            _properties[i].enabled = active;
        }

        // With zero icons the positions are left alone, since every slot is hidden anyway.
        switch (max)
        {
            case 0:
                break;
            case 1:
                _photosTr[0].localPosition = _one;
                break;
            case 2:
                for (int i = 0; i < _two.Length; ++i)
                    _photosTr[i].localPosition = _two[i];
                break;
            case 3:
                for (int i = 0; i < _three.Length; ++i)
                    _photosTr[i].localPosition = _three[i];
                break;
            case 4:
                for (int i = 0; i < _four.Length; ++i)
                    _photosTr[i].localPosition = _four[i];
                break;
        }

        for (int i = 0; i < max; ++i)
        {
            _photos[i].spriteName = data[i]._photoName;

            if (data[i]._hasProperty)
                _properties[i].spriteName = _propertyNames[(int)data[i]._type];
            else
                _properties[i].spriteName = _noProperty;
        }

        // The unlock caption only shows when there is at least one icon.
        if (max == 0)
            _unlockLabel.enabled = false;
        else
            _unlockLabel.enabled = true;
    }

    /// <summary>
    /// Stores the callback for FlyingAniProc and starts it by name.
    /// </summary>
    public void FlyingAnimation(Action<bool> action)
    {
        _action = action;
        StartCoroutine("FlyingAniProc");
    }

    /// <summary>
    /// Waits 0.83 seconds of frame time, then plays the tier-up sound, removes the grey, and calls
    /// the callback with true. This happens before the animation has ended; the flying badge is
    /// hidden only after the animation stops.
    /// </summary>
    private IEnumerator FlyingAniProc()
    {
        _flyingBadge.enabled = true;
        float lenth = 0.83f;
        _flyingAni.Play();
        float fs = 0;
        while (fs < lenth)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.TIER_UP);
        _badge.GrayScale(false);
        _action(true);
        while (_flyingAni.isPlaying)
        {
            yield return null;
        }

        _flyingBadge.enabled = false;
    }
}
