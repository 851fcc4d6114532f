/*
 * Moves a mount that carries a wolf rider along its lane. InitVihicle copies the rider's speed and
 * boss flag, and ObjectOn starts MoveProc, which advances the mount each frame while its status is
 * MOVE. While ridden, the mount cannot be hit. SetWolfRiderDeath turns it into a faster riderless
 * runner that becomes damageable after 0.5 seconds and damages the player when it reaches its
 * touch position. _hp starts at 0, so the first accepted hit kills it; MoveProc then ends and
 * starts DeathProc.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class CVihicle : CObject
{
    /// <summary>
    /// Set to null once the rider dies or attacks the house.
    /// </summary>
    protected CWolf _wolfRider;
    /// <summary>
    /// Multiplier from the boss meat skill, applied to the walk clip and to ridden movement; 1 is
    /// normal.
    /// </summary>
    public float _bossMeatSpeed
    {
        get;
        protected set;
    }
    public bool _hasRider
    {
        get;
        private set;
    }
    private Animation _animation;
    /// <summary>
    /// Index 0 is idle, 1 walk, 2 attack, 3 hit, 4 run and 5 s_hit.
    /// </summary>
    protected string[] _animationName = { "idle", "walk", "attack", "hit", "run", "s_hit" };
    protected string _preClipName = string.Empty;
    private bool _isBoss;
    /// <summary>
    /// Stays false while ridden, and becomes true 0.5 seconds after the rider dies.
    /// </summary>
    protected bool _canDamage;
    protected AudioSource _audioSource;
    private Renderer _renderer;
    private uint _lineNumber;
    protected VIHICLE_PROPERTY _property;
    protected float _hp;
    private CObject _bloodGush;
    protected CSoldier _target;
    private bool _isCritical;
    private WaitForSeconds _wait;
    private WaitForSeconds _canDamageWait = new WaitForSeconds(.5f);
    private IEnumerator _moveProc;
    private IEnumerator _deathProc;
    private GameObject _shadow;
    protected POOL_NAME _poolName;
    protected Collider _collider;
    private float _throwPower = 200f;

    /// <summary>
    /// A static counter shared by all vehicles; each InitVihicle takes the next value as _index.
    /// </summary>
    private static uint _wholeIndex;

    public uint _index
    {
        get;
        private set;
    }
    public bool _isDeath
    {
        get;
        private set;
    }

    public Transform _seatTr
    {
        get;
        private set;
    }

    public STATUS _status
    {
        get;
        protected set;
    }

    private StringBuilder _rendererName = new StringBuilder("renderer");

    public override void Awake()
    {
        base.Awake();
        _animation = _transform.GetComponent<Animation>();
        _collider = _transform.GetComponent<Collider>();

        // The renderer child is optional, so later uses check it for null.
        Transform temp = _transform.FindChild(_rendererName.ToString());
        if (null != temp)
            _renderer = _transform.FindChild(_rendererName.ToString()).GetComponent<Renderer>();

        _audioSource = _transform.GetComponent<AudioSource>();
        _shadow = _transform.FindChild("shadow").gameObject;
        _seatTr = _transform.FindChild("body");
        // The pause after death before ObjectOff.
        _wait = new WaitForSeconds(10);
    }

    public void SetStatus(STATUS status)
    {
        _status = status;
    }

    public float SetAnimation(string clipName)
    {
        if (null != _animation && !_preClipName.Equals(clipName))
        {
            _animation.Stop();
            _animation.Play(clipName);
            _preClipName = clipName;
            return _animation.GetClip(clipName).length;
        }
        return 0;
    }

    public override void InitVihicle(VIHICLE_PROPERTY property, Vector3 position, Vector3 forward, CWolf wolf, Vector3 scale)
    {
        _wolfRider = wolf;
        _hasRider = true;
        _preClipName = string.Empty;
        _property = property;
        // With hp 0, the first hit that SetDamage accepts kills the mount.
        _hp = 0;
        _transform.forward = forward;
        _transform.localScale = scale;
        _transform.position = position;
        _index = _wholeIndex++;
        _speed = _wolfRider._property._speed;
        _isBoss = wolf._isBoss;
        ObjectOn();
    }

    public override void ObjectOn()
    {
        // While ridden, the collider is off, damage is refused and the shadow is hidden.
        _collider.enabled = false;
        _canDamage = false;
        _gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._liveLayer;
        InitAnimationSpeed();
        if (null != _renderer)
            _renderer.enabled = true;
        _isDeath = false;
        _gameobject.SetActive(true);
        _shadow.SetActive(false);
        _moveProc = MoveProc();
        StartCoroutine(_moveProc);
    }

    public void SetBossMeatSkill(float value, bool isFast)
    {
        _bossMeatSpeed = value;
        _animation[_animationName[1]].speed = value;
    }

    public void InitAnimationSpeed()
    {
        _bossMeatSpeed = 1;
        _animation[_animationName[1]].speed = 1;
    }

    private IEnumerator MoveProc()
    {
        SetStatus(STATUS.MOVE);
        SetAnimation(_animationName[1]);
        while (!_isDeath)
        {
            switch (_status)
            {
                case STATUS.MOVE:
                    // Boss mounts do not move themselves, and the rider's throw pauses movement.
                    // Ridden speed is scaled by the meat and thunder multipliers.
                    if (!_isBoss && _hasRider && !_wolfRider._nowThrowing)
                        _transform.Translate(Vector3.forward * _speed * _bossMeatSpeed * _wolfRider._thunderMoveSpeed * Time.deltaTime);
                    else if (!_hasRider)
                    {
                        _transform.Translate(Vector3.forward * _speed * Time.deltaTime);
                        // When CheckTouchPos returns false, CheckPointTouch damages the player and
                        // stops this coroutine, so DeathProc is not started on that path.
                        if(!SingletonMonoBehaviour<StageManager>.Instance.CheckTouchPos(_lineNumber, _transform.position.z))
                        {
                            CheckPointTouch();
                        }
                    }
                    break;
            }
            yield return null;
        }
        // The loop ends only on _isDeath, so a kill from SetDamage shows up here one frame later.
        _deathProc = DeathProc();
        StartCoroutine(_deathProc);
        _moveProc = null;
    }

    public void SetBossIdle()
    {
        SetStatus(STATUS.IDLE);
        SetAnimation(_animationName[0]);
    }

    private IEnumerator _knockBackProc;
    private float _knockBackLength;
    private float _speed;

    public void CheckKnockBack()
    {
        if (_knockBackProc != null)
        {
            StopCoroutine(_knockBackProc);
            _knockBackProc = null;
        }
    }

    public void KnockBack(float length, float knockbackLength, bool isCritical)
    {
        // length is the slide's duration: fsSpeed = 1 / length, so 0.5 brings fs to 1 after 0.5
        // seconds. knockbackLength is the starting slide speed.
        _knockBackLength = length;
        if (_knockBackProc != null)
        {
            StopCoroutine(_knockBackProc);
        }
        _knockBackProc = KnockBackProc(knockbackLength, isCritical);
        StartCoroutine(_knockBackProc);
    }

    private IEnumerator KnockBackProc(float knockbackLength, bool isCritical)
    {
        // KNOCKBACK stops MoveProc from advancing until this coroutine sets MOVE again.
        SetStatus(STATUS.KNOCKBACK);
        float fs = 0;
        float fsSpeed = 1f / _knockBackLength;
        float maxLength = knockbackLength;
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(.1f, .15f, 1);
        // Cleared so the hit clip replays even if it is already the current clip.
        _preClipName = string.Empty;
        float length = 0;
        if (isCritical)
        {
            length = SetAnimation(_animationName[3]);
        }
        else
        {
            length = SetAnimation(_animationName[5]);
        }
        if (isCritical)
        {
            // A critical hit slides the mount backward, easing the speed from maxLength toward 0
            // as fs grows.
            while (fs < 1)
            {
                fs += Time.deltaTime * fsSpeed;
                _transform.Translate(-Vector3.forward * knockbackLength * Time.deltaTime);
                knockbackLength = NGUIMath.SpringLerp(maxLength, 0, 30, fs);
                yield return null;
            }
        }
        else
        {
            // A normal hit only waits the clip's length without moving.
            while (fs < length)
            {
                fs += Time.deltaTime;
                yield return null;
            }
        }
        SetAnimation(_animationName[1]);
        _knockBackProc = null;
        SetStatus(STATUS.MOVE);
    }

    private IEnumerator DeathProc()
    {
        // Stops any knockback so it cannot set MOVE after death.
        CheckKnockBack();
        SetStatus(STATUS.DEATH);
        _animation.Stop();
        _collider.enabled = false;
        // Waits one frame before the mesh is thrown.
        yield return null;
        ThrowMesh(_throwPower, 3, 2f * _transform.localScale.x);
        if (null != _renderer)
            _renderer.enabled = false;
        if (SingletonMonoBehaviour<GameManager>.Instance.isBlood)
        {
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODGROUND).SetPosition(_transform);
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODELEMENT).SetPosition(_transform);
        }
        else
        {
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODGROUNDALL).SetPosition(_transform);
            SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.BLOODELEMENTALL).SetPosition(_transform);
        }
        if (null != _bloodGush)
        {
            _bloodGush.ObjectOff();
            _bloodGush = null;
        }
        PlayDeathSound();
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(.2f, .2f, 1);
        _shadow.SetActive(false);
        SingletonMonoBehaviour<StageManager>.Instance.TimeScale();
        // Waits 10 seconds before ObjectOff.
        yield return _wait;
        _deathProc = null;
        ObjectOff();
    }

    public void SetWolfRiderDeath()
    {
        // Copies the rider's line before dropping the rider, because MoveProc's touch check needs
        // it.
        _lineNumber = _wolfRider._lineNumber;
        _collider.enabled = true;
        SetStatus(STATUS.MOVE);
        SetAnimation(_animationName[4]);
        // A riderless mount runs at double speed.
        _speed *= 2;
        _wolfRider = null;
        _hasRider = false;
        _shadow.SetActive(true);
        // After 0.5 seconds CanDamageProc makes the mount damageable.
        StartCoroutine("CanDamageProc");
    }

    public void SetWolfRiderAttackHouse()
    {
        if (_moveProc != null)
        {
            StopCoroutine(_moveProc);
        }
        _wolfRider = null;
        _hasRider = false;
        ObjectOff();
    }

    private IEnumerator CanDamageProc()
    {
        yield return _canDamageWait;
        _canDamage = true;
    }

    public override void ObjectOff()
    {
        // Only hides the shadow and clears references; the game object stays active here.
        if (_shadow.activeSelf)
        {
            _shadow.SetActive(false);
        }
        _target = null;
        _bloodGush = null;
    }

    public bool SetDamage(float damage, bool isKnockback = false, bool isCritical = false, Vector3? point = null)
    {
        // Returns false while the mount cannot be damaged. A mount already in DEATH returns true.
        if (!_canDamage) return false;
        _isCritical = isCritical;
        switch (_status)
        {
            case STATUS.DEATH:
                return true;
        }

        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF_HIT).SetPosition(_transform, 0, true, point);

        _hp -= damage;

        // Returns true on the kill; MoveProc sees _isDeath and starts DeathProc.
        if (_hp <= 0 && !_isDeath)
        {
            _isDeath = true;
            _gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._deathLaer;
            return true;
        }
        return false;
    }

    public virtual void ReAttack()
    {
    }

    public virtual void PlayDeathSound()
    {
    }

    protected virtual void ThrowMesh(float power, float delay = 3, float scale = 2f)
    {
    }

    public void CheckPointTouch()
    {
        _animation.Stop();
        // Damages the player by the property's attack and stops movement without running
        // DeathProc.
        SingletonMonoBehaviour<StageManager>.Instance._player.SetDamage(_property._atk);
        if(_moveProc != null)
        {
            StopCoroutine(_moveProc);
            _moveProc = null;
        }
        ObjectOff();
    }
}
