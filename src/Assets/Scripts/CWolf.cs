/*
 * Drives one pooled enemy from spawn to removal. InitWolf derives health and attack from the
 * current wave (with extra multipliers for a boss), optionally seats the wolf on a vehicle, and
 * ends with ObjectOn, which starts either a movement coroutine or, for a thrown wolf, ThrowWolf.
 * SetDamage only lowers hp, sets _isDeath and starts knockback; the running movement or throw
 * coroutine notices _isDeath and hands over to DeathProc, which fires the kill and remain events,
 * stops the tracked coroutines, scatters coins and finally calls ObjectOff. A wolf that reaches
 * the lane's touch point instead goes through CheckPointTouch, which damages the player and ends
 * it without reward. Subclasses plug in through the empty virtual hooks such as ThrowProc,
 * BossAppearProc, ReAttack, DeathCall, ThrowMesh and PlayDeathSound.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class CWolf : CObject
{
    /// <summary>
    /// DeathProc invokes this with the property's base coin value and the boss flag, before any
    /// coin-double or boss multiplier is applied.
    /// </summary>
    public delegate void WolftKillCount(int coin, bool isBoss);
    /// <summary>
    /// Subscribed in InitWolf and unsubscribed in ObjectOff, in both places only when the wolf is
    /// not a tutorial wolf.
    /// </summary>
    private event CWolf.WolftKillCount _killEvent;

    /// <summary>
    /// DeathProc reads the returned bool as "this was the last wolf" to choose slow motion over a
    /// normal time-scale reset; CheckPointTouch and TouchButTargetLive call it but ignore the
    /// result.
    /// </summary>
    public delegate bool RemainEvent();
    private event CWolf.RemainEvent _remainEvent;

    /// <summary>
    /// Pooled effect objects held while active; StopAllObjectPool releases them, and the two
    /// boss-skill methods release their own when the skill ends.
    /// </summary>
    protected CObject _bossMeatParticle;
    protected CObject _bossMisticParticle;
    protected CObject _electroParticle;

    public STATUS _status { get; protected set; }
    public uint _index { get; private set; }
    public bool _isTutorialBossReady { get; protected set; }
    public bool _isWaitForTutorial { get; set; }
    /// <summary>
    /// Speed multiplier, 1 after InitAnimationSpeed; the non-boss branch of MoveProc and
    /// TutorialMoveProc multiply their step by it, while the boss branch of MoveProc does not.
    /// </summary>
    public float _bossMeatSpeed { get; protected set; }
    public float _bossMisticPower { get; protected set; }
    /// <summary>
    /// Step multiplier for MoveProc: 1 normally, 0.5 for the five seconds ElectroProc runs.
    /// </summary>
    public float _thunderMoveSpeed { get; private set; }
    public CharacterUI _hud { get; private set; }
    protected float _speed;
    public bool _isDeath { get; private set; }
    public bool _isBoss { get; protected set; }
    public bool _nowThrowing { get; protected set; }
    public AudioSource _audioSource { get; protected set; }
    public WOLF_PROPERTY _property { get; protected set; }
    public float _hp { get; protected set; }
    public float _atk { get; protected set; }
    public uint _lineNumber { get; protected set; }
    /// <summary>
    /// Set by every SetDamage call: it selects the roll knockback with a slide instead of the hit
    /// animation, and it raises the death throw power by 1.8 times.
    /// </summary>
    protected bool _isFullcharging { get; private set; }
    protected bool _isCritical { get; private set; }
    private Animation _animation;
    public Transform _headTr;
    protected Renderer _renderer;
    protected Collider _collider;
    protected bool _isBossSkillChargingSound;

    protected BOSS_SKILL_TYPE _bossSkillType;
    protected CObject _skillProperty;
    protected BossCancle _bossCancleUI;
    protected BOSS_STOP_POS_INDEX _bossStopIndex;
    protected BOSS_PATTERN _bossPattern;

    protected bool _isBossAttackCancle;

    /// <summary>
    /// Indexed by casting TYPE_ANI members to int, so the order of these names has to line up with
    /// that enum.
    /// </summary>
    protected static string[] _animationName = new string[] { "idle", "walk", "attack", "hit", "run", "roll", "skill_start", "skill_loop", "skill_end", "s_hit" };

    protected bool _isTutorial;
    protected bool _isTutorialSkip;

    protected bool _isThrow;

    protected float _attackCheckDelay = 0.8f;
    /// <summary>
    /// Interval in seconds between distance checks against the boss stop position in MoveProc and
    /// MoveProcShake.
    /// </summary>
    protected float _bossLengthCheckDelay = 0.3f;

    /// <summary>
    /// Name of the clip last started by SetAnimation; an equal name makes SetAnimation do nothing
    /// and return 0. KnockBackProc empties it so the hit clip always restarts.
    /// </summary>
    protected string _preClipName = string.Empty;

    protected float _throwingSpeed;

    protected float _attackRangeCheckFs;

    protected bool _canBossAttack;

    /// <summary>
    /// Kept so that a second SetRemainWeapon call in the same frame can stop the first pending
    /// placement before starting its own.
    /// </summary>
    private IEnumerator _setRemainWeaponProc;
    private StringBuilder _rendererName = new StringBuilder("renderer");

    /// <summary>
    /// Health at spawn; it is the denominator of the HUD ratio and the base for the heal threshold
    /// in BossSkillHeal.
    /// </summary>
    private float _fullHp;

    private CObject _bloodGush;

    protected CSoldier _target;
    protected CPlayer _playerTarget;
    /// <summary>
    /// Compared against a squared distance after a full-charge knockback: if the target is now
    /// farther away than this, it is dropped and the value is reset to 0.
    /// </summary>
    protected float _targetDistance;
    /// <summary>
    /// Cached ten-second wait that DeathProc yields before calling ObjectOff.
    /// </summary>
    private WaitForSeconds _wait;
    protected WaitForSeconds _attackWait;
    protected float _bossFarAttackDelay;
    /// <summary>
    /// Coroutine handles are kept so that StopCustomCoroutine, or a restart of the same routine,
    /// can stop exactly that instance.
    /// </summary>
    protected IEnumerator _attackProc;
    protected IEnumerator _bossAttackProc;
    private IEnumerator _knockBackProc;
    private IEnumerator _moveProc;
    private IEnumerator _deathProc;
    protected IEnumerator _attackRangeProc;
    private IEnumerator _electroProc;
    private IEnumerator _throwProc;
    private IEnumerator _childThrowProc;
    private IEnumerator _touchButTargetLive;

    protected GameObject _shadow;

    protected POOL_NAME _poolName;

    protected CVihicle _vihicle;
    protected bool _isVihicle;

    protected CWeapon _remainWeapon;
    protected Vector3 _size;

    /// <summary>
    /// Counter shared by every instance; each InitWolf takes the next value as _index, the key used
    /// with SetBoss, DeleteBoss and MinusWolfCount.
    /// </summary>
    private static uint _wholeIndex = 0;

    /// <summary>
    /// ObjectOn sets this to 300 on each activation, and a full-charge kill multiplies it to 540
    /// before ThrowMesh uses it.
    /// </summary>
    private float _throwPower = 200f;
    private int _coinCount;
    /// <summary>
    /// DeathProc waits this many frames between two coins, a random count from 3 to 6.
    /// </summary>
    private int _yieldCount;
    private int _currentYieldCount;

    protected float _nearBossAttackDelay;
    private bool _isDamageFromPlayerWeapon;

    protected Vector3 _bloodHitLocalPos = new Vector3(0, 1.55f, 0);
    /// <summary>
    /// Death position mapped from the main camera's viewport into the UI camera's world space, so
    /// coins appear over the wolf on the UI layer.
    /// </summary>
    private Vector3 _uiCamPos;

    /// <summary>
    /// Chosen in ObjectOn from the pool name (WOLF01 to WOLF11 map to 1 to 11) and passed to
    /// BossWarningOn; any other pool name leaves the previous value.
    /// </summary>
    private int _bossWarningIndex;

    public GameObject _attackParticle;
    private ParticleSystem _atkParticle;
    public GameObject _moveParticleObj;
    private ParticleSystem _moveParticle;

    public Transform _bossSkillEffectParent;

    public Transform _projectilePos;

    /// <summary>
    /// Translate works in local space by default, so stepping along this vector moves the wolf in
    /// the direction it faces.
    /// </summary>
    private static Vector3 _forward = Vector3.forward;

    private Vector3 shadowPos;

    /// <summary>
    /// Caches components. The "renderer" child is optional and a null _renderer is checked at every
    /// use, but the "shadow" child is read without a check, so the prefab has to provide it.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _animation = _transform.GetComponent<Animation>();
        if (null != _transform.FindChild(_rendererName.ToString()))
        {
            _renderer = _transform.FindChild(_rendererName.ToString()).GetComponent<Renderer>();
        }

        _audioSource = _transform.GetComponent<AudioSource>();

        _shadow = _transform.FindChild("shadow").gameObject;

        _wait = new WaitForSeconds(10.0f);

        _collider = _transform.GetComponent<Collider>();

        if (null != _attackParticle)
        {
            _atkParticle = _attackParticle.GetComponent<ParticleSystem>();
        }

        if (null != _moveParticleObj)
        {
            _moveParticle = _moveParticleObj.GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Stats scale with the wave. A normal wolf on wave 3 with base hp 20 and atk 4 gets 20 + 2×5 =
    /// 30 hp and 4 + 2×2 = 8 atk; a boss multiplies these by _bossHp and _bossAtk, so _bossHp 3
    /// gives 90 hp. A tutorial wolf that is not a boss gets 1 hp.
    /// </summary>
    public override CWolf InitWolf(WOLF_PROPERTY property, Vector3 position, Vector3 forward, uint linenumber, bool isBoss, bool isThrow = false, float throwSpeed = 0.5f, bool isTutorial = false)
    {
        _index = _wholeIndex++;

        _isTutorial = isTutorial;
        _isBossSkillChargingSound = false;
        _attackRangeCheckFs = 0.0f;
        _canBossAttack = false;

        // The events are wired to the stage and wave managers only outside the tutorial, so a
        // tutorial wolf's death reports no kill and no remaining count.
        if(false == _isTutorial)
        {
            _killEvent += StageManager.Instance.WolfKillCount;
            _remainEvent += WaveManager.Instance.SetCurrentWolfCount;
        }

        _preClipName = string.Empty;
        _property = property;
        _isBoss = isBoss;
        _isThrow = isThrow;
        _lineNumber = linenumber;
        _throwingSpeed = throwSpeed;
        _targetDistance = 0.0f;

        // Resetting to 1 keeps a slow-down from carrying into the next spawn when
        // StopCustomCoroutine cut ElectroProc off before it could restore the value.
        _thunderMoveSpeed = 1.0f;
        if (_isBoss)
        {
            StageManager.Instance.SetBoss(_index, this);
            _fullHp = _hp = (_property._hp + ((StageManager.Instance._currentWave - 1) * 5)) * _property._bossHp;
            _speed = _property._speed * _property._bossSpeed;
            _atk = (_property._atk + ((StageManager.Instance._currentWave - 1) * 2)) * _property._bossAtk;
            _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.LINE1);
            _bossFarAttackDelay = 0.0f;

            StringBuilder sb = new StringBuilder();
            // Looks up the boss pattern row by id, doubling any single quote in the id. Only the
            // first row is read, so the table needs a row for every pattern id a boss can use.
            sb.AppendFormat("select * from bosspattern where id = '{0}'", Convert.ToString((object)_property._bossPattern).Replace("'", "''"));

            var result = GameData.Instance.GetGameData(sb.ToString());

            _bossPattern = new BOSS_PATTERN();
            _bossPattern._currentRow = 0;
            _bossPattern._one = Convert.ToInt32(result[0]["one"].ToString());
            _bossPattern._two = Convert.ToInt32(result[0]["two"].ToString());
            _bossPattern._three = Convert.ToInt32(result[0]["three"].ToString());

            _attackWait = new WaitForSeconds(_property._bossAtkDelay);

            _bossSkillType = BOSS_SKILL_TYPE.NONE;

            // Switches to boss music; DeathProc and CheckPointTouch switch back to _ingameBgm when
            // the boss leaves.
            StageManager.Instance._currentClip = BGMCLIP.BOSS2;
            SoundManager.Instance.PlayBGM(StageManager.Instance._currentClip);
        }
        else
        {
            if (_isTutorial)
            {
                _fullHp = _hp = 1f;
            }
            else
            {
                _fullHp = _hp = _property._hp + ((StageManager.Instance._currentWave - 1) * 5);
            }

            _speed = _property._speed;
            _atk = _property._atk + ((StageManager.Instance._currentWave - 1) * 2);
            _attackWait = new WaitForSeconds(_property._delay);
        }

        // With a vehicle the wolf is already parented to the seat, so its own position and facing
        // are only set in the on-foot case.
        _isVihicle = CreateVihicle(position, forward);

        if (false == _isVihicle)
        {
            _transform.forward = forward;
            _transform.position = position;

            // A WOLF06 boss ignores the requested spawn point and starts at the grid's dedicated
            // position.
            if (_isBoss && _poolName == POOL_NAME.WOLF06)
            {
                _transform.position = GridPosManager.Instance.GetWolf6StartPos().position;
            }
        }

        // Runs last because ObjectOn builds the HUD from _fullHp and starts the movement
        // coroutine, which both need the values set above.
        ObjectOn();

        return this;
    }

    /// <summary>
    /// For normal wolves the status only toggles the attack and move particles. For a boss it
    /// drives the cancel gauge: THROW_START takes one from the pool, THROW_LOOP starts filling it,
    /// THROW_END closes it with true, and any other status closes it with false, so a boss going to
    /// IDLE, MOVE or DEATH also drops a gauge that is still open.
    /// </summary>
    public void SetStatus(STATUS status)
    {
        _status = status;

        if(false == _isBoss)
        {
            switch(_status)
            {
                case STATUS.IDLE:
                    OnAtkParticle();
                    StopMoveParticle();

                    break;
                case STATUS.MOVE:
                    OnAtkParticle();

                    ShotMoveParticle();

                    break;
                case STATUS.ATTACK:
                    StopMoveParticle();

                    break;
                default:
                    OffAtkParticle();
                    StopMoveParticle();

                    break;
            }
        }
        else
        {
            switch (_status)
            {
                case STATUS.THROW_START:
                    _bossCancleUI = (BossCancle)ObjectPool.Instance.GetObject(POOL_NAME.BOSSCANCLE);
                    _bossCancleUI.Init(_transform, -0.2f, _bossSkillType);
                    break;
                case STATUS.THROW_LOOP:
                    if(false == _isWaitForTutorial)
                    {
                        // Started by name, so StopCustomCoroutine does not stop it; the loop ends
                        // by itself once the status leaves THROW_LOOP or the wolf dies.
                        StartCoroutine("BossCancleFillAmount");
                    }
                    else
                    {
                        StartCoroutine("BossCancleFillAmountTutorial");
                    }

                    break;
                case STATUS.THROW_END:
                    if (null != _bossCancleUI)
                    {
                        _bossCancleUI.Off(true);
                        _bossCancleUI = null;
                    }
                    break;
                default:
                    if (null != _bossCancleUI)
                    {
                        _bossCancleUI.Off(false);
                        _bossCancleUI = null;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Fills the gauge as elapsed time over _cancleTime; with a cancel time of 2 s the amount is
    /// 0.5 after one second. The value is not clamped, so a loop lasting longer than _cancleTime
    /// passes more than 1.
    /// </summary>
    private IEnumerator BossCancleFillAmount()
    {
        float fs = 0f;
        while (STATUS.THROW_LOOP == _status && false == _isDeath)
        {
            fs += Time.deltaTime;

            _bossCancleUI.SpriteAmount(fs / (_property._cancleTime));

            yield return null;
        }
    }

    /// <summary>
    /// Tutorial variant: it ignores status and runs only until half of _cancleTime has passed, so
    /// the gauge stops at about 0.5; for a cancel time of 4 s that is after 2 s.
    /// </summary>
    private IEnumerator BossCancleFillAmountTutorial()
    {
        float fs = 0f;
        float descTime = _property._cancleTime * 0.5f;
        while (fs < descTime)
        {
            fs += Time.deltaTime;

            _bossCancleUI.SpriteAmount(fs / (_property._cancleTime));

            yield return null;
        }
    }


    /// <summary>
    /// A boss HUD is scaled by a tenth of the boss scale (scale 3 gives 0.3); every other wolf uses
    /// 0.12.
    /// </summary>
    private void CreateHud()
    {
        _hud = (CharacterUI)ObjectPool.Instance.GetObject(POOL_NAME.CHARACTERUI);

        if(true == _isBoss)
        {
            _hud.CharacterUIInit(_transform, _fullHp, null, _property._bossScale * 0.1f);
        }
        else
        {
            _hud.CharacterUIInit(_transform, _fullHp, null, 0.12f);
        }
    }

    /// <summary>
    /// Only one stuck weapon is kept: an earlier one is switched off before the new one is stored
    /// and placed.
    /// </summary>
    public void SetRemainWeapon(CWeapon weapon)
    {
        if(null != _remainWeapon)
        {
            _remainWeapon.ObjectOff();
        }

        _remainWeapon = weapon;
        if (null != _setRemainWeaponProc)
        {
            StopCoroutine(_setRemainWeaponProc);
        }
        _setRemainWeaponProc = SetRemainWeaponProc();
        StartCoroutine(_setRemainWeaponProc);
    }

    /// <summary>
    /// Waits until the end of the frame, then places the weapon in the wolf's own space: a random x
    /// within ±20% of the width, at _size.y and _size.z, tilted by up to 10 degrees. Setting parent
    /// keeps the world pose, so moving it under the head afterwards keeps that placement while it
    /// follows the head.
    /// </summary>
    private IEnumerator SetRemainWeaponProc()
    {
        yield return new WaitForEndOfFrame();

        _remainWeapon._transform.parent = _transform;
        _remainWeapon._transform.localPosition = new Vector3(UnityEngine.Random.Range(-_size.x * 0.2f, _size.x * 0.2f), _size.y, _size.z);
        _remainWeapon._transform.localRotation = Quaternion.Euler(new Vector3(UnityEngine.Random.Range(-10f, 10f), 180f, UnityEngine.Random.Range(-10f, 10f)));
        _remainWeapon._transform.parent = _headTr;
    }

    /// <summary>
    /// Returns the clip length only when a different clip is actually started; it returns 0 when
    /// the clip is already the current one or there is no Animation component. Callers that divide
    /// by the result must make sure the clip will really change.
    /// </summary>
    public virtual float SetAnimation(string clipName)
    {
        if((null != _animation) && (false == _preClipName.Equals(clipName)))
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

    /// <summary>
    /// Unlike SetAnimation, this returns the clip length whether or not the clip is playing.
    /// </summary>
    public float GetLenth(string clipName)
    {
        if(null != _animation)
        {
            return _animation.GetClip(clipName).length;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Resets the state of each activation (death flag, collider, layer, scale, HUD, speed
    /// multipliers) and then picks exactly one driver coroutine. A thrown wolf goes to ThrowWolf;
    /// otherwise a tutorial wolf gets TutorialMoveProc, a boss with _bossNoSkill gets
    /// TutorialBossMoveProc, and all others get MoveProc.
    /// </summary>
    public override void ObjectOn()
    {
        InitAnimationSpeed();
        _isDamageFromPlayerWeapon = false;

        _throwPower = 300f;

        _collider.enabled = true;

        if (null != _renderer)
        {
            _renderer.enabled = true;
        }

        _gameobject.layer = LayerManager.Instance._liveLayer;
        _isDeath = false;

        if(true == _isBoss)
        {
            _transform.localScale = new Vector3(_property._bossScale, _property._bossScale, _property._bossScale);

            switch (_poolName)
            {
                case POOL_NAME.WOLF01: _bossWarningIndex = 1; break;
                case POOL_NAME.WOLF02: _bossWarningIndex = 2; break;
                case POOL_NAME.WOLF03: _bossWarningIndex = 3; break;
                case POOL_NAME.WOLF04: _bossWarningIndex = 4; break;
                case POOL_NAME.WOLF05: _bossWarningIndex = 5; break;
                case POOL_NAME.WOLF06: _bossWarningIndex = 6; break;
                case POOL_NAME.WOLF07: _bossWarningIndex = 7; break;
                case POOL_NAME.WOLF08: _bossWarningIndex = 8; break;
                case POOL_NAME.WOLF09: _bossWarningIndex = 9; break;
                case POOL_NAME.WOLF10: _bossWarningIndex = 10; break;
                case POOL_NAME.WOLF11: _bossWarningIndex = 11; break;
            }
        }
        else
        {
            // Pool names not listed here keep whatever local scale the object already had.
            switch(_poolName)
            {
                case POOL_NAME.WOLF01:
                case POOL_NAME.WOLF02:
                case POOL_NAME.WOLF03:
                case POOL_NAME.WOLF04:
                case POOL_NAME.WOLF09:
                case POOL_NAME.WOLF06:
                case POOL_NAME.WOLF07:
                case POOL_NAME.WOLF10:
                case POOL_NAME.WOLF11:
                    _transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    break;
                case POOL_NAME.WOLF05:
                    _transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    break;
                case POOL_NAME.WOLF08:
                    _transform.localScale = Vector3.one;
                    break;
            }
        }

        _gameobject.SetActive(true);
        _shadow.SetActive(true);

        CreateHud();

        if(false == _isThrow)
        {
            if (true == _isTutorial)
            {
                _moveProc = TutorialMoveProc();
            }
            else if ((true == _isBoss) && (true == StageManager.Instance._bossNoSkill))
            {
                _moveProc = TutorialBossMoveProc();
            }
            else
            {
                _moveProc = MoveProc();
            }
            StartCoroutine(_moveProc);
        }
        else
        {
            _throwProc = ThrowWolf();
            StartCoroutine(_throwProc);
        }
    }

    /// <summary>
    /// Hook for the flight of a thrown wolf; the base version only waits one frame before ThrowWolf
    /// continues.
    /// </summary>
    protected virtual IEnumerator ThrowProc()
    {
        yield return null;
    }

    /// <summary>
    /// While the child flight runs, _nowThrowing makes SetDamage skip knockback. If the wolf died
    /// in the air no movement loop exists to notice it, so this starts DeathProc itself; otherwise
    /// it drops the wolf to ground height, turns it toward its lane's start point and starts
    /// MoveProc.
    /// </summary>
    private IEnumerator ThrowWolf()
    {
        _nowThrowing = true;

        _childThrowProc = ThrowProc();
        yield return StartCoroutine(_childThrowProc);

        if (false == _isDeath)
        {
            if(false == _isVihicle)
            {
                Vector3 pos = _transform.position;
                pos.y = 0f;
                _transform.position = pos;
                _transform.forward = (StageManager.Instance._pigStartPos[_lineNumber] - _transform.position).normalized;

                ObjectPool.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(pos);
            }
            _moveProc = MoveProc();
            StartCoroutine(_moveProc);
        }
        else
        {
            _deathProc = DeathProc();
            StartCoroutine(_deathProc);
        }

        _nowThrowing = false;
    }

    /// <summary>
    /// Only vehicle id 1 creates a vehicle; any other id returns false and the wolf walks. The wolf
    /// is seated at a fixed offset and rotation on the seat transform, and a boss passes its scale
    /// on to the vehicle.
    /// </summary>
    private bool CreateVihicle(Vector3 pos, Vector3 forward)
    {
        switch ((_property._vihicleId))
        {
            case 1:
                CObject vihicle = ObjectPool.Instance.GetObject(POOL_NAME.VIHICLE01);

                Vector3 scale = Vector3.one;
                if(_isBoss)
                {
                    scale = new Vector3(_property._bossScale, _property._bossScale, _property._bossScale);
                }
                vihicle.InitVihicle(StageManager.Instance.VihicleProperty[_property._vihicleId], pos, forward, this, scale);

                _vihicle = vihicle.GetComponent<CVihicle>();

                _transform.parent = _vihicle._seatTr;
                _transform.localPosition = new Vector3(-0.28f, 0f, 0f);
                _transform.localRotation = Quaternion.Euler(new Vector3(-90f, 90f, 0f));

                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Hook for a boss's entrance; the move coroutines wait for it to finish before raising the
    /// boss warning.
    /// </summary>
    protected virtual IEnumerator BossAppearProc()
    {
        yield return null;
    }

    /// <summary>
    /// Runs at five times _speed, scaled by _bossMeatSpeed, until the wolf's z falls below the
    /// tutorial mark for its lane (indexed by _lineNumber − 1). It then idles, tells
    /// TutorialManager, and only waits for death before handing over to DeathProc.
    /// </summary>
    private IEnumerator TutorialMoveProc()
    {
        if (true == _isDeath)
        {
            yield break;
        }

        float fs = 0.0f;
        SetStatus(STATUS.MOVE);
        SetAnimation(_animationName[(int)TYPE_ANI.RUN]);

        while (false == _isDeath && false == CheckTutorialPos())
        {
            _transform.Translate(_forward * _speed * 5f * Time.deltaTime * _bossMeatSpeed); 
            yield return null;
        }

        SetStatus(STATUS.IDLE);
        SetAnimation(_animationName[(int)TYPE_ANI.IDLE]);
        TutorialManager.Instance.TutorialPosOn();

        while (false == _isDeath)
        {
            yield return null;
        }

        _deathProc = DeathProc();
        StartCoroutine(_deathProc);
        _moveProc = null;
    }

    private bool CheckTutorialPos()
    {
        if(_transform.position.z < StageManager.Instance._tutorialPos[_lineNumber - 1].z)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A boss in no-skill mode enters, raises its warning and stays idle; it never walks, and only
    /// waits for _isDeath before starting DeathProc.
    /// </summary>
    private IEnumerator TutorialBossMoveProc()
    {
        if (true == _isDeath)
        {
            yield break;
        }

        yield return StartCoroutine(BossAppearProc());
        StageManager.Instance.BossWarningOn(_bossWarningIndex);

        SetStatus(STATUS.IDLE);
        SetAnimation(_animationName[(int)TYPE_ANI.IDLE]);

        float length = 0.0f;
        if (_isBoss)
        {
            length = GridPosManager.Instance.CheckLength2SqrMagnitude(_transform.position, _bossStopIndex);
        }

        while (false == _isDeath)
        {
            yield return null;
        }

        _deathProc = DeathProc();
        StartCoroutine(_deathProc);
        _moveProc = null;
    }

    /// <summary>
    /// Main driver, one pass per frame until _isDeath. Only STATUS.MOVE does anything, so IDLE,
    /// KNOCKBACK and throw states simply wait here until something sets MOVE again. A normal wolf
    /// steps forward and, once CheckTouchPos reports the touch point, ends through CheckPointTouch.
    /// A boss follows its pattern direction and checks every _bossLengthCheckDelay seconds whether
    /// it has reached its stop slot.
    /// </summary>
    private IEnumerator MoveProc()
    {
        if(true == _isDeath)
        {
            yield break;
        }

        float fs = 0.0f;
        if (_isBoss)
        {
            yield return StartCoroutine(BossAppearProc());
            StageManager.Instance.BossWarningOn(_bossWarningIndex);
        }
        else
        {
            SetStatus(STATUS.MOVE);
            SetAnimation(_animationName[(int)TYPE_ANI.RUN]);
        }

        float length = 0.0f;
        if(_isBoss)
        {
            length = GridPosManager.Instance.CheckLength2SqrMagnitude(_transform.position, _bossStopIndex);
        }

        fs = 0f;
        while (false == _isDeath)
        {
            switch (_status)
            {
                case STATUS.MOVE:
                    if (true == _isBoss)
                    {
                        switch (_bossPattern._direction)
                        {
                            case BOSS_MOVE_DIRECTION.HORIZONTAL:
                                // Moving to a new lane takes two seconds: hFs grows by half of
                                // each frame's time, so it reaches 1 after 2 s of frames. The
                                // stage is told about the lane change before the move starts.
                                if (_lineNumber != _bossPattern._dstLine)
                                {
                                    StageManager.Instance.ChangeWolfPerLine(this, _lineNumber, (uint)_bossPattern._dstLine);

                                    _lineNumber = (uint)_bossPattern._dstLine;

                                    if (false == _isVihicle)
                                    {
                                        Vector3 startPos = _transform.position;
                                        Vector3 endPos = GridPosManager.Instance.GetGridPos(_bossStopIndex).position;

                                        float hFs = 0f;
                                        while (hFs < 1f)
                                        {
                                            hFs += Time.deltaTime * 0.5f;
                                            _transform.position = Vector3.Lerp(startPos, endPos, hFs);

                                            yield return null;
                                        }

                                        _transform.position = endPos;
                                        _transform.forward = (StageManager.Instance._pigStartPos[_lineNumber] - _transform.position).normalized;
                                    }
                                    else
                                    {
                                        Vector3 startPos = _vihicle._transform.position;
                                        Vector3 endPos = GridPosManager.Instance.GetGridPos(_bossStopIndex).position;

                                        float hFs = 0f;
                                        while (hFs < 1f)
                                        {
                                            hFs += Time.deltaTime * 0.5f;
                                            _vihicle._transform.position = Vector3.Lerp(startPos, endPos, hFs);

                                            yield return null;
                                        }

                                        _vihicle._transform.position = endPos;
                                        _vihicle._transform.forward = (StageManager.Instance._pigStartPos[_lineNumber] - _vihicle._transform.position).normalized;
                                    }

                                    // With direction NONE no step is taken; the next distance
                                    // check finds the boss at the slot and switches it to IDLE.
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.NONE;

                                }
                                else
                                {
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    // Presetting fs to the delay makes the distance check run in
                                    // this same pass instead of after another 0.3 s.
                                    fs = _bossLengthCheckDelay;
                                }

                                break;
                            case BOSS_MOVE_DIRECTION.VERTICAL:
                                if (false == _isVihicle)
                                {
                                    _transform.Translate(_forward * _speed * _thunderMoveSpeed * Time.deltaTime);
                                }
                                else
                                {
                                    _vihicle._transform.Translate(_forward * _speed * _thunderMoveSpeed * Time.deltaTime);
                                }

                                break;
                        }

                        if (false == _bossPattern._isPatternEnd)
                        {
                            fs += Time.deltaTime;
                            if (fs > _bossLengthCheckDelay)
                            {
                                bool checkPosOver = false;
                                if (false == _isVihicle)
                                {
                                    length = GridPosManager.Instance.CheckLength2SqrMagnitude(_transform.position, _bossStopIndex);
                                    checkPosOver = GridPosManager.Instance.CheckPosOver(_transform.position.z, _bossStopIndex);
                                }
                                else
                                {
                                    length = GridPosManager.Instance.CheckLength2SqrMagnitude(_vihicle._transform.position, _bossStopIndex);
                                    checkPosOver = GridPosManager.Instance.CheckPosOver(_vihicle._transform.position.z, _bossStopIndex);
                                }

                                // Subtracting instead of zeroing keeps the spare time: fs at 0.32
                                // carries 0.02 into the next interval.
                                fs -= _bossLengthCheckDelay;

                                // Stops when CheckLength2SqrMagnitude returns at most 1.5 or
                                // CheckPosOver reports the stop z has been passed; the pattern
                                // then holds the boss in IDLE.
                                if (length <= 1.5f || checkPosOver)
                                {
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.NONE;
                                    SetStatus(STATUS.IDLE);
                                    SetAnimation(_animationName[(int)TYPE_ANI.IDLE]);

                                    if (true == _isVihicle)
                                    {
                                        _vihicle.SetBossIdle();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A mounted wolf is not stepped here; it stays on its seat.
                        if (false == _isVihicle)
                        {
                            _transform.Translate(_forward * _speed * _thunderMoveSpeed * Time.deltaTime * _bossMeatSpeed);
                        }
                    }

                    // Runs for bosses and normal wolves alike, and only while in MOVE, using the
                    // wolf's world z even when it is seated.
                    if (false == StageManager.Instance.CheckTouchPos(_lineNumber, _transform.position.z))
                    {
                        CheckPointTouch();
                    }

                    break;
            }

            yield return null;
        }

        _deathProc = DeathProc();
        StartCoroutine(_deathProc);
        _moveProc = null;
    }

    /// <summary>
    /// Walk with footfalls: each stride ends with a camera shake and a pause. For a 1.0 s run clip,
    /// half = 0.53, half2 = 0.47 and wait = 0.18; the first stride lasts 0.47 s, then strides
    /// alternate between 0.35 and 0.29 s, so each stride plus its pause spans half or half2 and a
    /// full cycle equals the clip length.
    /// </summary>
    private IEnumerator MoveProcShake()
    {
        if (true == _isDeath)
        {
            yield break;
        }

        float fs = 0.0f;
        if (_isBoss)
        {
            yield return StartCoroutine(BossAppearProc());
            StageManager.Instance.BossWarningOn(_bossWarningIndex);
        }

        SetStatus(STATUS.MOVE);

        float lenth = SetAnimation(_animationName[(int)TYPE_ANI.RUN]);

        float length = 0.0f;
        if (_isBoss)
        {
            length = GridPosManager.Instance.CheckLength2SqrMagnitude(_transform.position, _bossStopIndex);
        }

        float bossfs = 0f;

        fs = 0f;
        float half = lenth * 0.53f;
        float half2 = lenth - half;
        float wait = lenth * 0.18f;
        bool left = true;
        float temp = half2;
        float deltaTime = 0f;
        while (false == _isDeath)
        {
            switch (_status)
            {
                case STATUS.MOVE:
                    deltaTime = Time.deltaTime;

                    if (true == _isBoss)
                    {
                        fs += deltaTime;
                        bossfs += Time.deltaTime;

                        if (fs >= temp)
                        {
                            fs = 0f;

                            StageManager.Instance.MainCameraShaking(0.1f, 0.15f, 1f);

                            // The pause adds the deltaTime captured before this loop on every
                            // frame, not a fresh one, and only counts while the status is MOVE, so
                            // a knockback stretches it.
                            while (fs <= wait)
                            {
                                switch (_status)
                                {
                                    case STATUS.MOVE:
                                        fs += deltaTime;

                                        break;
                                }
                                yield return null;
                            }

                            left ^= true;

                            if (true == left)
                            {
                                temp = half2 - wait;
                            }
                            else
                            {
                                temp = half - wait;
                            }
                            fs = 0f;
                        }
                        else
                        {
                            _transform.Translate(_forward * _speed * deltaTime);
                        }

                        if (false == _bossPattern._isPatternEnd)
                        {
                            if(bossfs > _bossLengthCheckDelay)
                            {
                                length = GridPosManager.Instance.CheckLength2SqrMagnitude(_transform.position, _bossStopIndex);

                                bossfs -= _bossLengthCheckDelay;

                                if (length <= 1.5f)
                                {
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.NONE;
                                    SetStatus(STATUS.IDLE);
                                    SetAnimation(_animationName[(int)TYPE_ANI.IDLE]);

                                    if (true == _isVihicle)
                                    {
                                        _vihicle.SetBossIdle();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (false == _isVihicle)
                        {
                            fs += deltaTime;
                            if (fs >= temp)
                            {
                                fs = 0f;

                                StageManager.Instance.MainCameraShaking(0.1f, 0.15f, 1f);

                                while (fs <= wait)
                                {
                                    switch (_status)
                                    {
                                        case STATUS.MOVE:
                                            fs += deltaTime;

                                            break;
                                    }
                                    yield return null;
                                }

                                left ^= true;

                                if (true == left)
                                {
                                    temp = half2 - wait;
                                }
                                else
                                {
                                    temp = half - wait;
                                }
                                fs = 0f;
                            }
                            else
                            {
                                _transform.Translate(_forward * _speed * deltaTime);
                            }
                        }
                    }

                    break;
            }

            yield return null;
        }

        _deathProc = DeathProc();
        StartCoroutine(_deathProc);
        _moveProc = null;
    }

    /// <summary>
    /// Stops the current attack coroutine and plays hit effects; the blood gush is created once and
    /// kept until released. A full charge plays the roll and slides the wolf back: fs reaches 1
    /// after one clip length and SpringLerp eases the slide speed from knockbackLength down to 0. A
    /// normal hit only waits for the hit clip. A mounted wolf hands the movement to the vehicle but
    /// waits the same time.
    /// </summary>
    private IEnumerator KnockBackProc(float knockbackLength)
    {
        if(null != _attackProc)
        {
            StopCoroutine(_attackProc);
        }

        if (null == _bloodGush)
        {
            _bloodGush = ObjectPool.Instance.GetObject(POOL_NAME.BLOODGUSH);
            _bloodGush.SetPosition(_headTr);
        }

        ObjectPool.Instance.GetObject(POOL_NAME.BLOODHIT).SetPosition(_transform, 0f, false, null, _bloodHitLocalPos, new Vector3(-90f, 180f, 0f));

        SetStatus(STATUS.KNOCKBACK);

        string aniName = string.Empty;

        // Clearing the stored clip name makes SetAnimation return a real length, which fsSpeed
        // divides by.
        _preClipName = string.Empty;
        float length = 0f;

        if(_isFullcharging)
        {
            aniName = _animationName[(int)TYPE_ANI.ROLL];
            length = SetAnimation(aniName);
        }
        else
        {
            aniName = _animationName[(int)TYPE_ANI.S_HIT];
            length = SetAnimation(aniName);
        }

        float fs = 0.0f;
        float fsSpeed = 1.0f / length;

        float maxLength = knockbackLength;

        StageManager.Instance.MainCameraShaking(0.1f, 0.15f, 1f);

        if (false == _isVihicle)
        {
            if (true == _isFullcharging)
            {
                while (fs < 1.0f)
                {
                    fs += Time.deltaTime * fsSpeed;
                    _transform.Translate(-_forward * knockbackLength * Time.deltaTime);

                    knockbackLength = NGUIMath.SpringLerp(maxLength, 0f, 30f, fs);

                    yield return null;
                }

                if (null != _target)
                {
                    if ((_target._transform.position - _transform.position).sqrMagnitude > _targetDistance)
                    {
                        _targetDistance = 0f;
                        _target = null;
                    }
                }
            }
            else
            {
                while (fs < length)
                {
                    fs += Time.deltaTime;
                    yield return null;
                }
            }
        }
        else
        {
            _vihicle.KnockBack(length, knockbackLength, _isFullcharging);

            if (true == _isFullcharging)
            {
                while (fs < 1.0f)
                {
                    fs += Time.deltaTime * fsSpeed;

                    yield return null;
                }

                if (null != _target)
                {
                    if ((_target._transform.position - _transform.position).sqrMagnitude > _targetDistance)
                    {
                        _targetDistance = 0f;
                        _target = null;
                    }
                }
            }
            else
            {
                while (fs < length)
                {
                    fs += Time.deltaTime;
                    yield return null;
                }
            }
        }

        if (true == _isBoss && true == StageManager.Instance._bossNoSkill)
        {
            aniName = _animationName[(int)TYPE_ANI.IDLE];
        }
        else
        {
            aniName = _animationName[(int)TYPE_ANI.RUN];
        }

        _knockBackProc = null;

        // Returns to MOVE only if a movement coroutine exists; a boss halted with direction NONE
        // is set to VERTICAL so it starts advancing again.
        if (null != _moveProc)
        {
            if(_bossPattern._direction == BOSS_MOVE_DIRECTION.NONE)
            {
                _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
            }
            SetStatus(STATUS.MOVE);
        }

        SetAnimation(aniName);

        // Subclass hook to resume attacking; the base version does nothing.
        ReAttack();
    }

    /// <summary>
    /// Everything before the first yield runs as soon as StartCoroutine is called: leaving the boss
    /// slot, the hooks, dismounting, the events, releasing effects, stopping coroutines, the DEATH
    /// status (which also closes any boss gauge), and disabling the collider. From the next frame
    /// on it throws the body, shows blood, adjusts time scale, releases coins, waits ten seconds
    /// and calls ObjectOff.
    /// </summary>
    private IEnumerator DeathProc()
    {
        if(_isBoss)
        {
            StageManager.Instance.DeleteBoss(_index);
            StageManager.Instance._currentClip = StageManager.Instance._ingameBgm;
            SoundManager.Instance.PlayBGM(StageManager.Instance._currentClip);
        }

        DeathCall();
        SoundManager.Instance.StopLoop(_audioSource);

        if (true == _isVihicle)
        {
            _transform.parent = null;
            _vihicle.SetWolfRiderDeath();
            _vihicle = null;
            _isVihicle = false;
        }

        if(null != _killEvent)
        {
            _killEvent(_property._coin, _isBoss);
        }

        bool isLastWolf = false;
        if (null != _remainEvent)
        {
            // The returned value decides further down between slow motion for the last wolf and a
            // plain time-scale reset.
            isLastWolf = _remainEvent();
        }

        StopAllObjectPool();

        StopCustomCoroutine();

        SetStatus(STATUS.DEATH);

        _hud.OffUI(false);

        if(_isDamageFromPlayerWeapon && !_isTutorial)
        {
            ObjectPool.Instance.GetObject(POOL_NAME.EYE).SetPosition(_transform.position);
        }

        if((false == _isTutorial))
        {
            StageManager.Instance.MinusWolfCount(_index, _lineNumber);
        }

        _animation.Stop();

        _collider.enabled = false;

        yield return null;

        // Waiting one frame first lets the effects above take hold before the body is thrown.
        if (_isFullcharging)
        {
            _throwPower *= 1.8f;
        }

        if (_isBoss)
        {
            ThrowMesh(_throwPower, 3f, 2f * _property._bossScale);
        }
        else
        {
            ThrowMesh(_throwPower, 3f, 2f);
        }

        if (null != _renderer)
        {
            _renderer.enabled = false;
        }

        if (GameManager.Instance.isBlood)
        {
            ObjectPool.Instance.GetObject(POOL_NAME.BLOODGROUND).SetPosition(_transform.position);
            ObjectPool.Instance.GetObject(POOL_NAME.BLOODELEMENT).SetPosition(_transform);
        }
        else
        {
            ObjectPool.Instance.GetObject(POOL_NAME.BLOODGROUNDALL).SetPosition(_transform.position);
            ObjectPool.Instance.GetObject(POOL_NAME.BLOODELEMENTALL).SetPosition(_transform);
        }

        PlayDeathSound();

        StageManager.Instance.MainCameraShaking(0.2f, 0.2f, 1f);

        _shadow.SetActive(false);

        if(_isBoss)
        {
            StageManager.Instance.SlowMotion();
        }
        else
        {
            if( !isLastWolf )
            {
                StageManager.Instance.TimeScale();
            }
            else
            {
                StageManager.Instance.SlowMotion();
            }
        }

        if ( ! _isTutorial )
        {
            // Truncated to an int: a base of 5 coins with a coin double of 2 gives 10, and a boss
            // then multiplies that by _bossCoinPercet. Tutorial wolves give nothing.
            _coinCount = (int)(_property._coin * StageManager.Instance._coinDouble);
        }
        else
        {
            _coinCount = 0;
        }


        if(_isBoss)
        {
            _coinCount *= StageManager.Instance._bossCoinPercet;
        }

        _uiCamPos = StageManager.Instance._mainCamera.WorldToViewportPoint(_transform.position);
        _uiCamPos.z = 0f;
        _uiCamPos = IngameUIManager.Instance._uiCamera.ViewportToWorldPoint(_uiCamPos);

        // At most ten coins are spawned. Above ten, each coin carries a tenth of the total and the
        // last one also takes the remainder: 47 becomes nine coins of 4 and one of 11. Ten or
        // fewer become that many coins worth 1, and 0 spawns none.
        bool isOverTen = _coinCount > 10;
        int[] coinValue = null;
        if(isOverTen)
        {
            coinValue = new int[10];

            int val = _coinCount / 10;
            int remain = _coinCount % 10;

            _coinCount = 10;
            for(int i = 0; i < _coinCount; i++)
            {
                coinValue[i] = val;
            }
            coinValue[9] += remain;
        }
        else
        {
            coinValue = new int[_coinCount];
            for(int i = 0; i < _coinCount; i++)
            {
                coinValue[i] = 1;
            }
        }

        int idx = 0;
        while(idx < _coinCount)
        {
            ObjectPool.Instance.GetObject(POOL_NAME.COIN).InitCoin(_uiCamPos, true, coinValue[idx]);

            _yieldCount = UnityEngine.Random.Range(3, 7);
            _currentYieldCount = 0;
            while(_currentYieldCount < _yieldCount)
            {
                _currentYieldCount++;
                yield return null;
            }

            idx++;
        }

        yield return _wait;

        _deathProc = null;
        ObjectOff();
    }

    /// <summary>
    /// Final cleanup shared by DeathProc and the touch paths: it drops the stuck weapon,
    /// unsubscribes the events, hides the shadow, clears targets and sets _isDeath, so a later
    /// CheckPointTouch returns at once.
    /// </summary>
    public override void ObjectOff()
    {
        if (null != _remainWeapon)
        {
            _remainWeapon.ObjectOff();
            _remainWeapon = null;
        }

        if(false == _isTutorial)
        {
            _killEvent -= StageManager.Instance.WolfKillCount;
            _remainEvent -= WaveManager.Instance.SetCurrentWolfCount;
        }

        if (_shadow.activeSelf)
        {
            _shadow.SetActive(false);
        }

        _target = null;
        _playerTarget = null;

        _bloodGush = null;

        _isDeath = true;
    }

    /// <summary>
    /// A new hit replaces the particle and restarts ElectroProc, so the five-second slow-down
    /// starts over rather than stacking. WOLF08 and bosses get a particle three times larger.
    /// </summary>
    public void SetElectorEffect()
    {
        if (null != _electroParticle)
        {
            _electroParticle.ObjectOff();
        }

        _electroParticle = ObjectPool.Instance.GetObject(POOL_NAME.ELECTRO);

        float scale = 1f;
        if (POOL_NAME.WOLF08 == _poolName || _isBoss)
        {
            scale = 3f;
        }

        _electroParticle.SetPosition(_transform, scale);

        if (null != _electroProc)
        {
            StopCoroutine(_electroProc);
        }
        _electroProc = ElectroProc();
        StartCoroutine(_electroProc);
    }

    /// <summary>
    /// Halves the move speed for five seconds of frames, then removes the particle and restores
    /// full speed.
    /// </summary>
    private IEnumerator ElectroProc()
    {
        float fs = 0f;

        _thunderMoveSpeed = 0.5f;

        while (fs < 5.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        if (null != _electroParticle)
        {
            _electroParticle.ObjectOff();
        }

        _electroParticle = null;
        _electroProc = null;
        _thunderMoveSpeed = 1f;
    }

    /// <summary>
    /// Returns true when the wolf is dead, either already or from this hit, and false otherwise.
    /// While waiting in the tutorial, any hit that is not a full charge deals no damage and
    /// restarts the tutorial step. In THROW_BOSS the hit is ignored. Example: 30 hp minus 12 damage
    /// leaves 18 and a HUD ratio of 0.6.
    /// </summary>
    public bool SetDamage(float damage, bool isKnockback = false, bool isFullcharging = false, Vector3? point = null, float knockBackLenth = 10f, bool fromPlayerWeapon = false, bool isCritical = false)
    {
        _isFullcharging = isFullcharging;
        _isCritical = isCritical;

        if(_isWaitForTutorial && false == _isFullcharging)
        {
            TutorialManager.Instance.SetTutorialBoss(this);
            TutorialManager.Instance._tutorialBase.ReStart();
            return false;
        }

        if(true == _isDeath)
        {
            return true;
        }

        switch(_status)
        {
            case STATUS.THROW_BOSS:
                return false;
        }

        _isDamageFromPlayerWeapon = fromPlayerWeapon;

        ObjectPool.Instance.GetObject(POOL_NAME.WOLF_HIT).SetPosition(_transform, 0.0f, true, point);

        _hp -= damage;

        _hud.SetHP(_hp / _fullHp, _hp);
        _hud.SetDamage(damage, _isCritical, _isFullcharging);

        // A killing blow only flags the death and moves the wolf to the death layer; the running
        // movement or throw coroutine sees the flag and starts DeathProc.
        if (0 >= _hp && false == _isDeath)
        {
            _isDeath = true;
            _gameobject.layer = LayerManager.Instance._deathLaer;
            _nowThrowing = false;
            return true;
        }

        // While this is set the hit still costs hp, but there is no flash and no knockback.
        if (true == _canBossAttack)
        {
            return false;
        }

        if (null != _renderer)
        {
            StageManager.Instance.FlashMaterial(_renderer.materials);
        }

        switch(_status)
        {
            case STATUS.THROW_START:
                return false;
            case STATUS.THROW_END:
                return false;
        }

        // No knockback during a throw flight. In THROW_LOOP only a full charge knocks the boss
        // back, and it also marks the boss attack as cancelled; a normal hit leaves the loop
        // untouched. A knockback that is already running is restarted with the new length.
        if (false == _nowThrowing && true == isKnockback)
        {
            switch(_status)
            {
                case STATUS.THROW_LOOP:
                    if(true == _isFullcharging)
                    {
                        _isBossAttackCancle = true;
                    }
                    else
                    {
                        return false;
                    }

                    break;
            }

            if(true == _isVihicle)
            {
                _vihicle.CheckKnockBack();
            }

            if (null != _knockBackProc)
            {
                StopCoroutine(_knockBackProc);
            }
            _knockBackProc = KnockBackProc(knockBackLenth);
            StartCoroutine(_knockBackProc);

        }

        _nowThrowing = false;

        return false;
    }

    /// <summary>
    /// Unparents a rider from its vehicle and ends it as if it had reached the touch point.
    /// </summary>
    public void WolfRiderRelease()
    {
        _transform.parent = null;

        CheckPointTouch();
    }

    public virtual void ReAttack()
    {
        if(_isDeath)
        {
            return;
        }
    }

    /// <summary>
    /// Stops every tracked driver coroutine and clears its handle; the boss attack routine is
    /// stopped only for bosses. Coroutines started by name (the gauge fill), SetRemainWeaponProc
    /// and _deathProc are not in this list.
    /// </summary>
    protected void StopCustomCoroutine()
    {
        if (null != _moveProc)
        {
            StopCoroutine(_moveProc);
            _moveProc = null;
        }

        if (null != _knockBackProc)
        {
            StopCoroutine(_knockBackProc);
            _knockBackProc = null;
        }

        if (null != _attackProc)
        {
            StopCoroutine(_attackProc);
            _attackProc = null;
        }

        if (true == _isBoss && null != _bossAttackProc)
        {
            StopCoroutine(_bossAttackProc);
            _bossAttackProc = null;
        }

        if (null != _attackRangeProc)
        {
            StopCoroutine(_attackRangeProc);
            _attackRangeProc = null;
        }

        if (null != _childThrowProc)
        {
            StopCoroutine(_childThrowProc);
            _childThrowProc = null;
        }

        if (null != _throwProc)
        {
            StopCoroutine(_throwProc);
            _throwProc = null;
        }

        if (null != _touchButTargetLive)
        {
            StopCoroutine(_touchButTargetLive);
            _touchButTargetLive = null;
        }

        if (null != _electroProc)
        {
            StopCoroutine(_electroProc);
            _electroProc = null;
        }

        StopEffectKindOfWolf();
    }

    /// <summary>
    /// Returns the pooled effect objects this wolf holds; the skill object is released only for a
    /// boss.
    /// </summary>
    private void StopAllObjectPool()
    {
        if(_isBoss && null != _skillProperty)
        {
            _skillProperty.ObjectOff();
            _skillProperty = null;
        }

        if(null != _bossMeatParticle)
        {
            _bossMeatParticle.ObjectOff();
            _bossMeatParticle = null;
        }

        if(null != _bossMisticParticle)
        {
            _bossMisticParticle.ObjectOff();
            _bossMisticParticle = null;
        }

        if (null != _electroParticle)
        {
            _electroParticle.ObjectOff();
            _electroParticle = null;
        }

        if (null != _bloodGush)
        {
            _bloodGush.ObjectOff();
            _bloodGush = null;
        }
    }

    public virtual void StopEffectKindOfWolf()
    {

    }


    public virtual void PlayDeathSound()
    {

    }
    

    protected virtual void ThrowMesh(float power, float delay = 3f, float scale = 2f)
    {

    }

    protected void ShotParticle()
    {
        if(null != _atkParticle)
        {
            _atkParticle.Play();
        }
    }

    protected void ShotMoveParticle()
    {
        if(null != _moveParticle)
        {
            _moveParticle.Play();
        }
    }

    protected void StopMoveParticle()
    {
        if(null != _moveParticle)
        {
            _moveParticle.Stop();
        }
    }

    protected void OnAtkParticle()
    {
        if (null != _attackParticle)
        {
            if (false == _attackParticle.activeSelf)
            {
                _attackParticle.SetActive(true);
            }
        }
    }

    protected void OffAtkParticle()
    {
        if (null != _attackParticle)
        {
            if (true == _attackParticle.activeSelf)
            {
                _attackParticle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Keeps the shadow's x and z but pins it to height 0, so it stays on the ground while the wolf
    /// is lifted.
    /// </summary>
    protected void ShadowYposZero()
    {
        shadowPos = _shadow.transform.position;
        shadowPos.y = 0f;
        _shadow.transform.position = shadowPos;
    }

    /// <summary>
    /// Ends a wolf that reached the touch point: it deals _atk to the player and removes the wolf
    /// without the kill event, coins or death effects. It is guarded by _isDeath, which ObjectOff
    /// sets, so it runs at most once per activation.
    /// </summary>
    public void CheckPointTouch()
    {
        if(true == _isDeath)
        {
            return;
        }

        if(_isBoss)
        {
            StageManager.Instance.DeleteBoss(_index);
            StageManager.Instance._currentClip = StageManager.Instance._ingameBgm;
            SoundManager.Instance.PlayBGM(StageManager.Instance._currentClip);
        }

        StopAllObjectPool();

        if(true == _isVihicle)
        {
            _transform.parent = null;
            _vihicle.SetWolfRiderAttackHouse();
            _vihicle = null;
            _isVihicle = false;
        }

        _hud.OffUI(false);

        StageManager.Instance.MinusWolfCount(_index, _lineNumber);

        _animation.Stop();

        StageManager.Instance._player.SetDamage(_atk);

        StopCustomCoroutine();

        if(null != _remainEvent)
        {
            _remainEvent();
        }

        ObjectOff();
    }

    /// <summary>
    /// Waits until _target is cleared, then ends the wolf the way CheckPointTouch does, damaging
    /// the player, though it does not leave the boss slot or release pooled effects.
    /// </summary>
    private IEnumerator TouchButTargetLive()
    {
        while(null != _target)
        {
            yield return null;
        }

        if (true == _isVihicle)
        {
            _transform.parent = null;
            _vihicle.SetWolfRiderAttackHouse();
            _vihicle = null;
            _isVihicle = false;
        }

        _hud.OffUI(false);

        StageManager.Instance.MinusWolfCount(_index, _lineNumber);

        _animation.Stop();

        StageManager.Instance._player.SetDamage(_atk);

        StopCustomCoroutine();

        if (null != _remainEvent)
        {
            _remainEvent();
        }

        ObjectOff();

        _touchButTargetLive = null;
    }

    /// <summary>
    /// Raises hp to at least half of full and never lowers it: with 90 full hp, 20 becomes 45 and
    /// 60 stays 60. It also clears the blood gush left by earlier hits.
    /// </summary>
    public void BossSkillHeal()
    {
        _hp = Mathf.Max((_fullHp * 0.5f), _hp);
        _hud.SetHP(_hp / _fullHp, _hp);

        ObjectPool.Instance.GetObject(POOL_NAME.BOSS_HEAL).InitBossSkill(_transform, true);

        _hud.OnBossSkillSpr(BOSS_SKILL_TYPE.HEAL);

        if(null != _bloodGush)
        {
            _bloodGush.ObjectOff();
            _bloodGush = null;
        }
    }

    /// <summary>
    /// Scales the step multiplier and the run clip together so the legs match the speed. The fast
    /// call spawns the speed particle and HUD icon; the slow call removes them only if a particle
    /// exists.
    /// </summary>
    public void BossSkillMeat(float value, bool isFast)
    {
        _bossMeatSpeed = value;
        _animation[_animationName[(int)TYPE_ANI.RUN]].speed = value;
        if(_isVihicle)
        {
            _vihicle.SetBossMeatSkill(value, isFast);
        }

        if(isFast)
        {
            _bossMeatParticle = ObjectPool.Instance.GetObject(POOL_NAME.BOSS_SPEED);
            _bossMeatParticle.InitBossSkill(_transform, false);

            _hud.OnBossSkillSpr(BOSS_SKILL_TYPE.MEAT);
        }
        else
        {
            if(null != _bossMeatParticle)
            {
                _hud.OffBossSkillSpr();

                _bossMeatParticle.ObjectOff();
                _bossMeatParticle = null;
            }
        }
    }

    /// <summary>
    /// Acts only while _isBossSkillChargingSound is set, which InitWolf clears: true starts the
    /// charging loop, false stops it.
    /// </summary>
    public void CheckBossSkillChargingLoop(bool value)
    {
        if (true == _isBossSkillChargingSound)
        {
            if (false == value)
            {
                SoundManager.Instance.StopLoop(_audioSource);
            }
            else
            {
                SoundManager.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);
            }
        }
    }

    public void SetTutorialSkip()
    {
        _isTutorialSkip = true;
    }

    protected virtual void DeathCall()
    {

    }

    /// <summary>
    /// Works like BossSkillMeat but also stores an attack multiplier and uses the power particle
    /// and the MISTIC icon.
    /// </summary>
    public void BossSkillMistic(float speed, float atk, bool isFast)
    {
        _bossMeatSpeed = speed;
        _bossMisticPower = atk;
        _animation[_animationName[(int)TYPE_ANI.RUN]].speed = speed;

        if (_isVihicle)
        {
            _vihicle.SetBossMeatSkill(speed, isFast);
        }

        if (isFast)
        {
            _bossMisticParticle = ObjectPool.Instance.GetObject(POOL_NAME.BOSS_POW);
            _bossMisticParticle.InitBossSkill(_transform, false);

            _hud.OnBossSkillSpr(BOSS_SKILL_TYPE.MISTIC);
        }
        else
        {
            if(null != _bossMisticParticle)
            {
                _hud.OffBossSkillSpr();
                _bossMisticParticle.ObjectOff();
                _bossMisticParticle = null;
            }
        }
    }

    /// <summary>
    /// Called from ObjectOn on each activation so that boss-skill speed and power from an earlier
    /// use of this pooled object are reset to 1.
    /// </summary>
    public void InitAnimationSpeed()
    {
        _bossMeatSpeed = 1f;
        _bossMisticPower = 1f;
        _animation[_animationName[(int)TYPE_ANI.RUN]].speed = 1f;
    }
}
