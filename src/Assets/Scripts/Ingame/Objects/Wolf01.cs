/*
 * Pooled wolf enemy that bites a soldier it touches on its own line and, when flagged as boss,
 * also runs a howl-and-summon pattern. OnTriggerEnter starts AttackProc, which repeats bite rounds
 * until the soldier dies or is at a greater z. A boss lands through BossAppearProc.
 * BossAttackProc, started by ObjectOn unless the stage turns boss skills off, howls after a random
 * delay whenever the boss is idle, summons wolves through StageManager, and steps through
 * _bossPattern's three row counters to choose the next stop and move direction. ThrowProc carries
 * a thrown wolf along an arc to a grid position.
 */
using System.Collections;
using UnityEngine;

public class Wolf01 : CWolf
{
    public override void Awake()
    {
        base.Awake();

        _poolName = POOL_NAME.WOLF01;
        // Keeps a reduced copy of the box collider size: 41.5% of its height and 45% of its depth,
        // with the width unchanged.
        _size = ((BoxCollider)_collider).size;
        _size.y *= 0.415f;
        _size.z *= 0.45f;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();

        //풀에 집어넣어야한다
        ObjectPool.Instance.ReturnObject(_poolName, this);
    }

    public override void ObjectOn()
    {
        base.ObjectOn();

        if (_isBoss)
        {
            // With boss skills off, the pattern is marked finished at once and the direction set
            // to vertical, so no attack coroutine is started.
            if (StageManager.Instance._bossNoSkill)
            {
                _bossPattern._isPatternEnd = true;
                _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
            }
            else
            {
                _bossAttackProc = BossAttackProc();
                StartCoroutine(_bossAttackProc);
            }
        }
    }

    /// <summary>
    /// Flies the wolf to a grid position over 1/_throwingSpeed seconds; a pooled roll object is
    /// placed at the wolf and switched off when the flight ends.
    /// </summary>
    protected override IEnumerator ThrowProc()
    {
        SetAnimation(_animationName[(int)ANIMATION.JUMP]);

        CObject _wolfRoll = ObjectPool.Instance.GetObject(POOL_NAME.WOLFROLL);

        _wolfRoll.SetPosition(_transform);
        int index = (int)_lineNumber + 5;

        float fs = 0f;
        Vector3 start = _transform.position;
        Vector3 end = GridPosManager.Instance.GetGridPos(index).position;
        // The raised point sits 40% of the way along and 20 units up, which gives the arc its
        // height.
        Vector3 mid = start + ((end - start) * 0.4f);
        _transform.forward = (end - start).normalized;
        mid.y += 20f;

        // Clearing _nowThrowing ends the flight early and leaves the wolf where it is.
        while (fs < 1f && _nowThrowing)
        {
            fs += (Time.deltaTime * _throwingSpeed);
            Vector3 temp2 = Vector3.Lerp(start, mid, fs);
            // Two nested Lerps share fs: at fs 0.5 the wolf is halfway between end and the
            // midpoint of start and the raised point. Lerp clamps fs, so the last frame lands
            // exactly on end.
            _transform.position = Vector3.Lerp(temp2, end, fs);
            ShadowYposZero();
            yield return null;
        }

        ShadowYposZero();
        _wolfRoll.ObjectOff();
    }

    /// <summary>
    /// Boss entrance: jumps to the _bossStopIndex grid position along an arc raised 30 units, lands
    /// with dust, sound and camera shake, pauses 1 s, then enters MOVE.
    /// </summary>
    protected override IEnumerator BossAppearProc()
    {
        float fs = 0f;
        bool isStanding = false;
        Vector3 end = Vector3.zero;
        Vector3 start = _transform.position;
        Vector3 mid = Vector3.zero;

        SetStatus(STATUS.THROW_BOSS);
        SetAnimation(_animationName[(int)ANIMATION.JUMP]);

        end = GridPosManager.Instance.GetGridPos(_bossStopIndex).position;

        mid = start + ((end - start) * 0.4f);
        mid.y += 30f;

        //따로 처리 해줘여한다
        while (fs < 1f)
        {
            fs += Time.deltaTime * _throwingSpeed;
            Vector3 temp2 = Vector3.Lerp(start, mid, fs);
            _transform.position = Vector3.Lerp(temp2, end, fs);

            // The idle clip is switched in once, at 80% of the flight, so the boss is standing
            // when it touches down.
            if (!isStanding && fs >= 0.8f)
            {
                isStanding = true;
                SetAnimation(_animationName[(int)ANIMATION.IDLE]);
            }

            ShadowYposZero();
            yield return null;
        }

        // Setting y to 0 puts the boss on the ground even if the grid position has height.
        end.y = 0f;
        _transform.position = end;
        ShadowYposZero();
        ObjectPool.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(end, 0);
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);

        StageManager.Instance.MainCameraShaking(0.7f, 0.4f, 1f);

        fs = 0f;

