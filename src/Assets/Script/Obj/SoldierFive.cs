/*
 * Drives one pooled soldier type. Once activated, a range-check coroutine looks every 0.3 s, while
 * idle or moving, for the nearest wolf ahead of the soldier on its own line. If that wolf is close
 * enough, it starts an attack coroutine. The attack repeats a swing that spawns one Soldier5Iron
 * projectile, then a pause, until the target dies, changes line or ends a cycle behind the
 * soldier. After that the soldier goes back to moving or idle. Both coroutines share the inherited
 * _target and _attackProc fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoldierFive : CSoldier
{
    public override void Awake()
    {
        base.Awake();
    }

    public override void ObjectOn()
    {
        base.ObjectOn();

        _attackRangeProc = AttackRangeCheck();
        StartCoroutine(_attackRangeProc);
    }

    /// <summary>
    /// Never ends on its own and acts only while the status is IDLE or MOVE, so no new target is
    /// searched during an attack.
    /// </summary>
    IEnumerator AttackRangeCheck()
    {
        float fs = 0;

        float distance = 0;
        float tempDistance = 0;
        // Attack range scaled from the property value; for example, _range 10 gives 88.5.
        float range = 885 * _property._range * 0.01f;

        int index = 0;

        List<CWolf> wolfList = null;

        while (true)
        {
            switch (_status)
            {
                case STATUS.IDLE:
                case STATUS.MOVE:
                    // The search runs only after more than 0.3 s of accumulated idle or move time.
                    fs += Time.deltaTime;

                    if (fs > 0.3f)
                    {
                        // Only wolves on the soldier's own line are candidates.
                        wolfList = StageManager.Instance._wolfPerLine[_lineNumber];
                        _target = null;
                        if (wolfList.Count > 0)
                        {
                            // Takes the first wolf in list order with greater z than the soldier,
                            // that is, one ahead of it.
                            for (int i = 0; i < wolfList.Count; i++)
                            {
                                //즉, 울프는 solider의 앞에 있는 것이므로 검색이 멈춤.
                                if (wolfList[i]._transform.position.z > this._transform.position.z)
                                {
                                    _target = wolfList[i];
                                    index = i;
                                    break;
                                }
                            }

                            // No wolf ahead: the break leaves the switch, the timer restarts and
                            // no attack begins.
                            if (null == _target)
                            {
                                fs = 0;
                                break;
                            }

                            // Squared distance to the first pick; the loop below swaps in any wolf
                            // ahead that is closer and skips those behind.
                            distance = (_target._transform.position - _transform.position).sqrMagnitude;
                            for (int i = 1; i < wolfList.Count; i++)
                            {
                                if (wolfList[i]._transform.position.z < this._transform.position.z)
                                {
                                    continue;
                                }
                                tempDistance = (wolfList[i]._transform.position - _transform.position).sqrMagnitude;
                                if (distance > tempDistance)
                                {
                                    distance = tempDistance;
                                    _target = wolfList[i];
                                }
                            }

                            // Any running attack is stopped before the new one starts, so two
                            // attack coroutines never drive the soldier together.
                            if (distance <= range)
                            {
                                if(null != _attackProc)
                                {
                                    StopCoroutine(_attackProc);
                                }

                                _attackProc = AttackProc();
                                StartCoroutine(_attackProc);
                            }
                        }

                        fs = 0;
                    }

                    break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Attacks _target, which must be non-null on entry, as the range check ensures before starting
    /// this.
    /// </summary>
    IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);

        float length = 0f;
        float shotTime = 0f;
        bool isShot = false;

        float fs = 0;
        Soldier5Iron _weapon = null;

        bool isThrow = false;
        while (!_target._isDeath && _target._lineNumber == _lineNumber && !isThrow)
        {
            // If the status leaves ATTACK, nothing happens and the loop only waits a frame while
            // still checking the target.
            switch (_status)
            {
                case STATUS.IDLE:
                case STATUS.MOVE:
                case STATUS.DEATH:
                    break;

                case STATUS.ATTACK:
                    // SetAnimation returns the clip length; the projectile leaves at 34% of it,
                    // e.g. 0.34 s into a 1 s swing.
                    length = SetAnimation(_animationName[1]);
                    shotTime = length * 0.34f;

                    while (fs < length)
                    {
                        // Time is scaled by _bossIceSkillSpeed, so 0.5 doubles both the swing and
                        // the pause, and 0 stops them.
                        fs += Time.deltaTime * _bossIceSkillSpeed;
                        // isShot limits each swing to one projectile, spawned at the soldier's
                        // position and aimed at _target with the soldier's attack value.
                        if (fs > shotTime && !isShot)
                        {
                            SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SOLDIERSHOT);
                            _weapon = (Soldier5Iron)ObjectPool.Instance.GetObject(POOL_NAME.SOLDIER05_IRON);
                            _weapon.Init(_property._atk, _target, _transform.position);
                            isShot = true;
                        }

                        yield return null;
                    }
                    isShot = false;
                    fs = 0;

                    SetAnimation(_animationName[0]);
                    // Pause of _property._delay scaled seconds between swings.
                    while (fs < _property._delay)
                    {
                        fs += Time.deltaTime * _bossIceSkillSpeed;
                        yield return null;
                    }
                    fs = 0;

                    // A target now behind the soldier ends the attack after this cycle.
                    if (_target._transform.position.z < _transform.position.z)
                    {
                        isThrow = true;
                    }
                    // Skips the bottom yield, because this branch already yielded each frame, and
                    // rechecks the loop conditions at once.
                    continue;
            }
            yield return null;
        }

        // Returns to MOVE with the clip at index 3 when _isGo is set, otherwise to IDLE with the
        // clip at index 0.
        if (_isGo)
        {
            SetStatus(STATUS.MOVE);
            SetAnimation(_animationName[3]);
        }
        else
        {
            SetStatus(STATUS.IDLE);
            SetAnimation(_animationName[0]);
        }

        // Clearing both means no attack runs, so the next range check starts one without stopping
        // anything.
        _target = null;
        _attackProc = null;
    }

    public override void ObjectOff()
    {
        // Base cleanup runs before the instance goes back to the SOLDIER05 pool.
        base.ObjectOff();

        ObjectPool.Instance.ReturnObject(POOL_NAME.SOLDIER05, this);
    }

    protected override void ThrowMesh(float power, float delay)
    {
        // Spawns the pooled death mesh at the soldier's position, passing power and delay with a
        // fixed 2f last argument.
        ObjectPool.Instance.GetObject(POOL_NAME.SOLDIER05_DEATH).InitDeathMesh(_transform.position, power, delay, 2f);
    }
}
