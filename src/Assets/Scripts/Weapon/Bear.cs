/*
 * Throws a weapon along a curved flight toward a target point; on its first ground or wolf contact
 * it turns on a CheckRange area, which deals damage through SetDamage and SetVihicleDamage, and
 * then the object returns to its pool. ObjectOn starts two coroutines. RotateProc spins the body
 * and MoveProc moves it, and MoveProc stops the spin at its end by setting _rotateeStop.
 * OnCollisionEnter halts MoveProc by clearing _isMove and starts OffEventProc once. OffEventProc
 * hides the weapon, waits for the impact sounds and calls ObjectOff.
 */
using UnityEngine;
using System.Collections;

public class Bear : CWeapon
{
    /// <summary>
    /// Hit area. ObjectOn turns it off and only an impact turns it on, so its callbacks deal damage
    /// only after the weapon lands.
    /// </summary>
    CheckRange _range = null;
    ParticleSystem _zizik = null;
    WaitForSeconds _wait = null;
    /// <summary>
    /// Set by the first ground or wolf contact, so later collisions in the same throw are ignored.
    /// </summary>
    bool _isTriggerEnter = false;
    /// <summary>
    /// Length of the last sound played by SetDamage or OffEventProc; OffEventProc waits this long
    /// before pooling the object.
    /// </summary>
    float _audioLength = 0f;
    /// <summary>
    /// Allows one DustGround effect per throw, whether it is spawned at the wolf in
    /// OnCollisionEnter or at the weapon in OffEventProc.
    /// </summary>
    bool _isParticleShot = false;

    public Bear()
    {

    }

    public override void Awake()
    {
        base.Awake();

        _poolName = POOL_NAME.BEAR;
        
        _range = _transform.FindChild("CheckRange").GetComponent<CheckRange>();
        _range._action = SetDamage;
		_range._vihicleAction = SetVihicleDamage;
        _zizik = _transform.FindChild("Bear/White Lines").GetComponent<ParticleSystem>();
    }

    public override void ObjectOn()
    {
        // Turned off before base.ObjectOn activates the GameObject, so the lines start only from
        // the explicit Play call below.
        if (_zizik.playOnAwake == true)
            _zizik.playOnAwake = false;

        base.ObjectOn();

        _isParticleShot = false;
        // The first wait in OffEventProc lasts 0.1 s. OffEventProc later replaces it with a sound
        // length, so it is rebuilt on each launch.
        _wait = new WaitForSeconds(0.1f);
        _isTriggerEnter = false;

        _renderer.enabled = true;
        _zizik.Play();
        _range.SetActive(false);
        StartCoroutine("RotateProc");

        _movePorc = MoveProc();
        StartCoroutine(_movePorc);
    }

    IEnumerator RotateProc()
    {
        // Physics rotation stays frozen while the body is turned by hand at 360 degrees per scaled
        // second about its local right axis. The freeze is lifted once MoveProc sets _rotateeStop.
        _rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        _rotateeStop = false;
        while (_rotateeStop == false)
        {
            _transform.Rotate(Vector3.right, 360.0f * Time.deltaTime * BossSkillManager._bossIce, Space.Self);
            yield return null;
        }

        _rigidBody.constraints = RigidbodyConstraints.None;
    }

    IEnumerator MoveProc()
    {
        float fs = 0.0f;
        float speedFs = 0.0f;
        bool isHalf = false;

        _start = _transform.position;
        _end = _endPos;
        // Control point 30% of the way to the target, raised to the ball height. Each frame
        // evaluates Lerp(Lerp(start, mid, fs), end, fs): fs 0 gives start, fs 1 gives end, and fs
        // 0.5 gives 0.25 start + 0.25 mid + 0.5 end.
        _mid = _start + (_end - _start) * 0.3f;
        _mid.y = TouchManager.Instance._ballHeight;

        // Touch speed scaled by ball speed over _baseSpeed (5). For example, _addSpeed 1 and ball
        // speed 5 give 1, so the maximum is 1.2 and the minimum 0.8.
        _speed = TouchManager.Instance._addSpeed * (StageManager.Instance._player.GetBallProperty._speed / _baseSpeed);
        _maxSpeed = _speed * 1.2f;
        _endmaxSpeed = _speed * 1.2f;
        _minSpeed = _speed * 0.8f;
        _addForceDirection = _transform.position;
        _windDirection = StageManager.Instance._windDirection;

        while (fs <= 1.0f && _isMove == true)
        {
            _deltaTime = Time.deltaTime * BossSkillManager._bossIce;
            // Wind moves the end point every frame, so the curve bends toward a drifting target.
            _end += _windDirection * _deltaTime;
            _prePos = _transform.position;

            _calcPosition = Vector3.Lerp(_start, _mid, fs);
            _calcPosition = Vector3.Lerp(_calcPosition, _end, fs);

            _transform.position = _calcPosition;
            // Per-frame displacement, kept as the current direction of travel.
            _addForceDirection = _calcPosition - _prePos;

            // For the first 60% of the path the speed eases from max toward min. After that,
            // speedFs restarts at 0 and the speed rises linearly back to max over 0.5 scaled
            // seconds, because speedFs grows by twice the delta.
            if (fs <= 0.6f)
            {
                speedFs += _deltaTime * 2.0f;
                _speed = NGUIMath.SpringLerp(_maxSpeed, _minSpeed, 8.0f, speedFs);
            }
            else
            {
                if (isHalf == false)
                {
                    speedFs = 0.0f;
                    isHalf = true;
                }

                speedFs += _deltaTime * 2.0f;
                _speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
            }

            // fs is progress along the curve. At speed 1 it reaches 1 and ends the loop after
            // about one scaled second.
            fs += _deltaTime * _speed;
            yield return null;
        }

        // The charge effects shown by CWeapon.ObjectOn are switched off when the flight ends.
        if (_isMaxPower == true)
        {
            _fullChargeParticle.gameObject.SetActive(false);
            for (int i = 0; i < _sparkleParticle.Length; ++i)
                _sparkleParticle[i].Stop();
        }

        _isMove = false;
        _rotateeStop = true;

        OffAim();
    }

