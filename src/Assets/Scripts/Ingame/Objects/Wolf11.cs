/*
 * Runs a melee wolf that strikes a soldier of its own line once their colliders touch, and gives
 * bosses a timed loop that summons more wolves. OnTriggerEnter starts AttackProc, which deals
 * damage once per swing until the soldier dies or ends up ahead of the wolf on the z axis, and
 * then returns the wolf to MOVE. ReAttack resumes the attack while a target is still held. For
 * bosses, ObjectOn starts BossAttackProc, which charges, calls StageManager.BossCallWolf, and
 * steps through the rows and counters of _bossPattern to pick the next stop point until the
 * pattern ends. ThrowProc moves a thrown wolf toward the grid point of its line.
 */
using UnityEngine;
using System.Collections;

public class Wolf11 : CWolf
{
    //=========================================================================================
    // 초기 처리
    /// <summary>
    /// 초기 처리
    /// </summary>
    //=========================================================================================
    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.WOLF11;
        // The cast requires a BoxCollider; a 1×1×1 box becomes 0.75 high and 0.77 deep in the
        // stored size.
        _size = ((BoxCollider)_collider).size;
        _size.y *= 0.75f;
        _size.z *= 0.77f;
    }

    //=========================================================================================
    // 하나의 객체 비활성화 처리
    /// <summary>
    /// 하나의 객체 비활성화 처리
    /// </summary>
    //=========================================================================================
    public override void ObjectOff()
    {
        base.ObjectOff();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    //=========================================================================================
    // 객체 활성화
    /// <summary>
    /// 객체 활성화
    /// </summary>
    //=========================================================================================
    public override void ObjectOn()
    {
        base.ObjectOn();
        if (_isBoss)
        {
            _bossAttackProc = BossAttackProc();
            // Only bosses get the summon loop, and its enumerator is kept in _bossAttackProc.
            StartCoroutine(_bossAttackProc);
        }
    }

    //=========================================================================================
    // 던져짐에 따른 처리
    /// <summary>
    /// 던져짐에 따른 처리
    /// </summary>
    //=========================================================================================
    protected override IEnumerator ThrowProc()
    {
        SetAnimation(_animationName[(int)ANIMATION_NAME.THROW]);
        // The grid point index is the line number offset by 5.
        int index = (int)_lineNumber + 5;
        float fs = 0.0f;
        Vector3 start = _transform.position;
        Vector3 end = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(index).position;

        // The wolf faces its travel direction before it moves.
        _transform.forward = (end - start).normalized;

        // Ends when the lerp reaches 1, after 1/_throwingSpeed seconds, or earlier when
        // _nowThrowing is cleared elsewhere, which leaves the wolf where it stopped.
        while (fs < 1.0f && _nowThrowing)
        {
            fs += Time.deltaTime * _throwingSpeed;
            _transform.position = Vector3.Lerp(start, end, fs);
            yield return null;
        }
    }

    //=========================================================================================
    // 보스 등장
    /// <summary>
    /// 보스 등장
    /// </summary>
    //=========================================================================================
    protected override IEnumerator BossAppearProc()
    {
        float fs = 0.0f;
        SetStatus(STATUS.THROW_BOSS);
        SetAnimation(_animationName[(int)ANIMATION_NAME.THROW]);

        Vector3 start = _transform.position;
        Vector3 end = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(_bossStopIndex).position;

        while (fs < 1.0f)
        {
            fs += Time.deltaTime * _throwingSpeed;
            _transform.position = Vector3.Lerp(start, end, fs);
            yield return null;
        }
        SetAnimation(_animationName[(int)ANIMATION_NAME.MOVE]);
        _transform.position = end;
        // The landing adds a pooled WOLFDUST effect at the stop point, next to the sound and
        // camera shake.
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(end);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.7f, 0.4f, 1.0f);

        fs = 0.0f;
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // The next boss move uses speed 0.5 unless a pattern step sets another value.
        _throwingSpeed = 0.5f;
        SetStatus(STATUS.MOVE);
    }

    //=========================================================================================
    // 보스 공격 진행
    /// <summary>
    /// 보스 공격 진행
    /// </summary>
    //=========================================================================================
    private IEnumerator BossAttackProc()
    {
        // The float Random.Range includes both ends, so with a _bossAtkDelay of 5 each wait lies
        // between 5 and 8 seconds.
        float delay = Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3.0f);
        // Starting the counter at the full delay makes the first IDLE frame begin a summon at
        // once.
        _nearBossAttackDelay = delay;
        float fs = 0.0f;
        float aniLenth = 0.0f;
        while (!_isDeath && !_bossPattern._isPatternEnd)
        {
            switch (_status)
            {
                case STATUS.KNOCKBACK:
                    // Knockback time still counts toward the delay and raises _canBossAttack, but
                    // no summon starts from this status.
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
                        fs = 0.0f;
                        // The next wait is drawn before the wind-up, while the counter resets only
                        // after the pattern step, so the new wait counts from the end of this
                        // attempt.
                        delay = Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3.0f);

                        SetStatus(STATUS.THROW_START);
                        aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_START]);
                        while (fs < aniLenth)
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        SetStatus(STATUS.THROW_LOOP);
                        SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_LOOP]);

                        _isBossSkillChargingSound = true;
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);

                        fs = 0.0f;
                        // Charging lasts _property._cancleTime seconds unless something sets
                        // _isBossAttackCancle, which was cleared before the wind-up.
                        while (fs < _property._cancleTime && !_isBossAttackCancle)
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);
                        _isBossSkillChargingSound = false;

                        // A cancelled charge skips the summon and the end clip, but the pattern
                        // step below still runs.
                        if (!_isBossAttackCancle)
                        {
                            SetStatus(STATUS.THROW_END);
                            fs = 0.0f;
                            aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_END]);
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
                            // Wolves are summoned as the end clip starts, using
                            // _property._bossThrowCount and the boss's current _throwingSpeed; the
                            // clip then plays out before the status returns to MOVE.
                            SingletonMonoBehaviour<StageManager>.Instance.BossCallWolf(_transform.position, _property._bossThrowCount, 6, _throwingSpeed, null);

                            while (fs < aniLenth)
                            {
                                fs += Time.deltaTime;
                                yield return null;
                            }

                            SetStatus(STATUS.MOVE);
                            SetAnimation(_animationName[(int)ANIMATION_NAME.WALK]);
                        }

                        // Row 0 spends _one, row 1 _two, row 2 _three. When a row runs out, the
                        // boss gets a vertical move to a far stop point or the pattern ends;
                        // otherwise it steps sideways.
                        switch (_bossPattern._currentRow)
                        {
                            case 0:
                                _bossPattern._one--;

                                if (_bossPattern._one <= 0)
                                {
                                    _bossPattern._currentRow++;
                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
                                    _throwingSpeed = 0.8f;
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                }
                                else
                                {
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                    // Random.Range(-1, 2) yields -1, 0 or 1, clamped to
                                    // LINE_0..LINE_4; the stop index shifts by the clamped delta,
                                    // so a wolf on LINE_0 that rolls -1 stays put.
                                    _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 2);
                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
                                }
                                break;

                            case 1:
                                _bossPattern._two--;
                                if (_bossPattern._two <= 0)
                                {
                                    _bossPattern._currentRow++;

                                    if (_bossPattern._three == 0)
                                    {
                                        // With no row-2 count left, the pattern ends, and the
                                        // while condition stops this loop at its next pass.
                                        _bossPattern._isPatternEnd = true;
                                    }
                                    else
                                    {
                                        _throwingSpeed = 1.0f;
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_2_3);
                                    }

                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                }
                                else
                                {
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                    _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 2);
                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
                                }
                                break;

                            case 2:
                                _bossPattern._three--;

                                if (_bossPattern._three <= 0)
                                {
                                    // The last row is spent, so the pattern ends and this loop
                                    // exits at its next pass.
                                    _bossPattern._isPatternEnd = true;
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;                                    
                                }
                                else
                                {
                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                    _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 2);
                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
                                }
                                break;
                        }

                        // The counter restarts from zero after every attempt, cancelled or not.
                        _nearBossAttackDelay = 0.0f;
                    }
                    break;
            }

            yield return null;
        }
    }

    //=========================================================================================
    // 유닛 충돌시 처리
    /// <summary>
    /// 유닛 충돌시 처리
    /// </summary>
    //=========================================================================================
    private void OnTriggerEnter(Collider col)
    {
        // Contact counts only while idle or moving; in any other status a touching soldier is
        // ignored.
        switch(_status)
        {
            case STATUS.IDLE:
            case STATUS.MOVE:
                // The tag is upper-cased first, so the match ignores letter case.
                switch (col.tag.ToUpper())
                {
                    case "SOLDIER":
                        _target = col.GetComponent<CSoldier>();
                        // A soldier from another line is dropped and no attack starts.
                        if(_target._lineNumber != _lineNumber)
                        {
                            _target = null;
                            return;
                        }

                        // _targetDistance stores a squared distance.
                        _targetDistance = (_target._transform.position - _transform.position).sqrMagnitude;
                        // A running attack coroutine is stopped before the new one starts, so only
                        // one drives the wolf.
                        if (null != _attackProc)
                        {
                            StopCoroutine(_attackProc);
                        }
                        _attackProc = AttackProc();
                        StartCoroutine(_attackProc);
                        break;
                }
                break;
        }
    }

    //=========================================================================================
    // 공격 진행
    /// <summary>
    /// 공격 진행
    /// </summary>
    //=========================================================================================
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);

        float length = 0.0f;
        bool isAttack = false;
        float attackLength = 0.0f;
        float fs = 0.0f;
        bool isThrow = false;
        // Each pass plays one full ATK clip; the loop ends when the target dies or its z position
        // passes the wolf's.
        while (!_target._isDeath && !isThrow)
        {
            // 공격 도중 던져짐.
            if(_target._transform.position.z > _transform.position.z)
            {
                isThrow = true;
            }
            else
            {
                length = SetAnimation(_animationName[(int)ANIMATION_NAME.ATK]);
                // Damage lands once per swing at 40% of the clip, e.g. 0.4 s into a 1 s clip, for
                // _atk × _bossMisticPower.
                attackLength = length * 0.4f;

                while (fs < length)
                {
                    if (fs > attackLength && !isAttack)
                    {
                        isAttack = true;
                        _target.SetDamage(_atk * _bossMisticPower);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_11);
                    }

                    // fs grows after the hit check, so the hit can never land on the first frame
                    // of a swing.
                    fs += Time.deltaTime;
                    yield return null;
                }

                SetAnimation(_animationName[(int)ANIMATION_NAME.MOVE]);
                isAttack = false;
                fs = 0.0f;
                _preClipName = string.Empty;

                // The pause between swings is skipped once the target is dead, so the loop ends
                // without delay.
                if (!_target._isDeath)
                {
                    //항상 일정시간 늦게 쏘게
                    yield return _attackWait;
                }
            }
        }

        SetAnimation(_animationName[(int)ANIMATION_NAME.WALK]);
        _target = null;
        SetStatus(STATUS.MOVE);
        _attackProc = null;
    }

    //=========================================================================================
    // 다시 공격을 시작함.
    /// <summary>
    /// 다시 공격을 시작함.
    /// </summary>
    //=========================================================================================
    public override void ReAttack()
    {
        // base.ReAttack is not called here; the attack restarts only while a target is still held
        // and the wolf is not fully charged.
        if (null != _target && !_isFullcharging)
        {
            _attackProc = AttackProc();
            StartCoroutine(_attackProc);
        }
    }

    //=========================================================================================
    // 시체 생성
    /// <summary>
    /// 시체 생성
    /// </summary>
    //=========================================================================================
    protected override void ThrowMesh(float power, float delay = 3.0f, float scale = 2.0f)
    {
        // The corpse comes from the WOLF11_DEATH pool and starts at the wolf's current position
        // with the given power, delay and scale.
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF11_DEATH)
                                                .InitDeathMesh(_transform.position, power, delay, scale);
    }

    //=========================================================================================
    // 사운드 재생
    /// <summary>
    /// 사운드 재생
    /// </summary>
    //=========================================================================================
    public override void PlayDeathSound()
    {
        if (_isBoss)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
        }
        else
        {
            // The +1 makes WOLF_DEATH_3 reachable, since the int Random.Range excludes its
            // maximum; a full-charge death uses WOLF_DEATH_4.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (AUDIOCLIP)(_isFullcharging ? (int)AUDIOCLIP.WOLF_DEATH_4 : Random.Range((int)AUDIOCLIP.WOLF_DEATH_1, (int)(AUDIOCLIP.WOLF_DEATH_3 + 1))));
        }
    }
}
