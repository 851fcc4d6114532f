/*
 * Drives a pooled thrown axe: ObjectOn arms it and starts a spin and a straight flight toward the
 * aimed point, both timed by frame time scaled by BossSkillManager._bossIce. While the collider is
 * a trigger, wolves and rider-less vehicles it passes take damage that shrinks with each hit. When
 * the flight ends or _isMove is cleared, MoveProc makes the collider solid and starts
 * OffEventProc, which stops the spin, ends attacks and after _reduceSpeedTime seconds returns the
 * axe to the pool through ObjectOff.
 */
using UnityEngine;
using System.Collections;

public class BattleAxe : CWeapon
{
    /// <summary>
    /// Damage share of the current hit, recomputed on every wolf hit.
    /// </summary>
    private float _dmgPercent = 0f;
    
    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.BATTLEAXE;
        
    }
    public override void ObjectOn()
    {
        _dmgPercent = 1f;
        // OffEventProc waits this many seconds before pooling the axe.
        _reduceSpeedTime = 1.5f;
        
        base.ObjectOn();

        _collider.enabled = true;
        _collider.isTrigger = true;

        StartCoroutine("RotateProc");
        _movePorc = MoveProc();
        StartCoroutine(_movePorc);
    }
    IEnumerator RotateProc()
    {
        _rotateeStop = false;
        while (!_rotateeStop)
        {
            _transform.Rotate(Vector3.up, 1500.0f * Time.deltaTime * BossSkillManager._bossIce, Space.Self);
            yield return null;
        }
    }

    IEnumerator MoveProc()
    {
        _rigidBody.constraints = RigidbodyConstraints.FreezeRotation;

        float fs = 0;
        float speedFs = 0;
        _start = _transform.position;
        _end = _endPos;
        // The flight starts 2 units up and ends at ground height, 2 units beyond the aimed point
        // along the throw.
        _start.y = 2.0f;
        Vector3 forward = (_end - _start).normalized;
        if (forward != Vector3.zero) _transform.forward = forward;
        _end += _transform.forward * 2f;
        _end.y = 0;
        // Speed scales with the player's ball speed relative to CWeapon._baseSpeed, then eases
        // from 1× to 1.6× of that over the first second of scaled time.
        _speed = TouchManager.Instance._addSpeed * (StageManager.Instance._player.GetBallProperty._speed / CWeapon._baseSpeed);
        _maxSpeed = _speed * 1.4f;
        _endmaxSpeed = _speed * 1.6f;
        _minSpeed = _speed * 1.0f;
        _windDirection = StageManager.Instance._windDirection;
        while (fs <= 1)
        {
            _deltaTime = Time.deltaTime * BossSkillManager._bossIce;

            // Wind moves the landing point each frame, so the path bends downwind.
            _end += _windDirection * _deltaTime;

            _prePos = _transform.position;
            _calcPosition = Vector3.Lerp(_start, _end, fs);
            _transform.position = _calcPosition;
            speedFs += _deltaTime;
            _speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
            // fs is progress from start to end; at _speed 2, a 60 fps frame adds about 0.033.
            fs += _deltaTime * _speed;

            if (_isMove == false) break;
            yield return null;
        }
        if (_isMaxPower)
        {
            _fullChargeParticle.gameObject.SetActive(false);
            for (int i = 0; i < _sparkleParticle.Length; i++)
            {
                _sparkleParticle[i].Stop();
            }
        }
        _rigidBody.constraints = RigidbodyConstraints.None;
        _isMove = false;
        OffAim();
        _movePorc = null;
        // Making the collider solid lets the axe come to rest physically, and trigger hits stop.
        _collider.isTrigger = false;

        // This guard keeps a single OffEventProc running.
        if (_offEventProc == null)
        {
            _offEventProc = OffEventProc();
            StartCoroutine(_offEventProc);
        }
    }
    public override void ObjectOff()
    {
        base.ObjectOff();
        OffAim();
        _transform.parent = null;
        _movePorc = null;
        ObjectPool.Instance.ReturnObject(_poolName, this);
    }
    private void OnTriggerEnter(Collider col)
    {
        // Tags are compared in lower case against the tag constants.
        switch (col.tag.ToLower())
        {
            case wolfTag:
                if (_canAttack == false) return;
                bool isInWolf = true;
                uint wolfIndex = 0;
                _targetWolf = col.transform.GetComponent<CWolf>();
                wolfIndex = _targetWolf._index;
                // Each wolf can take _hitsPerWolf hits from this throw, tracked by its index; once
                // those are spent, further contacts do nothing.
                if (_wolfAttackInfo.ContainsKey(wolfIndex))
                {
                    if (_wolfAttackInfo[wolfIndex] <= 0)
                    {
                        isInWolf = false;
                    }
                }
                else
                {
                    _wolfAttackInfo.Add(wolfIndex, _hitsPerWolf);
                }
                if (isInWolf)
                {
                    // Each earlier hit on any target cuts 20%, down to a floor of 10%: 0 hits give
                    // 1.0, 2 give 0.6, 5 or more give 0.1.
                    _dmgPercent = 1f - 0.2f * _attackCount;
                    _dmgPercent = Mathf.Max(0.1f, _dmgPercent);
                    _targetWolf.SetDamage(GetDamage(_isMaxPower, _dmgPercent), true, _isMaxPower, _transform.position, 10f, true, _isCritical);
                    ++_attackCount;
                    --_wolfAttackInfo[wolfIndex];

                    SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? (Random.Range(0, 2) == 0 ? AUDIOCLIP.WEAPON_MAX_HIT : AUDIOCLIP.WEAPON_MAX_HIT2) : AUDIOCLIP.WEAPON_HIT);
                }
                break;
            case vihicleTag:
                if (_canAttack == false) return;
                _targetVihicle = col.transform.GetComponent<CVihicle>();
                if (_targetVihicle._hasRider) return;
                _targetVihicle.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, _transform.position);
                // Vehicle hits deal full damage but still raise _attackCount, which lowers later
                // wolf hits.
                ++_attackCount;

                SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? (Random.Range(0, 2) == 0 ? AUDIOCLIP.WEAPON_MAX_HIT : AUDIOCLIP.WEAPON_MAX_HIT2) : AUDIOCLIP.WEAPON_HIT);

                break;
        }
    }
    IEnumerator OffEventProc()
    {
        for (int i = 0; i < _trail.Length; i++)
        {
            _trail[i].enabled = false;
        }

        _rotateeStop = true;
        float fs = 0f;
        // fs reaches 1 after _reduceSpeedTime seconds of unscaled frame time, 1.5 s as set in
        // ObjectOn.
        float speed = (1f / _reduceSpeedTime);
        
        _canAttack = false;
        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            yield return null;
        }
        _offEventProc = null;
        
        ObjectOff();
    }
}
