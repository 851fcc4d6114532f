/*
 * Drives one pooled thrown log. ObjectOn resets it and starts RotateProc, which spins and wobbles
 * it, and MoveProc, which flies it along a wind-shifted curve to _endPos. Either the end of that
 * flight or a ground trigger starts OffEventProc, and only one run is active at a time.
 * OffEventProc stops the flight and spin, rolls the log along the flattened throw direction, then
 * runs BreakLogProc to scatter and sink the bit pieces before returning the log to the pool. While
 * _canAttack holds, trigger contacts damage wolves, up to a per-wolf hit count, and riderless
 * vehicles. Scripted motion in every coroutine is multiplied by BossSkillManager._bossIce, so a
 * value of zero halts it.
 */
#region

using System.Collections;

using UnityEngine;

#endregion

public class Log : CWeapon
{
    public Transform _bitsParent;

    public GameObject[] _bits;

    public Rigidbody[] _throwMeshs;

    private float shakeAmount = 5.0f;

    private WaitForSeconds _wait;

    private Vector3 _velocity;

    private float _downSpeed = 0.25f;

    private bool _isGround;

    private Vector3 _startForward;

    private Vector3 _randomDir;

    private Vector3 _initPos;

    private Quaternion _initRot;

    private IEnumerator _breakLogProc;

    public override void Awake()
    {
        base.Awake();

        _poolName = POOL_NAME.LOG;

        // The collider is trigger-only and gravity is off, because MoveProc sets the position
        // every frame and contacts only need to raise OnTriggerEnter.
        _collider.isTrigger = true;
        _rigidBody.useGravity = false;

        // Cached 2-second wait that BreakLogProc holds before freezing the scattered bits.
        _wait = new WaitForSeconds(2.0f);

        _initPos = Vector3.zero;
        _initRot = Quaternion.identity;
    }

    public override void ObjectOn()
    {
        base.ObjectOn();

        // _bits and _throwMeshs are indexed together here, so _throwMeshs needs at least as many
        // entries as _bits. Bits start hidden at their rest pose and non-kinematic so
        // BreakLogProc's explosion force can move them.
        for(int x = 0; x < _bits.Length; ++x)
        {
            _bits[x].SetActive(false);
            _bits[x].transform.localPosition = _initPos;
            _bits[x].transform.localRotation = _initRot;

            _throwMeshs[x].isKinematic = false;
        }

        // The throw direction is flattened to the horizontal plane and OffEventProc later faces
        // and rolls the log along it. For example, (0, 0.6, 0.8) becomes (0, 0, 0.8) and then (0,
        // 0, 1).
        _startForward = SingletonMonoBehaviour<TouchManager>.Instance.SlingForward;
        _startForward.y = 0.0f;
        _startForward = _startForward.normalized;

        _isGround = false;

        _renderer.enabled = true;

        StartCoroutine("RotateProc");

        _movePorc = MoveProc();
        StartCoroutine(_movePorc);

        _velocity = Vector3.zero;
    }

