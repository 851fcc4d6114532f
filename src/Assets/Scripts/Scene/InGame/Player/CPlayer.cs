/*
 * Drives the in-game player: builds its stats from character, level and weapon tables, puts a
 * display-only copy of the weapon in the player's hand, and keeps the hit points that the UI, the
 * house and the stage read and change. Awake must run before Init, since it caches the material,
 * audio source and heal particles that later calls use. Init fills the properties through
 * SetProperty and then finds the animated child. Damage, healing and revival go through SetDamage,
 * AddHp and InitHp, and each pushes the new value to the UI. A shot plays the attack clip, then
 * ReturnToIdle and BallScale hide the held weapon and pop it back in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class CPlayer : MonoBehaviour
{
    /// <summary>
    /// Shared by every method that builds a column name or query; each use first sets Length to 0,
    /// so text never carries over from an earlier call.
    /// </summary>
    StringBuilder _sb = new StringBuilder();

    public Transform _transform
    {
        get;
        private set;
    }

    GameObject _gameobject = null;
    Animation _animation = null;
    AudioSource _audioSource = null;

    /// <summary>
    /// Index 0 is the resting clip and index 1 plays on each shot; SetAnimationSpeed walks this
    /// array up to the Animation's clip count.
    /// </summary>
    string[] _animationName = { "idle", "attack" };
    /// <summary>
    /// Name of the clip SetAnimation last started; asking for the same clip again neither restarts
    /// it nor reports its length.
    /// </summary>
    string _preClipName = string.Empty;
    public Transform _ballPosition = null;
    public Renderer _renderer = null;
    /// <summary>
    /// The held weapon copy and its components, all taken from the instantiated weapon prefab in
    /// Init.
    /// </summary>
    PlayerHandleWeapon _catchBall = null;
    Transform _catchBallTr = null;
    ParticleSystem _fullChargeParticle = null;
    GameObject _fullChargeObj = null;

    public PLAYER_PROPERTY GetPlayerProperty
    {
        get
        {
            return _property;
        }
    }
    PLAYER_PROPERTY _property;

    public BALL_PROPERTY GetBallProperty
    {
        get
        {
            return _weaponProperty;
        }
    }
    BALL_PROPERTY _weaponProperty;

    public float _hp
    {
        get;
        private set;
    }
    public float _fullHp
    {
        get;
        private set;
    }
    public float HpPercent
    {
        get
        {
            return _hp / _fullHp;
        }
    }

    public bool _isDeath
    {
        get;
        private set;
    }
    public float _chargingSpeed
    {
        get;
        private set;
    }

    /// <summary>
    /// Running heal coroutine, kept so AddHp can stop it before restarting; the coroutine clears it
    /// when it ends.
    /// </summary>
    IEnumerator _hpAddEffectProc = null;
    ParticleSystem _addHpParticle = null;
    ParticleSystem _topHpParticle = null;

    void Awake()
    {
        _gameobject = gameObject;
        _transform = _gameobject.transform;
        _audioSource = _transform.GetComponent<AudioSource>();
        // GameObject.Find returns null when the path is missing from the scene, so GetComponent
        // here would throw.
        _addHpParticle = GameObject.Find("Particles/houseHeal").GetComponent<ParticleSystem>();
        _topHpParticle = GameObject.Find("Particles/houseHealTop").GetComponent<ParticleSystem>();
        // Renderer.material gives this renderer its own material instance, so color changes tint
        // only this player.
        _material = _renderer.material;
        // Cached property ID so SetColor avoids a string lookup on each call.
        _colorProperty = Shader.PropertyToID("_Color");
    }

    public void Init(List<Hashtable> characterData)
    {
        // Must come first: the weapon prefab name and pool name used below are filled by
        // SetProperty.
        SetProperty(characterData);
        _sb.Length = 0;
        string column = _sb.Append("prefab").ToString();
        // The character row's prefab column names the direct child that carries the Animation
        // component.
        _animation = _transform.FindChild(characterData[0][column].ToString()).GetComponent<Animation>();
        SetAnimation(_animationName[0]);
        
        _sb.Length = 0;
        GameObject objBall = Resources.Load<GameObject>(_sb.AppendFormat("Prefab/ObjectPool/{0}", _weaponProperty._prefabName).ToString());
        GameObject instBall = GameObject.Instantiate<GameObject>(objBall);
        _catchBallTr = instBall.transform;
        _catchBallTr.parent = _ballPosition;
        _catchBallTr.localPosition = Vector3.zero;
        // Physics, sound and trails are stripped so the copy stays a static visual under
        // _ballPosition; Destroy is deferred to the end of the frame, so CWeapon can still be read
        // below.
        GameObject.Destroy(instBall.GetComponent<Rigidbody>());
        GameObject.Destroy(instBall.GetComponent<AudioSource>());
        TrailRenderer[] trails = instBall.GetComponent<CWeapon>()._trail;
        for (int i = 0; i < trails.Length; i++)
        {
            GameObject.Destroy(trails[i]);
        }
        _catchBall = _catchBallTr.gameObject.AddComponent<PlayerHandleWeapon>();

        _sb.Length = 0;
        // Fire jars hand their fire child particle to the held copy; every other weapon passes
        // null.
        if (_weaponProperty._poolName == POOL_NAME.FIRE_JAR)
        {
            _catchBall.Init(instBall.GetComponent<CWeapon>()._renderer, _catchBallTr.FindChild(_sb.Append("fire").ToString()).GetComponent<ParticleSystem>());
        }
        else
        {
            _catchBall.Init(instBall.GetComponent<CWeapon>()._renderer, null);
        }

        // Read before CWeapon is destroyed below; the particle's object itself stays on the copy.
        _fullChargeParticle = instBall.GetComponent<CWeapon>()._fullChargeParticle;
        _fullChargeObj = _fullChargeParticle.gameObject;

        GameObject.Destroy(instBall.GetComponent<CWeapon>());
        instBall.SetActive(true);
        // Sets every clip to speed 1 and applies the base color.
        SetAnimationSpeed(1f, false);

        // set particle position
        Vector3 viewPos =  SingletonMonoBehaviour<IngameUIManager>.Instance._uiCamera.WorldToViewportPoint(SingletonMonoBehaviour<IngameUIManager>.Instance._topParticlePos.transform.position);
        viewPos = SingletonMonoBehaviour<StageManager>.Instance._particleCamera.ViewportToWorldPoint(viewPos);
        viewPos.z = 0;
        _topHpParticle.transform.position = viewPos;
    }

    void SetProperty(List<Hashtable> characterData)
    {
        _property = new PLAYER_PROPERTY();
        _sb.Length = 0;
        string column = _sb.Append("name").ToString();
        _property._name = characterData[0][column].ToString();
        _sb.Length = 0;
        column = _sb.Append("id").ToString();
        // This id both filters the level query and keys _ownCharacterId.
        _property._id = System.Convert.ToInt32(characterData[0][column].ToString());
        _sb.Length = 0;
        List<Hashtable> levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat(
            "select * from piglevel WHERE id = '{0}' orderby level", _property._id).ToString());
        // Owned levels are 1-based and pick row level-1 of the level query, e.g. level 3 reads the
        // third row; an id missing from the dictionary throws.
        _property._level = SingletonMonoBehaviour<GameManager>.Instance._playData._ownCharacterId[_property._id];
        // Table percentages become fractions: a value of 20 becomes 0.2.
        _property._addHpPercent = GameManager.CultureNumeric(levelData[_property._level - 1]["hp"].ToString()) * 0.01f;
        _property._addAtkPercent = GameManager.CultureNumeric(levelData[_property._level - 1]["atk"].ToString()) * 0.01f;
        _chargingSpeed = GameManager.CultureNumeric(characterData[0]["charging"].ToString());

        string query = string.Format("select * from weapon where id = {0}", SingletonMonoBehaviour<GameManager>.Instance._playData._weaponId);
        List<Hashtable> weaponData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(query);
        _weaponProperty = new BALL_PROPERTY();
        // With no weapon row, _weaponProperty keeps its default field values.
        if (weaponData.Count > 0)
        {
            _sb.Length = 0;
            column = _sb.Append("id").ToString();
            _weaponProperty._id = System.Convert.ToInt32(weaponData[0][column].ToString());
            _weaponProperty._level = SingletonMonoBehaviour<GameManager>.Instance._playData._ownWeaponId[_weaponProperty._id];
            _sb.Length = 0;
            levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from weaponlevel WHERE id = '{0}' orderby level", _weaponProperty._id).ToString());
            
            _sb.Length = 0;
            _weaponProperty._atk = GameManager.CultureNumeric(levelData[_weaponProperty._level - 1][(_sb.Append("atk").ToString())].ToString());
            // The bonus is rounded up: atk 10 with 0.25 adds CeilToInt(2.5) = 3, giving 13.
            _weaponProperty._atk += Mathf.CeilToInt(_weaponProperty._atk * _property._addAtkPercent);
            _weaponProperty._atkKind = (BALL_ATK_KIND)System.Convert.ToInt32(weaponData[0]["type"].ToString());
            _weaponProperty._delay = GameManager.CultureNumeric(weaponData[0]["delay"].ToString());
            // The weapon id is cast straight to the pool enum, so the enum values have to match
            // the weapon ids.
            _weaponProperty._poolName = (POOL_NAME)SingletonMonoBehaviour<GameManager>.Instance._playData._weaponId;
            _weaponProperty._prefabName = weaponData[0]["prefab"].ToString();
            _weaponProperty._scale = GameManager.CultureNumeric(weaponData[0]["scale"].ToString());
            _weaponProperty._speed = GameManager.CultureNumeric(weaponData[0]["speed"].ToString());
            _weaponProperty._range = GameManager.CultureNumeric(weaponData[0]["range"].ToString());
        }
        // Player HP is the house's base HP plus a rounded-up bonus: 100 with 0.25 gives 125, used
        // as both full and current HP.
        float hp = SingletonMonoBehaviour<StageManager>.Instance._house.GetProperty._hp +
            Mathf.CeilToInt(SingletonMonoBehaviour<StageManager>.Instance._house.GetProperty._hp * _property._addHpPercent);
        _fullHp = _hp = hp;
        SingletonMonoBehaviour<IngameUIManager>.Instance.SetHp(_hp, HpPercent);

        // The weapon range sets the scale of the touch destination marker.
        SingletonMonoBehaviour<TouchManager>.Instance.SetDestPointScale(_weaponProperty._range);
    }

    /// <summary>
    /// Applies value to every clip and stores it in _bossIceSkillSpeed; with effectShow it spawns a
    /// pooled BOSS_ICE effect on the player and tints it, otherwise it restores the base color.
    /// </summary>
    public void SetAnimationSpeed(float value, bool effectShow = false)
    {
        for (int i = 0; i < _animation.GetClipCount(); i++)
        {
            _animation[_animationName[i]].speed = value;
        }
        _bossIceSkillSpeed = value;
        if (effectShow)
        {
            CObject iceEffect = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BOSS_ICE);
            iceEffect.InitBossSkill(_transform, true);
            _material.SetColor(_colorProperty, _iceColor);
        }
        else
        {
            _material.SetColor(_colorProperty, _originalColor);
        }
    }

    public void InitHp()
    {
        // Revives at 30% of full HP, e.g. 200 gives 60, then undoes the death state: live layer
        // back and boss charging loops on again, mirroring the death branch of SetDamage.
        _hp = _fullHp * 0.3f;
        SingletonMonoBehaviour<StageManager>.Instance._house.DamageParticleOn(HpPercent);
        SingletonMonoBehaviour<IngameUIManager>.Instance.SetHp(_hp, HpPercent);
        _isDeath = false;
        _gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._liveLayer;
        foreach (CWolf wolf in SingletonMonoBehaviour<StageManager>.Instance._bossList.Values)
        {
            wolf.CheckBossSkillChargingLoop(true);
        }
    }

    public void AddHp(float addValue)
    {
        // Healing is capped at full HP: 90 plus 20 with a full HP of 100 leaves 100.
        _hp += addValue;
        _hp = Mathf.Min(_hp, _fullHp);
        SingletonMonoBehaviour<StageManager>.Instance._house.DamageParticleOn(HpPercent);
        // Stop then Play restarts the top particle from the beginning even when it is already
        // playing.
        if (_topHpParticle.isPlaying)
        {
            _topHpParticle.Stop();
        }
        _topHpParticle.Play();
        if (null != _hpAddEffectProc)
        {
            StopCoroutine(_hpAddEffectProc);
        }
        _hpAddEffectProc = HpAddEffectProc();
        StartCoroutine(_hpAddEffectProc);
        SingletonMonoBehaviour<IngameUIManager>.Instance.SetHp(_hp, HpPercent);
    }
    IEnumerator HpAddEffectProc()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_CONVICECHILD, _audioSource, AUDIOCLIP.HEAL);
        _addHpParticle.Play();
        float time = 0f;
        // Keeps the heal particle on for about three seconds of scaled game time.
        while (time < 3f)
        {
            time += Time.deltaTime;
            yield return null;
        }
        _addHpParticle.Stop();
        _hpAddEffectProc = null;
    }

    public void SetInstantItemHp(float percent)
    {
        // Scales full HP and refills to it: 200 with 1.5 gives 300 for both.
        _fullHp *= percent;
        _hp = _fullHp;
        SingletonMonoBehaviour<IngameUIManager>.Instance.SetHp(_hp, HpPercent);
    }
    public void SetInstantItemAtk(float percent)
    {
        // Multiplies the current attack, so repeated calls compound.
        _weaponProperty._atk *= percent;
    }
    public void ShotAnimation()
    {
        // The attack clip length sets how long ReturnToIdle waits; when attack is already the
        // current clip, SetAnimation returns 0 and the wait is zero seconds.
        StartCoroutine(ReturnToIdle(SetAnimation(_animationName[1])));
    }

    float SetAnimation(string clipName)
    {
        if (null != _animation && !_preClipName.Equals(clipName))
        {
            _animation.Stop();
            _animation.Play(clipName);
            _preClipName = clipName;
            return _animation.GetClip(clipName).length;
        }
        else
        {
            return 0f;
        }
    }

    IEnumerator ReturnToIdle(float value)
    {
        // The charge particle and the held weapon are hidden while the attack clip plays, then
        // BallScale shows the weapon again.
        _fullChargeObj.SetActive(false);
        _catchBall.Enable(false);
        yield return new WaitForSeconds(value);
        SetAnimation(_animationName[0]);
        StartCoroutine("BallScale");
    }

    IEnumerator BallScale()
    {
        _catchBall.Enable(true);
        float time = 0f;
        float scale = _weaponProperty._scale;
        // The weapon grows to 1.125 times its scale over about 0.2 s, then shrinks back over about
        // 1/6 s; a scale of 2 peaks at 2.25.
        float bigScale = _weaponProperty._scale * 1.125f;
        Vector3 startScale = new Vector3(scale, scale, scale);
        Vector3 descScale = new Vector3(bigScale, bigScale, bigScale);
        while (time < 1f)
        {
            time += Time.deltaTime * 5f;
            _catchBallTr.localScale = Vector3.Lerp(startScale, descScale, time);
            yield return null;
        }
        time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime * 6f;
            _catchBallTr.localScale = Vector3.Lerp(descScale, startScale, time);
            yield return null;
        }
        // Sets the exact starting scale once both loops end.
        _catchBallTr.localScale = startScale;
    }

    public void OnFullChargeParticle()
    {
        _fullChargeObj.SetActive(true);
        _fullChargeParticle.Play();
    }
    public void OffFullChargeParticle()
    {
        // The activeSelf check skips SetActive when the object is already inactive.
        if (_fullChargeObj.activeSelf)
        {
            _fullChargeObj.SetActive(false);
        }
    }

    FieldShieldOn _sheildEffect = null;
    FieldAttackLoop _attackEffect = null;
    /// <summary>
    /// Only one shield effect exists at a time; repeat calls do nothing until OffFieldShield or
    /// death releases it.
    /// </summary>
    public void OnFieldShield()
    {
        if (null != _sheildEffect)
        {
            return;
        }

        _sheildEffect = (FieldShieldOn)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_SHIELD_EFFECT_ON);
        _sheildEffect.InitFieldShieldOn(_transform);
    }
    /// <summary>
    /// The one-shot burst spawns on every call, but the looping effect is created only once.
    /// </summary>
    public void OnFieldAttack()
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_ATTACK_EFFECT_ON).SetPosition(_transform.position);
        if (null != _attackEffect)
        {
            return;
        }
        _attackEffect = (FieldAttackLoop)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_ATTACK_EFFECT_LOOP);
        _attackEffect.InitFieldShieldOn(_transform);
    }
    public void OffFieldAttack()
    {
        if (null != _attackEffect)
        {
            _attackEffect.ObjectOff();
            _attackEffect = null;
        }
    }
    public void OffFieldShield()
    {
        if (null != _sheildEffect)
        {
            _sheildEffect.ObjectOff();
            _sheildEffect = null;
        }
    }

    /// <summary>
    /// Components are written as 0–255 values divided by 255; the first color is opaque white.
    /// </summary>
    static Color _originalColor = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
    static Color _iceColor = new Color(0f / 255f, 118f / 255f, 255f / 255f, 255f / 255f);
    static Color _fireColor = new Color(255f / 255f, 54f / 255f, 92f / 255f, 255f / 255f);

    /// <summary>
    /// Static, so it is shared by every instance; Awake assigns it.
    /// </summary>
    static int _colorProperty = 0;
    Material _material = null;

    protected float _bossIceSkillSpeed = 1f;
    protected CObject _bossFireSkillEffect = null;

    /// <summary>
    /// Returns false when the hit is ignored: under stage invincibility a shield-hit effect shows
    /// instead, and once dead nothing happens. Otherwise it counts the hit for the wave, lowers HP
    /// floored at 0 and updates house, UI and camera.
    /// </summary>
    public bool SetDamage(float damage)
    {
        if (SingletonMonoBehaviour<StageManager>.Instance._isInvincible)
        {
            CObject obj = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_SHIELD_EFFECT_ACTIVE);
            obj.SetPosition(_transform.position);
            return false;
        }

        if (_isDeath)
        {
            return false;
        }

        SingletonMonoBehaviour<StageManager>.Instance._currentWaveDamageCount++;

        _hp -= damage;
        _hp = Mathf.Max(_hp, 0);
        SingletonMonoBehaviour<StageManager>.Instance._house.HouseAni(HpPercent);
        SingletonMonoBehaviour<IngameUIManager>.Instance.SetHp(_hp, HpPercent);
        SingletonMonoBehaviour<IngameUIManager>.Instance.ScreenBlood(HpPercent);
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.25f, 1f, false);

        // Lethal hit, e.g. 10 HP taking 25 damage: switches to the death layer, releases field
        // effects, stops boss charging loops and ends the game; FAIL is recorded only at tutorial
        // index 5 or higher.
        if (_hp <= 0f && !_isDeath)
        {
            _isDeath = true;
            _gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._deathLaer;
            if (null != _sheildEffect)
            {
                _sheildEffect.ObjectOff();
                _sheildEffect = null;
            }
            if (null != _attackEffect)
            {
                _attackEffect.ObjectOff();
                _attackEffect = null;
            }
            foreach (CWolf wolf in SingletonMonoBehaviour<StageManager>.Instance._bossList.Values)
            {
                wolf.CheckBossSkillChargingLoop(false);
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.PLAYER_DEATH);
            SingletonMonoBehaviour<StageManager>.Instance.SetIsDeath(true);
            SingletonMonoBehaviour<StageManager>.Instance.GameOver();
            if (SingletonMonoBehaviour<GameManager>.Instance._playData._tutorialIndex >= 5)
            {
                SingletonMonoBehaviour<GameManager>.Instance._gameResultStatus = GAME_RESULT_STATUS.FAIL;
            }
            return true;
        }

        // A hit that doesn't kill plays the house damage sound.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.HOUSEDMG);
        return true;
    }
}
