/*
 * Pooled throwable weapon that flies along a wind-drifted arc toward _endPos, spinning while
 * airborne, and damages wolves and unridden vehicles it collides with. ObjectOn starts RotateProc
 * and MoveProc, and MoveProc ends the spin when the flight finishes or a collision clears _isMove.
 * Ground contact starts DelayExplosionPrc, which waits for a hit or for seven seconds. That path,
 * or a finished flight that landed a hit, leads to OffEventProc, which hides the doll and after
 * 1.3 seconds calls ObjectOff to stop leftover coroutines and return it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class VoodooDoll : CWeapon
{
    /// <summary>
    /// Set to a 1.3-second wait in ObjectOn; OffEventProc yields it before despawning, so ObjectOn
    /// must have run first.
    /// </summary>
    WaitForSeconds _wait;
    /// <summary>
    /// Set after the first wolf hit; from then on OnCollisionEnter ignores every collision until
    /// ObjectOn clears it.
    /// </summary>
    bool _isTriggerEnter;
    /// <summary>
    /// Handle of the running DelayExplosionPrc; non-null also marks a pending delayed explosion,
    /// which stops MoveProc and later ground contacts from starting another.
    /// </summary>
    IEnumerator _delayExplosion;
    /// <summary>
    /// Allows at most one GROUNDBOOM dust burst per throw, whether it comes from a wolf hit or from
    /// OffEventProc.
    /// </summary>
    bool _isParticleShot;
    public Animation _ani;
    /// <summary>
    /// Second channel, so the voodoo hit clip plays alongside the regular hit clip on _audioSource.
    /// </summary>
    public AudioSource _audioSource2;
    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.VOODOO_DOLL;
    }
    void Start()
    {
        // The animation is kept stopped here so it plays only during DelayExplosionPrc.
        _ani.playAutomatically = false;
        _ani.Stop();
    }
    public override void ObjectOn()
    {
        base.ObjectOn();
        // Per-throw state is reset here because the same doll is reused from the pool.
        _isParticleShot = false;
        _wait = new WaitForSeconds(1.3f);
        _isTriggerEnter = false;
        _renderer.enabled = true;
        StartCoroutine("RotateProc");
        // Kept in _movePorc so ObjectOff can stop the flight early.
        _movePorc = MoveProc();
        StartCoroutine(_movePorc);
    }
    IEnumerator RotateProc()
    {
        // Physics rotation is frozen while the script spins the doll by hand, at 360 degrees per
        // second about world X times _bossIce. It is released afterwards so the doll can tumble
        // after landing.
        _rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        _rotateeStop = false;
        while (!_rotateeStop)
        {
            _transform.Rotate(Vector3.right * 360.0f * Time.deltaTime * BossSkillManager._bossIce, Space.World);
            yield return null;
        }
        _rigidBody.constraints = RigidbodyConstraints.None;
    }
    IEnumerator MoveProc()
    {
        float fs = 0;
        float speedFs = 0;
        bool isHalf = false;
        _start = _transform.position;
        _end = _endPos;
        // The arc's control point sits 30% of the way to the target, raised to TouchManager's
        // _ballHeight.
        _mid = _start + (_end - _start) * 0.3f;
        _mid.y = SingletonMonoBehaviour<TouchManager>.Instance._ballHeight;
        // Base speed is TouchManager's _addSpeed scaled by the player's ball speed relative to
        // _baseSpeed; during the flight the speed varies between 0.8 and 1.2 times this value.
        _speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed * (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / _baseSpeed);
        _maxSpeed = _speed * 1.2f;
        _endmaxSpeed = _speed * 1.2f;
        _minSpeed = _speed * 0.8f;
        _addForceDirection = _transform.position;
        _windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;
        while (fs <= 1.0f && _isMove)
        {
            // All flight timing is scaled by BossSkillManager._bossIce.
            _deltaTime = Time.deltaTime * BossSkillManager._bossIce;
            // Wind drifts the target every frame, so the landing point moves while start and
            // control point stay fixed.
            _end += _windDirection * _deltaTime;
            _prePos = _transform.position;
            // The nested Lerp gives (1-fs)²·start + fs(1-fs)·mid + fs·end, which is the start at
            // fs 0 and the end at fs 1. With start and end at height 0, the height is
            // fs(1-fs)·_ballHeight, which is a quarter of _ballHeight at fs 0.5.
            _calcPosition = Vector3.Lerp(_start, _mid, fs);
            _calcPosition = Vector3.Lerp(_calcPosition, _end, fs);
            _transform.position = _calcPosition;
            // Displacement over the last frame; DelayExplosionPrc pushes the doll along it on
            // landing.
            _addForceDirection = _calcPosition - _prePos;

            // For the first 60% of the path, speed eases from 1.2x toward 0.8x. After that,
            // speedFs restarts once and speed rises linearly back to 1.2x, reaching it half a
            // scaled second later because speedFs grows at twice the frame time.
            if (fs <= 0.6f)
            {
                speedFs += _deltaTime * 2.0f;
                _speed = NGUIMath.SpringLerp(_maxSpeed, _minSpeed, 8, speedFs);
            }
            else
            {
                if (!isHalf)
                {
                    speedFs = 0;
                    isHalf = true;
                }

                speedFs += _deltaTime * 2.0f;
                _speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
            }
            // fs grows by _speed per scaled second, so a flight at a constant speed s lasts about
            // 1/s seconds.
            fs += _deltaTime * _speed;
            yield return null;
        }

        if (_isMaxPower)
        {
            _fullChargeParticle.gameObject.SetActive(false);
            for (int a = 0; a < _sparkleParticle.Length; a++)
                _sparkleParticle[a].Stop();
        }
        _isMove = false;
        _rotateeStop = true;
        OffAim();
        _movePorc = null;
        // Despawn starts here only after a landed hit with no pending delayed explosion; otherwise
        // this coroutine starts nothing further.
        if (_delayExplosion == null && _attackCount > 0)
        {
            _offEventProc = OffEventProc();
            StartCoroutine(_offEventProc);
        }
    }
    void OnCollisionEnter(Collision col)
    {
        if (_isTriggerEnter)
            return;

        // Tags are lowercased and compared against the constants groundTag, wolfTag and
        // vihicleTag.
        switch (col.transform.tag.ToLower())
        {
            case groundTag:
                if (_isMove)
                    _isMove = false;
                // Only one delayed explosion runs at a time; repeated ground contacts while it
                // runs start nothing new.
                if (_delayExplosion == null)
                {
                    _delayExplosion = DelayExplosionPrc();
                    StartCoroutine(_delayExplosion);
                }
                break;
            case wolfTag:
                if (!_canAttack)
                    return;

                if (_isMove)
                    _isMove = false;

                bool hitable = true;
                uint index = 0;
                _targetWolf = col.transform.GetComponent<CWolf>();
                index = _targetWolf._index;
                // Each wolf index starts with _hitsPerWolf hits, and an index whose count has
                // reached 0 is not damaged again.
                if (_wolfAttackInfo.ContainsKey(index))
                {
                    if (_wolfAttackInfo[index] <= 0)
                        hitable = false;
                }
                else
                {
                    _wolfAttackInfo.Add(index, _hitsPerWolf);
                }



                if (hitable)
                {
                    if (!_isParticleShot)
                    {
                        ((DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.GROUNDBOOM)).Init(col.transform.position);
                        _isParticleShot = true;
                    }


                    _targetWolf.SetDamage(GetDamage(_isMaxPower, 1.0f), true, _isMaxPower, col.contacts[0].point, 10.0f, true, _isCritical);
                    _attackCount++;
                    _wolfAttackInfo[index]--;
                    // A charged hit picks one of two clips at random, because Random.Range(0, 2)
                    // with ints returns 0 or 1.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? (Random.Range(0, 2) == 0 ? AUDIOCLIP.CHARGE_HIT1 : AUDIOCLIP.CHARGE_COMBO_HIT2) : AUDIOCLIP.NORMAL_HIT2);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_FIREWORKS, _audioSource2, AUDIOCLIP.VOODOO_HIT2);
                    // Every later collision of this throw returns early, so the throw deals no
                    // further collision damage.
                    _isTriggerEnter = true;
                }
                break;
            case vihicleTag:
                if (!_canAttack)
                    return;

                _targetVihicle = col.transform.GetComponent<CVihicle>();

                // A vehicle with a rider is ignored and does not stop the flight.
                if (_targetVihicle._hasRider)
                    return;
                if (_isMove)
                    _isMove = false;
                // Vehicle hits don't set _isTriggerEnter, so later contacts are still handled.
                _targetVihicle.SetDamage(GetDamage(_isMaxPower, 1.0f), true, _isMaxPower, col.contacts[0].point);
                _attackCount++;
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? (Random.Range(0, 2) == 0 ? AUDIOCLIP.CHARGE_HIT1 : AUDIOCLIP.CHARGE_COMBO_HIT2) : AUDIOCLIP.NORMAL_HIT2);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_FIREWORKS, _audioSource2, AUDIOCLIP.VOODOO_HIT2);
                break;
            default:

                break;
        }

    }
    IEnumerator DelayExplosionPrc()
    {
        for (int a = 0; a < _trail.Length; a++)
            _trail[a].enabled = false;

        float fs = 0;

        // An impulse of 200 along the last flight direction knocks the doll onward after it lands.
        _rigidBody.AddForce(_addForceDirection.normalized * 200.0f, ForceMode.Impulse);
        _ani.Play();
        // Waits up to seven seconds (not scaled by _bossIce) or until any hit lands, then hands
        // off to OffEventProc unless that is already running.
        while (fs < 7.0f && _attackCount == 0)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        _ani.Stop();

        if (_offEventProc == null)
        {
            _offEventProc = OffEventProc();
            StartCoroutine(_offEventProc);
        }
        _delayExplosion = null;
    }
    IEnumerator OffEventProc()
    {
        // The doll turns invisible and harmless at once, but stays active for the 1.3-second _wait
        // before ObjectOff.
        _renderer.enabled = false;
        _canAttack = false;
        if (!_isParticleShot)
        {
            ((DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.GROUNDBOOM)).Init(_transform.position);
            _isParticleShot = true;
        }
        // The camera shakes only when the throw hit nothing.
        if (_attackCount == 0)
        {
            SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f, false);
        }

        for (int a = 0; a < _trail.Length; a++)
            _trail[a].enabled = false;

        yield return _wait;
        _offEventProc = null;
        ObjectOff();
    }
    public override void ObjectOff()
    {
        // Clears velocity and stops leftover flight and delay coroutines so a pooled doll starts
        // still; the handles are nulled so later checks see nothing pending.
        _rigidBody.velocity = Vector3.zero;
        if (_delayExplosion != null)
        {
            StopCoroutine(_delayExplosion);
            _delayExplosion = null;
        }
        if (_movePorc != null)
        {
            StopCoroutine(_movePorc);
            _movePorc = null;
        }
        base.ObjectOff();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

}
