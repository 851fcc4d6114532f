/*
 * Runs one soldier from spawn to removal. InitSoldier sets the stats and calls ObjectOn, which
 * resets the flags, plays idle and takes a HUD from the pool. While the soldier has not been sent
 * out, Update now and then plays an emoji clip. GoAttack starts MoveProc, which walks the soldier
 * to its line's wolf start position and then reports it through StageManager. SetDamage lowers hp
 * and, at zero, starts DeathProc, which tears down effects and reports the death. _status,
 * _isDeath and _isGo are shared by these coroutines, and a queue of spear-release callbacks is
 * flushed on arrival, removal or death.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class CSoldier : CObject
{
    public const string _wolfTag = "WOLF";
    protected Animation _animation;
    protected Collider _collider;
    protected SOLDIER_PROPERTY _property;
    protected CWolf _target;
    /// <summary>
    /// Denominator of the HUD ratio, and the base for percentage heals and fire-skill damage.
    /// </summary>
    protected float _fullHp;
    protected float _hp;
    protected CharacterUI _hud;
    protected AudioSource _audioSource;
    private Renderer _renderer;
    private GameObject _shadow;
    /// <summary>
    /// Index 0 is idle, 1 attack, 2 emoji and 3 walk; the rest of the class picks clips by these
    /// indices. SetAnimationSpeed walks this array up to the Animation's clip count.
    /// </summary>
    protected string[] _animationName = { "idle", "attack", "emoji", "walk" };
    #region Spear Off Event Header
    /// <summary>
    /// Callbacks that release spears stuck in this soldier. AddDelegate keeps at most two, and
    /// ReleaseSpear invokes every queued one.
    /// </summary>
    private Queue<Wolf4SpearOff> _wolf4SpearAction;
    public delegate void Wolf4SpearOff();
    #endregion
    #region WaitForSeconds Header
    private WaitForSeconds _aniWait;
    protected WaitForSeconds _deathWait;
    #endregion
    #region Boss Skill Header
    /// <summary>
    /// The three colors are written to the material's _Color through _colorProperty to tint the
    /// soldier for the boss skills.
    /// </summary>
    private static Color _originalColor = new Color(1, 1, 1, 1);
    private static Color _iceColor = new Color(0, .463f, 1, 1);
    private static Color _fireColor = new Color(1, .212f, .361f, 1);
    /// <summary>
    /// Movement multiplier used in MoveProc and set by SetAnimationSpeed; 1 means normal speed.
    /// </summary>
    protected float _bossIceSkillSpeed;
    protected CObject _bossFireSkillEffect;
    protected CObject _bossIceSkillEffect;
    #endregion

    public float _speed;
    protected IEnumerator _attackProc;
    protected IEnumerator _attackRangeProc;
    private IEnumerator _deathProc;
    private IEnumerator _moveProc;
    public Transform _headTransform;
    protected bool _isNewBorn;
    private FieldShieldOn _sheildEffect;
    private FieldAttackLoop _attackEffect;

    private Material _material;
    /// <summary>
    /// Static because Shader.PropertyToID returns the same id for every instance; each Awake
    /// reassigns it.
    /// </summary>
    private static int _colorProperty;

    public uint _lineNumber
    {
        get;
        protected set;
    }
    public STATUS _status
    {
        get;
        protected set;
    }
    public bool _isDeath
    {
        get;
        protected set;
    }
    public bool _isGo
    {
        get;
        protected set;
    }
    #region Emoji Header
    /// <summary>
    /// Seconds gathered in Update toward _emojiTime, then reset.
    /// </summary>
    private float _fs;
    /// <summary>
    /// SetAnimation skips a clip equal to this name, so clearing it forces the next clip to play.
    /// </summary>
    protected string _preClipName = string.Empty;
    private IEnumerator _playEmoji;
    private float _emojiTime = 4f;
    #endregion
    private StringBuilder _rendererName = new StringBuilder("renderer");

    public override void Awake()
    {
        base.Awake();
        _renderer = _transform.FindChild(_rendererName.ToString()).GetComponent<Renderer>();
        // Renderer.material gives this renderer its own material instance, so the tints affect
        // only this soldier.
        _material = _renderer.material;
        _animation = _transform.GetComponent<Animation>();
        _collider = _transform.GetComponent<Collider>();
        _audioSource = _transform.GetComponent<AudioSource>();
        _shadow = _transform.FindChild("shadow").gameObject;
        _wolf4SpearAction = new Queue<Wolf4SpearOff>();
        _bossIceSkillSpeed = 1;
        _colorProperty = Shader.PropertyToID("_Color");
    }

    public override void InitSoldier(SOLDIER_PROPERTY property, uint linenumber, bool isNewBorn = false)
    {
        _preClipName = string.Empty;
        _isNewBorn = isNewBorn;
        _lineNumber = linenumber;
        _property = property;
        _speed = _property._speed;

        // A newborn starts at half hp for both values; for example, a property hp of 100 gives
        // 50/50. InitHp later restores _fullHp to the full property value.
        if (_isNewBorn)
        {
            _fullHp = _hp = _property._hp * .5f;
        }
        else
        {
            _fullHp = _hp = _property._hp;
        }

        // A random delay of 0 to 1 second, awaited by DealyIdleAnimation.
        _aniWait = new WaitForSeconds(UnityEngine.Random.Range(0, 1f));
        _deathWait = new WaitForSeconds(1);
        ObjectOn();
    }

    public override void ObjectOn()
    {
        _isGo = false;
        _isDeath = false;
        SetStatus(STATUS.IDLE);

        // Newborns skip the idle clip here.
        if (!_isNewBorn)
            SetAnimation(_animationName[0]);
        _renderer.enabled = true;
        _gameobject.SetActive(true);
        _shadow.SetActive(true);

        // CreateHud reads _hp, so InitSoldier must set hp before calling ObjectOn.
        CreateHud();
        // Runs after CreateHud because it uses _hud. It resets clip speeds, the ice multiplier,
        // the tint and the HUD skill sprite.
        SetAnimationSpeed(1);
    }

    public void InitHp()
    {
        _fullHp = _property._hp;
        // Floors current hp at 30% of the full property hp. With full 100, hp 20 becomes 30 and hp
        // 50 stays. The method also clears the death flag and returns the soldier to the live
        // layer.
        if (_hp < _fullHp * .3f)
        {
            _hp = _fullHp * .3f;
        }
        _hud.SetHP(_hp / _fullHp, _hp);
        _isDeath = false;
        _gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._liveLayer;
    }

    public void AddHp(float value)
    {
        // value is a fraction of full hp. With full 200, 0.25 adds 50, capped at 200.
        _hp += _fullHp * value;
        _hp = Mathf.Min(_hp, _fullHp);
        _hud.SetHP(_hp / _fullHp, _hp);
    }

    public void GoAttack()
    {
        _isGo = true;
        // The null check keeps repeated calls from starting a second MoveProc.
        if (_moveProc == null)
        {
            _moveProc = MoveProc();
            StartCoroutine(_moveProc);
        }
    }

    private IEnumerator MoveProc()
    {
        // Stops the emoji so it cannot replace the walk clip.
        if (_playEmoji != null)
        {
            StopCoroutine(_playEmoji);
            _playEmoji = null;
        }

        Vector3 endPos = SingletonMonoBehaviour<StageManager>.Instance._wolfStartPos[_lineNumber];
        // Squared distance; the loop ends within sqrt(5), about 2.24 units, of the target.
        float distance = (endPos - _transform.position).sqrMagnitude;
        // The facing is set once; the direction is not recomputed while walking.
        _transform.forward = (endPos - _transform.position).normalized;
        if (_attackProc == null)
        {
            SetAnimation(_animationName[3]);
        }

        while (!_isDeath && distance > 5)
        {
            // Only IDLE and MOVE advance the soldier; other statuses pause it while the loop keeps
            // polling.
            switch (_status)
            {
                case STATUS.IDLE:
                case STATUS.MOVE:
                    // Speed is doubled and scaled by the ice multiplier. For example, speed 3 with
                    // ice 0.5 moves 3 units per second.
                    _transform.Translate(Vector3.forward * _speed * Time.deltaTime * 2 * _bossIceSkillSpeed);
                    distance = (endPos - _transform.position).sqrMagnitude;
                    break;
            }
            yield return null;
        }
        // Cleared before teardown so a later GoAttack can start a new walk.
        _moveProc = null;
        ReleaseSpear();

        if (_attackProc != null)
        {
            StopCoroutine(_attackProc);
        }
        if (_attackRangeProc != null)
        {
            StopCoroutine(_attackRangeProc);
        }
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
        if (null != _bossFireSkillEffect)
        {
            _bossFireSkillEffect.ObjectOff();
            _bossFireSkillEffect = null;
        }
        if (null != _bossIceSkillEffect)
        {
            _bossIceSkillEffect.ObjectOff();
            _bossIceSkillEffect = null;
        }

        // Arrival is reported with the same call DeathProc uses for a soldier that has been sent
        // out.
        SingletonMonoBehaviour<StageManager>.Instance.SoldierGoDeath(_lineNumber);
        _hud.OffUI(false);
        _animation.Stop();
        _renderer.enabled = false;
        _shadow.SetActive(false);

        ObjectOff();
    }

    public override void ObjectOff()
    {
    }

    public void SetAnimationSpeed(float value, bool effectShow = false)
    {
        // Sets the same speed on every clip, by name.
        for (int a = 0; a < _animation.GetClipCount(); a++)
        {
            _animation[_animationName[a]].speed = value;
        }
        _bossIceSkillSpeed = value;

        // true spawns the ice effect and tint. false removes them and resets the color to the
        // original, which also clears any fire tint because both share _Color.
        if (effectShow)
        {
            _bossIceSkillEffect = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BOSS_ICE);
            _bossIceSkillEffect.InitBossSkill(_transform);
            _material.SetColor(_colorProperty, _iceColor);
            _hud.OnBossSkillSpr(BOSS_SKILL_TYPE.ICE);
        }
        else
        {
            if (null != _bossIceSkillEffect)
            {
                _bossIceSkillEffect.ObjectOff();
                _bossIceSkillEffect = null;
            }
            _material.SetColor(_colorProperty, _originalColor);
            _hud.OffBossSkillSpr();
        }

    }

    public void SetFireSkillDmg()
    {
        // Each call deals 2% of full hp (full 500 gives 10). It goes through SetDamage, so
        // invincibility and the death handling still apply.
        SetDamage(_fullHp * .02f);
    }

    /// <summary>
    /// Turning fire off resets the tint to the original even if ice is still active.
    /// </summary>
    public void SwitchFireSkillDmg(bool value)
    {
        if (value)
        {
            _bossFireSkillEffect = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BOSS_FIRE);
            _bossFireSkillEffect.InitBossSkill(_transform);
            _material.SetColor(_colorProperty, _fireColor);
            _hud.OnBossSkillSpr(BOSS_SKILL_TYPE.FIRE);
        }
        else
        {
            if (null != _bossFireSkillEffect)
            {
                _bossFireSkillEffect.ObjectOff();
                _bossFireSkillEffect = null;
            }
            _material.SetColor(_colorProperty, _originalColor);
            _hud.OffBossSkillSpr();
        }
    }

    private IEnumerator DealyIdleAnimation()
    {
        yield return _aniWait;
        SetAnimation(_animationName[0]);
    }

    private void CreateHud()
    {
        _hud = (CharacterUI)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.CHARACTERUI);
        _hud.CharacterUIInit(_transform, _hp, new Color(0, .517f, 1, 1), .12f);
    }

    private void Update()
    {
        _fs += Time.deltaTime;
        // Every time _fs passes 4 seconds and the soldier is not sent out, an idle soldier plays
        // the emoji 1 time in 5: Range(0, 100) gives 0 to 99, and 20 of those values are multiples
        // of 5. _fs resets whether or not it plays.
        if (_fs > _emojiTime && !_isGo)
        {
            switch (_status)
            {
                case STATUS.IDLE:
                    if (UnityEngine.Random.Range(0, 100) % 5 == 0)
                    {
                        if (_playEmoji != null)
                            StopCoroutine(_playEmoji);
                        _playEmoji = PlayEmoji();
                        StartCoroutine(_playEmoji);
                    }
                    break;
            }
            _fs = 0;
        }
    }

    private IEnumerator PlayEmoji()
    {
        // SetAnimation returns 0 when emoji is already the current clip, and then the loop ends at
        // once.
        float length = SetAnimation(_animationName[2]);
        float fs = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.PIG);
        while (fs < length)
        {
            // Leaving idle aborts without restoring the idle clip and leaves _playEmoji set.
            if (_status != STATUS.IDLE) yield break;
            fs += Time.deltaTime;
            yield return null;
        }
        SetAnimation(_animationName[0]);
        _playEmoji = null;
    }

    public float SetAnimation(string clipName)
    {
        // Returns the clip length in seconds when a clip starts, or 0 when skipped. Stop before
        // Play restarts the clip cleanly.
        if (null != _animation && !_preClipName.Equals(clipName))
        {
            _animation.Stop();
            _animation.Play(clipName);
            _preClipName = clipName;
            return _animation.GetClip(clipName).length;
        }
        return 0;
    }

    public void SetStatus(STATUS status)
    {
        _status = status;
    }

    public bool SetDamage(float damage, bool isKnockback = false)
    {
        // While invincible, the hit only shows a shield effect and returns false; hp is untouched.
        if (SingletonMonoBehaviour<StageManager>.Instance._isInvincible)
        {
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_SHIELD_EFFECT_ACTIVE).SetPosition(_transform.position);
            return false;
        }
        // true means the soldier is dead, so repeated hits on a dead soldier keep returning true.
        if (_isDeath) return true;

        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF_HIT).SetPosition(_transform, 0, true);

        _hp -= damage;
        _hud.SetHP(_hp / _fullHp, _hp);
        _hud.SetDamage(damage);

        // The first drop to 0 or below moves the soldier to the death layer and starts DeathProc.
        // The hurt sound plays only if the soldier survives.
        if (_hp <= 0 && !_isDeath)
        {
            _isDeath = true;
            _gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._deathLaer;
            _deathProc = DeathProc();
            StartCoroutine(_deathProc);
            return true;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SOLDIERDMG);
        return false;
    }

    public void SetInstantItemHp(float percent)
    {
        // Scales current hp and sets full hp to the same value, so the ratio becomes 1. For
        // example, hp 40 with percent 1.5 gives 60/60.
        _fullHp = _hp *= percent;
        _hud.SetHP(_hp / _fullHp, _hp);
    }

    public void OnFieldShield()
    {
        // Keeps only one shield effect at a time.
        if (null != _sheildEffect)
        {
            return;
        }
        _sheildEffect = (FieldShieldOn)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_SHIELD_EFFECT_ON);
        _sheildEffect.InitFieldShieldOn(_transform);
    }

    public void OnFieldAttack()
    {
        // The burst plays on every call, but the loop effect is created only once.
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

    public void OffSoldier()
    {
        // DEATH stops MoveProc from translating and makes PlayEmoji exit.
        _status = STATUS.DEATH;
        _hud.OffUI(true);
        ReleaseSpear();
    }

    private void ReleaseSpear()
    {
        // Invokes as many callbacks as were queued when the loop began. Clear then drops any that
        // those callbacks enqueued.
        for (int a = _wolf4SpearAction.Count; a > 0; a--)
        {
            _wolf4SpearAction.Dequeue()();
        }
        _wolf4SpearAction.Clear();
    }

    private IEnumerator DeathProc()
    {
        // Status is set first so MoveProc and PlayEmoji stop acting during teardown.
        SetStatus(STATUS.DEATH);
        ReleaseSpear();
        if (null != _bossFireSkillEffect)
        {
            _bossFireSkillEffect.ObjectOff();
            _bossFireSkillEffect = null;
        }
        if (null != _bossIceSkillEffect)
        {
            _bossIceSkillEffect.ObjectOff();
            _bossIceSkillEffect = null;
        }

        if (_attackProc != null)
        {
            StopCoroutine(_attackProc);
            _attackProc = null;
        }
        if (_attackRangeProc != null)
        {
            StopCoroutine(_attackRangeProc);
            _attackRangeProc = null;
        }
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




        if (_moveProc != null)
        {
            StopCoroutine(_moveProc);
            _moveProc = null;
        }
        // A soldier still in formation reports SetSoldierDeath and later leaves a rip marker. One
        // sent out reports SoldierGoDeath.
        if (!_isGo)
        {
            SingletonMonoBehaviour<StageManager>.Instance.SetSoldierDeath(_lineNumber);
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.SoldierGoDeath(_lineNumber);
        }
        _hud.OffUI(false);
        _animation.Stop();
        _renderer.enabled = false;
        ThrowMesh(400, 3);
        // isBlood picks between the two sets of blood effect pools.
        if (SingletonMonoBehaviour<GameManager>.Instance.isBlood)
        {
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODGROUND).SetPosition(_transform.position);
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODELEMENT).SetPosition(_transform, 10);
        }
        else
        {
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODGROUNDALL).SetPosition(_transform.position);
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODELEMENTALL).SetPosition(_transform, 10);
        }
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(.2f, .2f, 1);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.PIG_DIE);
        _shadow.SetActive(false);
        if (!_isGo)
        {
            SingletonMonoBehaviour<StageManager>.Instance.SetSoldierRip(_lineNumber, _transform.position);
        }

        // Waits 1 second before ObjectOff.
        yield return _deathWait;
        _deathProc = null;
        ObjectOff();
    }

    protected virtual void ThrowMesh(float power, float delay) { }
    /// <summary>
    /// Keeps at most two callbacks. With A and B queued, adding C invokes A and leaves B and C.
    /// </summary>
    public void AddDelegate(Wolf4SpearOff Delegate)
    {
        _wolf4SpearAction.Enqueue(Delegate);
        if (_wolf4SpearAction.Count > 2)
        {
            _wolf4SpearAction.Dequeue()();
        }
    }

    public void RemainDelegate()
    {
        // Drops the oldest callback without invoking it.
        if (_wolf4SpearAction.Count > 0)
        {
            _wolf4SpearAction.Dequeue();
        }
    }
}