    private IEnumerator RotateProc()
    {
        Vector3 temp = Random.insideUnitSphere;

        float deltaTime = 0.0f;

        // Rigidbody rotation is frozen so physics does not fight the scripted spin. It is released
        // once OffEventProc sets _rotateeStop and this loop exits.
        _rigidBody.constraints = RigidbodyConstraints.FreezeRotation;

        _rotateeStop = false;
        while(_rotateeStop == false)
        {
            // With _bossIce at zero the spin stops and the wobble below is skipped.
            deltaTime = Time.deltaTime * BossSkillManager._bossIce;

            // Spins 900 degrees per scaled second around the local right axis, which is 15 degrees
            // in a 1/60 s frame at a multiplier of 1.
            _transform.Rotate(Vector3.right, 900.0f * deltaTime, Space.Self);

            if(_isGround == false && deltaTime > 0.0f)
            {
                // Only while airborne: adds up to shakeAmount degrees of random wobble to the x
                // and y Euler angles each frame, with z zeroed.
                temp = Random.insideUnitSphere * shakeAmount;
                temp.z = 0.0f;
                _transform.localRotation = Quaternion.Euler(_transform.localRotation.eulerAngles + temp);
            }

            yield return null;
        }

        _rigidBody.constraints = RigidbodyConstraints.None;
    }
    private IEnumerator MoveProc()
    {
        float fs = 0.0f;
        float speedFs = 0.0f;

        bool isHalf = false;


        // The curve runs from the current position to _endPos through a control point 40% of the
        // way along, raised to 1.2 times the touch ball height.
        _start = _transform.position;
        _end = _endPos;

        _mid = _start + (_end - _start) * 0.4f;
        _mid.y = SingletonMonoBehaviour<TouchManager>.Instance._ballHeight * 1.2f;

        // Speed scales TouchManager's _addSpeed by the player's ball speed relative to
        // CWeapon._baseSpeed. Because fs gains deltaTime * _speed per frame, the flight lasts
        // roughly 1 / _speed scaled seconds.
        _speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed *
                          (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / CWeapon._baseSpeed);
        _maxSpeed = _speed * 1.0f;
        _minSpeed = _speed * 0.9f;
        _endmaxSpeed = _speed * 1.2f;

        _addForceDirection = _transform.position;

        _windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;
        // Exits when fs passes 1, or earlier when OffEventProc clears _isMove after a ground hit.
        while(fs <= 1.0f && _isMove)
        {
            _deltaTime = Time.deltaTime * BossSkillManager._bossIce;

            // Wind shifts the end point every frame, so the remaining path drifts with it.
            _end += _windDirection * _deltaTime;

            _prePos = _transform.position;

            // The nested Lerp gives (1-fs)^2*start + fs(1-fs)*mid + fs*end. At fs = 0.5 that is
            // 0.25 start + 0.25 mid + 0.5 end.
            _calcPosition = Vector3.Lerp(_start, _mid, fs);
            _calcPosition = Vector3.Lerp(_calcPosition, _end, fs);

            _transform.position = _calcPosition;

            // Holds the displacement made in this frame.
            _addForceDirection = _calcPosition - _prePos;

            // In the first half, speed falls from _maxSpeed to _minSpeed (0.9x) as speedFs gains 2
            // per scaled second, so it reaches the minimum after 0.5 s.
            if(fs <= 0.5f)
            {
                speedFs += _deltaTime * 2.0f;
                _speed = Mathf.Lerp(_maxSpeed, _minSpeed, speedFs);
            }
            else
            {
                // speedFs is reset once at the halfway point, so the second ramp, a spring ease
                // toward _endmaxSpeed (1.2x), starts from zero.
                if(isHalf == false)
                {
                    speedFs = 0.0f;
                    isHalf = true;
                }

                speedFs += _deltaTime * 2.0f;
                _speed = NGUIMath.SpringLerp(_minSpeed, _endmaxSpeed, 5.0f, speedFs);
            }

            fs += _deltaTime * _speed;

            yield return null;
        }

        _isMove = false;

        OffAim();

        // This guard keeps a ground trigger and the end of the flight from running OffEventProc
        // twice.
        if (_offEventProc == null)
        {
            _offEventProc = OffEventProc();
            StartCoroutine(_offEventProc);
        }
    }

