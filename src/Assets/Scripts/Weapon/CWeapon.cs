/*
 * Base class for thrown weapons. It holds the shared launch state, the hit bookkeeping and the
 * damage rules. InitBall sets the start and end points, the attack value and the charge state,
 * then calls ObjectOn. ObjectOn resets the per-throw flags and hit map, plays the launch sound for
 * a main weapon and shows the full-charge effects. Subclasses call base.ObjectOn first and then
 * start flight coroutines that read _endPos and _isMaxPower; they compute each hit through
 * GetDamage, which also sets _isCritical, and call OffAim when the flight ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CWeapon : CObject
{
    protected Rigidbody _rigidBody = null;
    protected Collider _collider = null;
    protected Vector3 _endPos = Vector3.zero;
    protected AudioSource _audioSource = null;
    /// <summary>
    /// True from ObjectOn until a subclass's ending coroutine clears it. Damage handlers return
    /// early while it is false.
    /// </summary>
    protected bool _canAttack = false;
    /// <summary>
    /// Running end-of-throw coroutine. Subclasses start one only while this is null, and ObjectOn
    /// clears it.
    /// </summary>
    protected IEnumerator _offEventProc = null;

    protected CWolf _targetWolf = null;
    protected CVihicle _targetVihicle = null;

    public const string groundTag = "ground";
    public const string wolfTag = "wolf";
    public const string vihicleTag = "vihicle";

    protected float _atkValue = 0.0f;
    protected float _damge = 0.0f;
    protected POOL_NAME _poolName;

    protected bool _isMaxPower = false;
    protected bool _isCritical = false;
    /// <summary>
    /// Hits landed in the current throw. Reset in InitBall; subclasses use it to decide whether the
    /// camera shakes.
    /// </summary>
    protected short _attackCount = 0;

    protected float _speed = 0.0f;
    protected IEnumerator _movePorc = null;
    protected Vector3 _addForceDirection = Vector3.zero;
    protected Vector3 _prePos = Vector3.zero;
    /// <summary>
    /// Flight flag set by ObjectOn. Clearing it ends the subclass MoveProc loop.
    /// </summary>
    protected bool _isMove = false;
    protected Vector3 _start = Vector3.zero;
    protected Vector3 _mid = Vector3.zero;
    protected Vector3 _end = Vector3.zero;
    protected Vector3 _calcPosition = Vector3.zero;
    protected float _maxSpeed = 0.0f;
    protected float _endmaxSpeed = 0.0f;
    protected float _minSpeed = 0.0f;
    protected float _deltaTime = 0.0f;
    protected Vector3 _windDirection = Vector3.zero;
    /// <summary>
    /// Set by subclasses to end their RotateProc loop.
    /// </summary>
    protected bool _rotateeStop = false;

    protected CWeapon _mainWeapon = null;
    protected bool _isMainWeapon = false;

    public Renderer _renderer = null;
    public TrailRenderer[] _trail = null;
    public ParticleSystem _fullChargeParticle = null;
    public ParticleSystem[] _sparkleParticle = null;
    public GameObject[] _ignoreParticles = null;    // to prevent particles preloading cost until each skill touch.
    
    /// <summary>
    /// Reference ball speed. Flight speed is _addSpeed times ball speed divided by 5.
    /// </summary>
    protected static float _baseSpeed = 5.0f;
    protected float _reduceSpeedTime = 2.0f;

    /// <summary>
    /// Remaining hits per wolf _index for the current throw; ObjectOn clears it.
    /// </summary>
    protected Dictionary<uint, uint> _wolfAttackInfo = new Dictionary<uint, uint>();
    /// <summary>
    /// Hits allowed on each wolf per throw. ObjectOn sets it to 1.
    /// </summary>
    public uint _hitsPerWolf
    {
        get;
        private set;
    }

    protected int _level;
    protected int _criticalPercent;

    public override void Awake()
    {
        base.Awake();

        _rigidBody = _transform.GetComponent<Rigidbody>();
        _collider = _transform.GetComponent<Collider>();
        _audioSource = _transform.GetComponent<AudioSource>();

        // Ball level, read once in Awake, which fixes the critical chance for this instance.
        _level = StageManager.Instance._player.GetBallProperty._level;

        # region Critical_percent
        // Each level adds 7: level 1 gives 20 and level 10 gives 83. IsCritical draws from 0 to
        // 999, so these are per-thousand chances (20 means 2%). Levels outside 1 to 10 leave the
        // value at 0, which means no critical hits.
        switch (_level)
        {
            case 1:
                _criticalPercent = 20;
                break;

            case 2:
                _criticalPercent = 27;
                break;

            case 3:
                _criticalPercent = 34;
                break;

            case 4:
                _criticalPercent = 41;
                break;

            case 5:
                _criticalPercent = 48;
                break;

            case 6:
                _criticalPercent = 55;
                break;

            case 7:
                _criticalPercent = 62;
                break;

            case 8:
                _criticalPercent = 69;
                break;

            case 9:
                _criticalPercent = 76;
                break;

            case 10:
                _criticalPercent = 83;
                break;
        }
        # endregion
    }

    Aim _aim = null;
    bool _isDestroyIgnoreParticles = false;
    public override void InitBall(Vector3 position, Vector3 endpos, float atk, Aim aim, CWeapon main = null)
    {
        _aim = aim;

        // Detaching the aim stops it from moving with its former parent. OffAim later returns it.
        if (null != aim)
            _aim._transform.parent = null;

        _endPos = endpos;
        _transform.forward = TouchManager.Instance.SlingForward;
        _transform.position = position;
        _atkValue = atk;
        // A full gauge (1 or more) makes this a charged throw. A charged throw uses the charged
        // damage formula and shows the charge effects.
        _isMaxPower = TouchManager.Instance._powerGuage >= 1.0f;
        _attackCount = 0;

        // A weapon given a main weapon counts as secondary and plays no launch sound in ObjectOn.
        if (null != main)
        {
            _isMainWeapon = false;
            _mainWeapon = main;
        }
        else
        {
            _isMainWeapon = true;
            _mainWeapon = null;
        }

        // These objects are destroyed on the first launch of each instance. The flag keeps later
        // launches from the pool from repeating it.
        if (!_isDestroyIgnoreParticles){
            for(int i =0; i< _ignoreParticles.Length; ++i){
                Destroy(_ignoreParticles[i]);
            }

            _isDestroyIgnoreParticles = true;
        }

        ObjectOn();
    }

    private float _addDamagePercent = 0.0f;
    public override void ObjectOn()
    {
        for (int i = 0; i < _trail.Length; ++i)
        {
            // Clearing the trails stops a reused object from drawing a streak from where it was
            // last used.
            _trail[i].Clear();
            _trail[i].enabled = true;
        }

        _isMove = true;
        _canAttack = true;
        _offEventProc = null;

		_hitsPerWolf = 1;

		_gameobject.SetActive(true);

        if (_isMainWeapon == true)
        {
            // Only main weapons play a launch sound, so secondary weapons do not repeat it. Pool
            // names not listed here play nothing.
            switch (_poolName)
            {
                case POOL_NAME.STONE:
                case POOL_NAME.LOG:
                case POOL_NAME.IRONBALL:
                case POOL_NAME.BOWLINGBALL:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.IRON_SHOT);
                    break;

                case POOL_NAME.BOMB:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOMB_SHOT);
                    break;
                case POOL_NAME.BEAR:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WEAPON_LSHOT);
                    break;
                case POOL_NAME.VOODOO_DOLL:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.VOODOO_SHOT);
                    break;
                case POOL_NAME.BATTLEAXE:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BATTLEAXE);
                    break;
                case POOL_NAME.PLUNGER:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.PLUNGERSHOT);
                    break;
                case POOL_NAME.FIRE_JAR:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.FIRE_JAR);
                    break;
                case POOL_NAME.DAGGER:
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.DAGGER);
                    break;
            }
        }

        if (_isMaxPower == true)
        {
            _fullChargeParticle.gameObject.SetActive(true);
            _fullChargeParticle.Play();
            for (int i = 0; i < _sparkleParticle.Length; ++i)
                _sparkleParticle[i].Play();
        }

        // Resetting the hit map lets every wolf be hit again in the new throw.
        _wolfAttackInfo.Clear();
        _targetWolf = null;
        _targetVihicle = null;
    }

    protected void OffAim()
    {
        // Does nothing when there is no aim or it was already returned, since _aim is cleared
        // after the first call.
        if (null == _aim)
            return;

        _aim.ObjectOff();
        _aim = null;
    }

    protected float GetDamage(bool isCharging, float damagePercent = 1.0f)
    {
        // Charged damage is ceil((atk × (1 + r) × _attackIncrease + atk × _addDamage) ×
        // damagePercent) and never critical. For example, atk 100, r 0, increase 1 and _addDamage
        // 0.5 give 150. The float Random.Range includes both ends, so r spans -5% to +6%.
        if (isCharging == true)
        {
            _isCritical = false;
            _damge = _atkValue * StageManager.Instance._addDamage;
            return Mathf.Ceil((_atkValue * (1.0f + Random.Range(-0.05f, 0.06f)) * StageManager.Instance._attackIncrease + _damge) * damagePercent);
        }
        else
        {
            // On an uncharged critical the value is multiplied by 5, so atk 100 with r 0 and
            // increase 1 gives 500 instead of 100. Both results are rounded up.
            if (IsCritical() == true)
                return Mathf.Ceil(_atkValue * 5.0f * (1.0f + Random.Range(-0.05f, 0.06f)) * StageManager.Instance._attackIncrease * damagePercent);
            else
                return Mathf.Ceil(_atkValue * (1.0f + Random.Range(-0.05f, 0.06f)) * StageManager.Instance._attackIncrease * damagePercent);
        }
    }

    bool IsCritical()
    {
        // Side effect: the roll is stored in _isCritical, which the subclasses pass to the wolf
        // along with the damage.
        _isCritical = Random.Range(0, 1000) < _criticalPercent;

        return _isCritical;
    }

    public virtual void SetMultiWeaponCombo(bool isAttack){ }

    public override void ObjectOff()
    {
        // Subclasses call this before returning the object to the pool.
        if (null != _mainWeapon)
            _mainWeapon = null;
    }
}
