/*
 * Ranged soldier that picks the nearest wolf ahead of it on its own line and, once that wolf is in
 * range, throws a pooled sword at it once per attack clip. AttackRangeCheck starts in ObjectOn and
 * only acts while the soldier is IDLE or MOVE. AttackProc switches the status to ATTACK, which
 * pauses the scan, and sets MOVE or IDLE again when it ends. Both coroutines share _target and
 * _attackProc, and AttackProc clears both on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoldierTwo : CSoldier
{
    enum ANIMATION { IDLE = 0, ATTACK = 1, EMOJI = 2, MOVE = 3 }   // CSoldier._animationName index
    public override void Awake()
    {
        base.Awake();
    }

    public override void ObjectOn()
    {
        base.ObjectOn();

        // The scan loop never ends on its own, so it runs for as long as the coroutine does; its
        // handle is kept in _attackRangeProc.
        _attackRangeProc = AttackRangeCheck();
        StartCoroutine(_attackRangeProc);
    }

    private IEnumerator AttackRangeCheck()
    {
        float fs = 0f;
        float distance = 0f;
        float tempDistance = 0f;
        // Range is compared with a squared distance: with _range 100 it is 885, so a wolf counts
        // as in range up to about 29.7 units away.
        float range = 885f * _property._range * 0.01f;
        int index = 0;
        List<CWolf> wolfList = null;

        while (true)
        {
            switch (_status)
            {
                case STATUS.IDLE:
                case STATUS.MOVE:
                    fs += Time.deltaTime;

                    // The accumulator limits the search to roughly once every 0.3 s instead of
                    // every frame.
                    if (fs > 0.3f)
                    {
                        wolfList = StageManager.Instance._wolfPerLine[_lineNumber];

                        _target = null;

                        //가까운 늑대를 찾고
                        if (wolfList.Count > 0)
                        {
                            // First pass: take the first wolf in list order whose z is greater
                            // than the soldier's as the starting candidate.
                            for (int i = 0; i < wolfList.Count; i++)
                            {
                                if (wolfList[i]._transform.position.z > _transform.position.z)
                                {
                                    _target = wolfList[i];
                                    index = i;
                                    break;
                                }
                            }

                            // With no wolf ahead, the timer is reset and the switch is left,
                            // skipping the range test.
                            if (null == _target)
                            {
                                fs = 0f;
                                break;
                            }

                            distance = (_target._transform.position - _transform.position).sqrMagnitude;

                            // Second pass keeps the closest wolf not behind the soldier; index 0
                            // needs no second look, being either the candidate already taken or
                            // one the first pass rejected.
                            for (int i = 1; i < wolfList.Count; i++)
                            {
                                if (wolfList[i]._transform.position.z < _transform.position.z)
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

                            //사정거리 안에 들어환 상태면 공격코루틴 돌린다
                            if (distance <= range)
                            {
                                if (null != _attackProc)
                                {
                                    StopCoroutine(_attackProc);
                                }

                                _attackProc = AttackProc();
                                StartCoroutine(_attackProc);
                            }
                        }

                        fs = 0f;
                    }

                    break;
                default:
                    break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each round plays the attack clip, throws one sword partway through it, idles for
    /// _property._delay, then checks whether the wolf has got behind the soldier.
    /// </summary>
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);

        var ballDelay = 0.34f;
        float length = 0f;
        float shotTime = 0f;
        bool isShot = false;
        float fs = 0f;

        Soldier2Sword _weapon = null;
        bool isThrow = false;

        while (!_target._isDeath && _target._lineNumber == _lineNumber && !isThrow)
        {
            switch (_status)
            {
                case STATUS.ATTACK:
                    length = SetAnimation(_animationName[(int)ANIMATION.ATTACK]);
                    // The sword leaves at 34% of the clip, so a 1.0 s clip fires at fs 0.34.
                    shotTime = length * ballDelay;

                    while (fs < length)
                    {
                        // Scaling by _bossIceSkillSpeed stretches the round: at 0.5 that shot
                        // comes 0.68 s in and the round lasts 2 s.
                        fs += Time.deltaTime * _bossIceSkillSpeed;
                        //총알 쏜다

                        if (fs > shotTime && !isShot)
                        {
                            SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SOLDIERSHOT);

                            // isShot limits the pooled sword to one per clip.
                            _weapon = (Soldier2Sword)ObjectPool.Instance.GetObject(POOL_NAME.SOLDIER02_SWORD);
                            _weapon.Init(_property._atk, _target, _transform.position);
                            
                            isShot = true;
                        }
                        yield return null;
                    }

                    isShot = false;
                    fs = 0f;

                    SetAnimation(_animationName[(int)ANIMATION.IDLE]);
                    while (fs < _property._delay)
                    {
                        fs += Time.deltaTime * _bossIceSkillSpeed;
                        yield return null;
                    }

                    fs = 0f;

                    //공격할때 늑대가 내 뒤로 넘어가면 탈출
                    if (_target._transform.position.z < _transform.position.z)
                    {
                        isThrow = true;
                    }
                    // continue jumps straight back to the loop test and skips the yield below, so
                    // the next round can start in the same frame.
                    continue;
                default:
                    break;
            }

            yield return null;
        }

        // On exit the soldier returns to MOVE or IDLE depending on _isGo, which lets
        // AttackRangeCheck look for targets again.
        if (_isGo)
        {
            SetStatus(STATUS.MOVE);
            SetAnimation(_animationName[(int)ANIMATION.MOVE]);
        }
        else
        {
            SetStatus(STATUS.IDLE);
            SetAnimation(_animationName[(int)ANIMATION.IDLE]);
        }

        _target = null;
        _attackProc = null;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();
        ObjectPool.Instance.ReturnObject(POOL_NAME.SOLDIER02, this);
    }

    protected override void ThrowMesh(float power, float delay)
    {
        ObjectPool.Instance.GetObject(POOL_NAME.SOLDIER02_DEATH).InitDeathMesh(_transform.position, power, delay, 2f);
    }
}
