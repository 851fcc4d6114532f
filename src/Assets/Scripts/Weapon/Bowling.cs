/*
 * Sends a bowling ball along a curved path toward the target and then rolls it a set distance
 * along the ground in the sling's horizontal direction, damaging the wolves and vehicles it passes
 * through. Awake makes the collider a trigger and turns gravity off. Contacts therefore arrive
 * through OnTriggerEnter, and only MoveProc and OffEventProc move the ball. OffEventProc starts
 * when the ball meets the ground or when the flight ends, whichever comes first, and it finishes
 * by returning the ball to its pool.
 */
using UnityEngine;
using System.Collections;

public class Bowling : CWeapon 
{
    /// <summary>
    /// Length of the last wolf-hit sound, set in OnTriggerEnter. OffEventProc waits this long
    /// before pooling. ObjectOn does not reset it, and while it is still null the yield waits a
    /// single frame.
    /// </summary>
    WaitForSeconds _wait = null;
    Vector3 _velocity;
    /// <summary>
    /// Horizontal unit vector of the sling direction, used for the ground roll.
    /// </summary>
    Vector3 _groundSpeed;

    public Bowling()
    {

    }

    public override void Awake()
    {
        base.Awake();

        _poolName = POOL_NAME.BOWLINGBALL;

        _collider.isTrigger = true;
        _rigidBody.useGravity = false;
    }

    public override void ObjectOn()
    {        
        base.ObjectOn();

        _renderer.enabled = true;
        StartCoroutine("RotateProc");

        _movePorc = MoveProc();
        StartCoroutine(_movePorc);

        _groundSpeed = TouchManager.Instance.SlingForward;
        _groundSpeed.y = 0;
        _groundSpeed = _groundSpeed.normalized;
        _velocity = Vector3.zero;
    }

    IEnumerator RotateProc()
    {
        _rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        _rotateeStop = false;
        while (_rotateeStop == false)
        {
            // Spins at 900 degrees per scaled second. The spin continues through the roll until
            // OffEventProc sets _rotateeStop.
            _transform.Rotate(Vector3.right, 900.0f * Time.deltaTime * BossSkillManager._bossIce, Space.Self);
            yield return null;
        }

        _rigidBody.constraints = RigidbodyConstraints.None;
    }

    IEnumerator MoveProc()
    {
        float fs = 0.0f;

        _start = _transform.position;
        _end = _endPos;
        // Control point halfway along the line, at ball height.
        _mid = _start + (_end - _start) * 0.5f;
        _mid.y = TouchManager.Instance._ballHeight;

        _speed = TouchManager.Instance._addSpeed * (StageManager.Instance._player.GetBallProperty._speed / _baseSpeed);
        _maxSpeed = _speed * 1.8f;
        _minSpeed = _speed * 1.0f;
        _addForceDirection = _transform.position;
        _windDirection = StageManager.Instance._windDirection;

        while (fs <= 1.0f && _isMove == true)
        {
            _deltaTime = Time.deltaTime * BossSkillManager._bossIce;
            _end += _windDirection * _deltaTime;
            _prePos = _transform.position;

            _calcPosition = Vector3.Lerp(_start, _mid, fs);
            _calcPosition = Vector3.Lerp(_calcPosition, _end, fs);

            _transform.position = _calcPosition;
            _addForceDirection = _calcPosition - _prePos;
            // SpringLerp is given fs, so the speed factor rises from 1.0 toward 1.8 times the base
            // speed as the ball moves along the curve.
            fs += _deltaTime * NGUIMath.SpringLerp(_minSpeed, _maxSpeed, 5.0f, fs);
            yield return null;
        }

        _isMove = false;

        OffAim();

        // Skipped if a ground trigger already started the roll.
        if (null == _offEventProc)
        {
            _offEventProc = OffEventProc();
            StartCoroutine(_offEventProc);
        }
    }

    public override void ObjectOff()
    {
        base.ObjectOff();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    void OnTriggerEnter(Collider col)
    {
        switch (col.tag.ToLower())
        {
            case groundTag:
                if (null == _offEventProc)
                {
                    _offEventProc = OffEventProc();
                    StartCoroutine(_offEventProc);
                }
                break;
            case wolfTag:
                if (_canAttack == false)
                    return;

                bool isAttack = true;
                uint index = 0;

                _targetWolf = col.transform.GetComponent<CWolf>();
                index = _targetWolf._index;

                // Per-wolf hit budget seeded with _hitsPerWolf (1), so each wolf is damaged once
                // per throw even though triggers keep firing during the roll.
                if (_wolfAttackInfo.ContainsKey(index))
                {
                    if (_wolfAttackInfo[index] <= 0)
                        isAttack = false;
                }
                else
                    _wolfAttackInfo.Add(index, _hitsPerWolf);

                if (isAttack == true)
                {
                    // The ball's own position is passed to the wolf with the damage.
                    _targetWolf.SetDamage(GetDamage(_isMaxPower), true, _isMaxPower, transform.position, 10.0f, true, _isCritical);
                    _attackCount += 1;
                    _wolfAttackInfo[index] -= 1;

                    _wait = new WaitForSeconds(SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOWLING));
                }
                break;
			case vihicleTag:
				if (_canAttack == false)
					return;

				// A vehicle with a rider is skipped. Vehicles have no hit budget, so each trigger
				// entry damages them.
				_targetVihicle = col.transform.GetComponent<CVihicle>();

				if(_targetVihicle._hasRider == true)
					return;

				_targetVihicle.SetDamage(GetDamage(_isMaxPower), true, _isMaxPower, transform.position);

				_attackCount += 1;

				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, 
				_isMaxPower == true ? (Random.Range(0, 2) == 0) ? AUDIOCLIP.BETERAN_HIT_HARD_01 : AUDIOCLIP.BETERAN_HIT_HARD_02 : AUDIOCLIP.BEAR);
				break;
            default:
                break;
        }
    }

    IEnumerator OffEventProc()
    {
        // Clearing _isMove ends MoveProc's loop when a ground trigger starts the roll mid-flight.
        if (_isMove == true)
            _isMove = false;

        Vector3 start = _transform.position;
        // Compared with the squared distance travelled, so the roll covers about 6.7 units (the
        // square root of 45), or 9.5 units (the square root of 90) for a charged ball. At 10 units
        // per scaled second that takes roughly 0.67 or 0.95 s.
        float distance = 45.0f;

        if (_isMaxPower == true)
            distance = 90.0f;

        while ((_transform.position - start).sqrMagnitude < distance)
        {
            _transform.Translate(_groundSpeed * 10.0f * Time.deltaTime * BossSkillManager._bossIce, Space.World);
            yield return null;
        }

        if (_isMaxPower == true)
        {
            _fullChargeParticle.gameObject.SetActive(false);
            for (int i = 0; i < _sparkleParticle.Length; ++i)
                _sparkleParticle[i].Stop();
        }
        
        // Attacks stop only after the roll, so targets along the whole roll can be hit.
        _canAttack = false;
        _rotateeStop = true;
        _renderer.enabled = false;
        yield return _wait;

        _offEventProc = null;
        ObjectOff();
    }
}