    public override void ObjectOff()
    {
        _movePorc = null;

        base.ObjectOff();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    void OnCollisionEnter(Collision col)
    {
        if (_isTriggerEnter == true)
            return;

        switch (col.transform.tag.ToLower())
        {
            case groundTag:
                if (_isMove == true)
                    _isMove = false;

                _range.SetActive(true);

                if (null == _offEventProc)
                {
                    _offEventProc = OffEventProc();
                    StartCoroutine(_offEventProc);
                }

                _isTriggerEnter = true;
                break;
            // Wolf contact spawns the dust at the wolf and sets the flag, so OffEventProc skips
            // its own dust.
            case wolfTag:
                if (_isMove == true)
                    _isMove = false;

                _range.SetActive(true);

                if (_isParticleShot == false)
                {
                    DustGround dustGround = (DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.DUSTGROUND);
                    dustGround.Init(col.transform.position);
                    _isParticleShot = true;
                }

                if (null == _offEventProc)
                {
                    _offEventProc = OffEventProc();
                    StartCoroutine(_offEventProc);
                }

                _isTriggerEnter = true;
                break;
            default:
                break;
        }
    }

    public void SetDamage(CWolf target)
    {
        // Called by the CheckRange. It does nothing once OffEventProc clears _canAttack.
        if (_canAttack == false)
            return;

        if (_isMove == true)
            _isMove = false;

        bool isAttack = true;
        uint index = 0;

        _targetWolf = target;
        index = _targetWolf._index;

        // Each wolf gets a hit budget keyed by its _index and seeded with _hitsPerWolf (1 from
        // ObjectOn). The first contact adds 1, deals damage and drops the budget to 0, so later
        // contacts in the same throw are skipped.
        if (_wolfAttackInfo.ContainsKey(index))
        {
            if (_wolfAttackInfo[index] <= 0)
                isAttack = false;
        }
        else
            _wolfAttackInfo.Add(index, _hitsPerWolf);

        if (isAttack == true)
        {
            // GetDamage is evaluated before _isCritical is read as a later argument, so the flag
            // passed belongs to this hit.
            _targetWolf.SetDamage(GetDamage(_isMaxPower), true, _isMaxPower, null, 10.0f, true, _isCritical);
            _attackCount += 1;
            _wolfAttackInfo[index] -= 1;

            // A charged hit picks one of two hard-hit clips with even odds, since Random.Range(0,
            // 2) yields 0 or 1.
            _audioLength = SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, 
            _isMaxPower == true ? (Random.Range(0, 2) == 0) ? AUDIOCLIP.BETERAN_HIT_HARD_01 : AUDIOCLIP.BETERAN_HIT_HARD_02 : AUDIOCLIP.BEAR);
        }
    }

	public void SetVihicleDamage(CVihicle target)
	{
		if (_canAttack == false)
			return;

		_targetVihicle = target;

		// A vehicle with a rider takes no damage. Vehicles are not tracked in _wolfAttackInfo, so
		// each range callback can damage them.
		if(_targetVihicle._hasRider == true)
			return;

		if (_isMove == true)
			_isMove = false;

		_targetVihicle.SetDamage(GetDamage(_isMaxPower), true, _isMaxPower);
		_attackCount += 1;

		// The returned length is not stored, so vehicle hits do not change the final wait.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, 
		_isMaxPower == true ? (Random.Range(0, 2) == 0) ? AUDIOCLIP.BETERAN_HIT_HARD_01 : AUDIOCLIP.BETERAN_HIT_HARD_02 : AUDIOCLIP.BEAR);
	}

    IEnumerator OffEventProc()
    {
        _zizik.Stop();
        _audioLength = SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, 
        Random.Range(0, 2) == 0 ? AUDIOCLIP.DAMAGE_GROUND_01 : AUDIOCLIP.DAMAGE_GROUND_02);

        if (_isParticleShot == false)
        {
            DustGround dustGround = (DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.DUSTGROUND);
            dustGround.Init(_transform.position);
            _isParticleShot = true;
        }

        _renderer.enabled = false;

        for (int i = 0; i < _trail.Length; ++i)
            _trail[i].enabled = false;

        // The range stays on and _canAttack stays true during this 0.1 s, so wolves inside it take
        // damage before attacks stop.
        yield return _wait;

        // The camera shakes only if nothing was hit by the end of that window.
        if (_attackCount == 0)
            StageManager.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f);

        _canAttack = false;
        // Waits for the last recorded sound. A wolf hit during the window has replaced the ground
        // sound length in _audioLength.
        _wait = new WaitForSeconds(_audioLength);

        yield return _wait;

        // Cleared before ObjectOff so the next launch can start a new OffEventProc.
        _offEventProc = null;
        ObjectOff();
    }
}