        while (fs < 1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // From here on each flight takes 2 s, and BossCallWolf gets the same speed until the
        // pattern changes it.
        _throwingSpeed = 0.5f;

        SetStatus(STATUS.MOVE);

        // Only a boss without skills gets the move clip here; otherwise the idle clip from the
        // landing stays.
        if (StageManager.Instance._bossNoSkill)
        {
            SetAnimation(_animationName[(int)ANIMATION.MOVE]);
        }
    }

    /// <summary>
    /// Boss skill loop: while the boss is alive and the pattern is unfinished, each time the boss
    /// is IDLE and its delay has passed, it howls, charges, summons wolves unless cancelled, and
    /// then moves _bossPattern on to pick the next stop.
    /// </summary>
    private IEnumerator BossAttackProc()
    {
        float fs = 0f;
        // The delay is drawn from _bossAtkDelay up to 3 s more; starting the timer at that same
        // value makes the first howl come as soon as the boss is IDLE.
        float delay = Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);
        _nearBossAttackDelay = delay;
        float aniLenth = 0f;

        while (!_isDeath && !_bossPattern._isPatternEnd)
        {
            switch (_status)
            {
                case STATUS.KNOCKBACK:
                    // During knockback the timer keeps running and _canBossAttack is raised once
                    // it is due, but no howl starts until the boss is IDLE.
                    _nearBossAttackDelay += Time.deltaTime;

                    if (_nearBossAttackDelay >= delay)
                    {
                        _canBossAttack = true;
                    }
                    break;
                case STATUS.IDLE:

                    _nearBossAttackDelay += Time.deltaTime;

                    if (_nearBossAttackDelay >= delay)
                    {
                        _canBossAttack = false;
                        _isBossAttackCancle = false;

                        fs = 0f;
                        delay = Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);

                        SetStatus(STATUS.THROW_START);
                        aniLenth = SetAnimation(_animationName[(int) ANIMATION.HOWL_START]);

                        while (fs < aniLenth)
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        SetStatus(STATUS.THROW_LOOP);
                        SetAnimation(_animationName[(int) ANIMATION.HOWL_LOOP]);

                        _isBossSkillChargingSound = true;
                        SoundManager.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);

                        fs = 0f;

                        //캔슬될때까지 루프한다
                        if (!_isWaitForTutorial)
                        {
                            while (fs < _property._cancleTime && !_isBossAttackCancle)
                            {
                                fs += Time.deltaTime;
                                yield return null;
                            }
                        }
                        else
                        {
                            // Tutorial path: after half the charge time the boss raises
                            // _isTutorialBossReady, then holds the charge with no time limit until
                            // it is cancelled or _isTutorialSkip is set; this wait happens only
                            // once.
                            float descTime = _property._cancleTime * 0.5f;
                            while (fs < descTime)
                            {
                                fs += Time.deltaTime;
                                yield return null;
                            }

                            _isTutorialSkip = false;
                            _isTutorialBossReady = true;

                            while (!_isBossAttackCancle && !_isTutorialSkip)
                            {
                                yield return null;
                            }

                            _isWaitForTutorial = false;
                        }

                        SoundManager.Instance.StopLoop(_audioSource);
                        _isBossSkillChargingSound = false;
                        // A cancelled howl summons nothing and changes no status here, but the
                        // pattern counters below still advance.
                        if (_isBossAttackCancle)
                        {
                            //캔슬됐을 경우.
                            //일단 아무것도 안한다
                        }
                        else
                        {
                            SetStatus(STATUS.THROW_END);

                            fs = 0f;

                            //늑대 패턴
                            aniLenth = SetAnimation(_animationName[(int) ANIMATION.HOWL_END]);
                            SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
                            // Summons _bossThrowCount wolves from the boss position at the current
                            // _throwingSpeed.
                            StageManager.Instance.BossCallWolf(_transform.position, _property._bossThrowCount, 0, _throwingSpeed, null);

                            while (fs < aniLenth)
                            {
                                fs += Time.deltaTime;
                                yield return null;
                            }

                            SetStatus(STATUS.MOVE);
                            SetAnimation(_animationName[(int)ANIMATION.MOVE]);
                        }

                        // Each howl uses up one count of the current row (_one, _two, _three).
                        // While a row still has counts the boss shifts sideways; when the row runs
                        // out, the next row starts with a vertical move to a new stop index and a
                        // higher throw speed, and after the last row the pattern ends.
                        switch (_bossPattern._currentRow)
                        {
                            case 0:
                                --_bossPattern._one;

                                if (_bossPattern._one <= 0)
                                {
                                    ++_bossPattern._currentRow;
                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
                                    _throwingSpeed = 0.8f;
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                }
                                else
                                {
                                    //좌우로 움직인다
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                    // Random.Range(-1, 2) returns -1, 0 or 1, and the result is
                                    // clamped to LINE_0..LINE_4, so at LINE_4 a +1 roll is pulled
                                    // back and the boss stays on its line.
                                    _bossPattern._dstLine = (int) _lineNumber + Random.Range(-1, 2);
                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)(_bossStopIndex.ToInt() + (_bossPattern._dstLine - _lineNumber));
                                }
                                break;
                            case 1:
                                --_bossPattern._two;

                                if (_bossPattern._two <= 0)
                                {
                                    ++_bossPattern._currentRow;
                                    // If the third row has no counts, the pattern ends here
                                    // instead of entering that row.
                                    if (_bossPattern._three == 0)
                                    {
                                        _bossPattern._isPatternEnd = true;
                                    }
                                    else
                                    {
                                        _throwingSpeed = 1f;
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_2_3);
                                    }
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                }
                                else{
                                    //좌우로 움직인다
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                    _bossPattern._dstLine = (int) _lineNumber + Random.Range(-1, 2);
                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)(_bossStopIndex.ToInt() + (_bossPattern._dstLine - _lineNumber));
                                }

                                break;
                            case 2:
                                --_bossPattern._three;

                                if (_bossPattern._three <= 0)
                                {
                                    _bossPattern._isPatternEnd = true;
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                }
                                else
                                {
                                    //좌우로 움직인다
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                    _bossPattern._dstLine = (int) _lineNumber + Random.Range(-1, 2);
                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)(_bossStopIndex.ToInt() + (_bossPattern._dstLine - _lineNumber));
                                }
                                break;
                        }

                        // Resetting to 0 makes the boss wait the full new delay before its next
                        // howl.
                        _nearBossAttackDelay = 0f;
                    }
                    break;
                default:
                    break;
            } 

            yield return null;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        switch (_status)
        {
            case STATUS.IDLE:
            case STATUS.MOVE:
                switch (col.gameObject.tag.ToUpper())
                {
                    case "SOLDIER":
                        _target = col.GetComponent<CSoldier>();

                        // A soldier on another line is ignored; for one on the same line, any
                        // running attack is replaced by a new AttackProc.
                        if (_target._lineNumber != _lineNumber)
                        {
                            _target = null;
                            return;
                        }

                        _targetDistance = (_target._transform.position - _transform.position).sqrMagnitude;
                        if (null != _attackProc)
                        {
                            StopCoroutine(_attackProc);
                        }
                        _attackProc = AttackProc();
                        StartCoroutine(_attackProc);
                        break;
                    default:
                        break;
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Bite loop: each round plays the attack clip, deals _atk times _bossMisticPower at 42% of it,
    /// switches to idle and waits _attackWait if the soldier lives. The loop exits when the soldier
    /// dies or is found at a greater z at the start of a round.
    /// </summary>
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);
        float length = 0f;
        bool isAttack = false;
        float attackLength = 0f;
        float fs = 0f;
        bool isThrow = false;

        while (!_target._isDeath && !isThrow)
        {
            if (_target._transform.position.z > _transform.position.z)
            {
                isThrow = true;
            }
            else
            {
                length = SetAnimation(_animationName[(int)ANIMATION.ATTACK]);
                // With a 1.0 s clip the bite lands once fs passes 0.42; isAttack keeps it to one
                // bite per clip.
                attackLength = length * 0.42f;

                while (fs < length)
                {
                    if (fs > attackLength && !isAttack)
                    {
                        isAttack = true;
                        _target.SetDamage(_atk * _bossMisticPower);
                        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_129);
                    }

                    fs += Time.deltaTime;
                    yield return null;
                }

                //현재 애니메이션 재생을 종료한다
                SetAnimation(_animationName[(int)ANIMATION.IDLE]);

                isAttack = false;
                fs = 0f;
                _preClipName = string.Empty;

                //개체가 죽지 않은 상태면 대기시간을 가진다
                if (!_target._isDeath)
                {
                    // The cooldown is skipped when the bite killed the soldier, so the wolf goes
                    // back to moving at once.
                    yield return _attackWait;
                }
            }
        }
        
        // Leaving the attack restores the move clip and MOVE status, and clears _target and
        // _attackProc.
        SetAnimation(_animationName[(int)ANIMATION.MOVE]);
        _target = null;

        SetStatus(STATUS.MOVE);
        _attackProc = null;
    }

    public override void ReAttack()
    {
        // Restarts the bite loop on the kept target unless the wolf is fully charged.
        if (null != _target && !_isFullcharging)
        {
            _attackProc = AttackProc();
            StartCoroutine(_attackProc);
        }
    }

    protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
    {
        ObjectPool.Instance.GetObject(POOL_NAME.WOLF01_DEATH).InitDeathMesh(_transform.position, power, delay, scale);
    }

    public override void PlayDeathSound()
    {
        if (_isBoss)
        {
            SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
        }
        else
        {
            // Integer Random.Range excludes the upper bound, so the +1 lets WOLFDIE_02 be picked;
            // a fully charged wolf plays FULLENERGYDIE instead.
            SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource,
                _isFullcharging ? AUDIOCLIP.FULLENERGYDIE : (AUDIOCLIP) Random.Range((int) AUDIOCLIP.WOLFDIE_00, (int) AUDIOCLIP.WOLFDIE_02 + 1));
        }
    }
}