    IEnumerator BreakLogProc()
    {
        // Shows the bits at the log's spot and pushes each one away from a point below and offset
        // from the parent, using a random upward-leaning direction, so the pieces fly up and
        // outward.
        _bitsParent.localPosition = Vector3.zero;

        for (int x = 0; x < _bits.Length; ++x)
        {
            _bits[x].SetActive(true);
        }

        for (int x = 0; x < _throwMeshs.Length; ++x)
        {
            _randomDir = new Vector3(Random.Range(-10.0f, 10.0f), Random.Range(1.0f, 10.0f), Random.Range(-10.0f, 10.0f)).normalized;
            // ForceMode.Acceleration makes the push independent of each piece's mass.
            _throwMeshs[x].AddExplosionForce(500.0f, _bitsParent.position - _randomDir, 300.0f, 5.0f, ForceMode.Acceleration);
        }

        yield return _wait;

        for(int x = 0; x < _throwMeshs.Length; ++x)
        {
            // Making the pieces kinematic stops their physics, so the scripted sink below carries
            // them with the parent: 2 units down over 1 / _downSpeed = 4 scaled seconds.
            _throwMeshs[x].isKinematic = true;
        }

        Vector3 start = _bitsParent.position;
        Vector3 endPos = start;
        endPos.y -= 2.0f;
        float fs = 0.0f;
        while(fs < 1.0f)
        {
            fs += Time.deltaTime * _downSpeed * BossSkillManager._bossIce;

            _bitsParent.position = Vector3.Lerp(start, endPos, fs);

            yield return null;
        }

        // Clearing the handle releases OffEventProc, which is waiting on it.
        _breakLogProc = null;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();

        // Returns this instance to the pool under POOL_NAME.LOG, which Awake set.
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    private void OnTriggerEnter(Collider col)
    {
        // Tags are lower-cased before they are matched against the tag constants.
        switch(col.tag.ToLower())
        {
            // 지면
            case groundTag:
                if (_offEventProc == null)
                {
                    _offEventProc = OffEventProc();
                    StartCoroutine(_offEventProc);
                }
                break;

            // 늑대
            case wolfTag:
                // No damage is dealt once OffEventProc has closed the attack window.
                if (_canAttack == false)
                {
                    return;
                }

                bool isAttack = true;

                uint index = 0;
                _targetWolf = col.transform.GetComponent<CWolf>();
                index = _targetWolf._index;

                // Per-wolf hit budget keyed by wolf _index. The first contact stores _hitsPerWolf
                // and always hits, and later contacts hit only while the stored count is above
                // zero. For example, with _hitsPerWolf 2, contacts one and two deal damage and
                // each takes one off the count, and the third is ignored.
                if(_wolfAttackInfo.ContainsKey(index))
                {
                    if(_wolfAttackInfo[index] <= 0)
                    {
                        isAttack = false;
                    }
                }
                else
                {
                    _wolfAttackInfo.Add(index, _hitsPerWolf);
                }

                if(isAttack)
                {
                    _targetWolf.SetDamage(GetDamage(_isMaxPower, 1.0f), true, _isMaxPower, _transform.position, 50.0f, true, _isCritical);

                    ++_attackCount;
                    --_wolfAttackInfo[index];

                    // Full-power hits pick LOG_HIT1 or LOG_HIT2 at random, and other hits use
                    // LOG_HIT3.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? (Random.Range(0, 2) == 0 ? AUDIOCLIP.LOG_HIT1 : AUDIOCLIP.LOG_HIT2) : AUDIOCLIP.LOG_HIT3);
                }
                break;

            // 차량
            case vihicleTag:
                if (_canAttack == false)
                {
                    return;
                }

                _targetVihicle = col.transform.GetComponent<CVihicle>();
                // A vehicle with a rider takes no damage from the log. Riderless vehicles have no
                // hit limit per throw.
                if(_targetVihicle._hasRider == true)
                {
                    return;
                }

                _targetVihicle.SetDamage(GetDamage(_isMaxPower, 1.0f), true, _isMaxPower, _transform.position);

                ++_attackCount;

                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? (Random.Range(0, 2) == 0 ? AUDIOCLIP.LOG_HIT1 : AUDIOCLIP.LOG_HIT2) : AUDIOCLIP.LOG_HIT3);
                break;
        }
    }

    IEnumerator OffEventProc()
    {
        // Trails switch off and the flight ends at once. Setting _isGround stops RotateProc's
        // wobble but not its spin.
        for(int x = 0; x < _trail.Length; ++x)
        {
            _trail[x].enabled = false;
        }

        if (_isMove)
        {
            _isMove = false;
        }

        _isGround = true;
        _transform.forward = _startForward;

        Vector3 start = _transform.position;
        float distance = 45;

        // Rolls along the flattened throw direction at 10 units per scaled second. It stops once
        // it is sqrt(45), about 6.7 units, from where this coroutine began, or when _canAttack is
        // cleared.
        while ((_transform.position - start).sqrMagnitude < distance && _canAttack)
        {
            _transform.Translate(_startForward * 10.0f * Time.deltaTime * BossSkillManager._bossIce, Space.World);

            yield return null;
        }

        if (_breakLogProc == null)
        {
            _breakLogProc = BreakLogProc();
            StartCoroutine(_breakLogProc);
        }

        if(_isMaxPower)
        {
            _fullChargeParticle.gameObject.SetActive(false);

            for (int x = 0; x < _sparkleParticle.Length; ++x)
            {
                _sparkleParticle[x].Stop();
            }
        }

        // From here on, triggers deal no damage, RotateProc exits and restores rotation freedom,
        // and the log body is hidden while the bits stay visible.
        _canAttack = false;

        _rotateeStop = true;

        _renderer.enabled = false;

        // Waits for BreakLogProc to finish. _offEventProc is cleared before ObjectOff so that a
        // reused log can start this coroutine again.
        while (_breakLogProc != null)
        {
            yield return null;
        }

        _offEventProc = null;

        ObjectOff();
    }
}
