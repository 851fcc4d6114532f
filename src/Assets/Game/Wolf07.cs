/*
 * A pooled melee enemy that attacks by contact rather than by range polling. OnTriggerEnter starts
 * AttackProc when the unit, while IDLE or MOVE, touches a soldier in its own line. AttackProc then
 * lands two half-strength hits per swing until the soldier dies or is ahead of it on z. Units
 * appear in place behind a WOLF07_SPON effect. As a boss, ObjectOn starts BossAttackProc, which on
 * a randomised timer charges, summons wolves through StageManager.BossCallWolf, and advances
 * _bossPattern like Wolf06.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 잡몹 클래스.
/// </summary>
public class Wolf07 : CWolf
{
    #region Unity 콜백 함수
    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.WOLF07;
        // The cast requires a BoxCollider. A 1×2×2 box is shrunk to 1×1.38×1.646.
        _size = ((BoxCollider)_collider).size;

        _size.y *= 0.69f;
        _size.z *= 0.823f;
    }
    
    public override void ObjectOff()
    {
        base.ObjectOff();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    public override void ObjectOn()
    {
        base.ObjectOn();
        // Only a boss gets a background loop; ordinary units react solely through OnTriggerEnter.
        if (_isBoss)
        {
            _bossAttackProc = BossAttackProc();
            StartCoroutine(_bossAttackProc);
        }
    }
    #endregion // Unity 콜백 함수


    #region 커스텀 클래스
    /// <summary>
    /// 스폰 연출 프로세스.
    /// </summary>
    protected override IEnumerator ThrowProc()
    {
        // Places the unit at the grid slot for its line plus 5 and spawns the effect there with 1
        // as the second argument (the boss uses 2). The renderer stays hidden for exactly one
        // frame before the THROW animation starts.
        int index = (int)_lineNumber + 5;

        _transform.position = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(index).position;
        _renderer.enabled = false;

        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF07_SPON).SetPosition(_transform.position, 1f);

        yield return null;

        _renderer.enabled = true;

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.THROW]);
    }
    #endregion // 커스텀 클래스

    #region 보스관련
    protected override IEnumerator BossAppearProc()
    {
        float fs = 0f;

        SetStatus(STATUS.THROW_BOSS);

        // The boss appears directly at its stop slot rather than being moved there over time as in
        // Wolf06.
        _transform.position = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(_bossStopIndex).position;
        _renderer.enabled = false;

        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF07_SPON).SetPosition(_transform.position, 2f);
        yield return null;
        _renderer.enabled = true;

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.THROW]);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
            AUDIOMIXERGROUP.EFFECT_MASTER,
            _audioSource,
            AUDIOCLIP.BOSS_APEAR
        );

        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.3f, 0.1f, 1f);

        fs = 0f;

        // The boss holds for one second of scaled time before switching to MOVE.
        while (fs < 1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        _throwingSpeed = 0.5f;

        SetStatus(STATUS.MOVE);
    }

    /// <summary>
    /// Loops until death or pattern end, acting only in IDLE and KNOCKBACK. The counter counts up
    /// toward a delay rolled between _bossAtkDelay and _bossAtkDelay + 3 seconds.
    /// </summary>
    private IEnumerator BossAttackProc()
    {
        float delay = UnityEngine.Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);
        // Starting the counter at the delay makes the first summon fire on the first IDLE frame.
        _nearBossAttackDelay = delay;
        float fs = 0f;
        float aniLenth = 0f;

        while (!_isDeath && !_bossPattern._isPatternEnd)
        {
            switch(_status)
            {
                case STATUS.IDLE:
                    _nearBossAttackDelay += Time.deltaTime;
                    if (_nearBossAttackDelay >= delay)
                    {
                        _canBossAttack = false;
                        _isBossAttackCancle = false;

                        fs = 0f;
                        // A new delay is rolled for the next cycle before this one starts.
                        delay = UnityEngine.Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);

                        SetStatus(STATUS.THROW_START);
                        aniLenth = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.BOSS_ATTACK_START]);

                        while (fs < aniLenth)
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }
                        SetStatus(STATUS.THROW_LOOP);

                        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.BOSS_ATTACK_LOOP]);

                        _isBossSkillChargingSound = true;

                        SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(
                            AUDIOMIXERGROUP.EFFECT_MASTER,
                            _audioSource,
                            AUDIOCLIP.BOSS_CHARGING
                        );

                        fs = 0f;

                        // Charging ends after _property._cancleTime seconds, or earlier once
                        // _isBossAttackCancle becomes true.
                        while (fs < _property._cancleTime && !_isBossAttackCancle)
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);

                        _isBossSkillChargingSound = false;

                        if (!_isBossAttackCancle)
                        {
                            SetStatus(STATUS.THROW_END);

                            fs = 0f;
                            aniLenth = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.BOSS_ATTACK_END]);

                            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                                    AUDIOMIXERGROUP.EFFECT_MASTER,
                                    _audioSource,
                                    AUDIOCLIP.BOSS_SHOT
                                );

                            // The summon happens at the start of the end animation, using this
                            // position, _property._bossThrowCount, 3 and the current
                            // _throwingSpeed.
                            SingletonMonoBehaviour<StageManager>.Instance.BossCallWolf(
                                _transform.position,
                                _property._bossThrowCount,
                                3,
                                _throwingSpeed
                                );

                                while (fs < aniLenth)
                            {
                                fs += Time.deltaTime;
                                yield return null;
                            }

                            SetStatus(STATUS.MOVE);
                            SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.RUN]);
                        }

                        // The pattern advances whether or not the charge was cancelled. Unlike
                        // Wolf06, ending the pattern starts no other loop; only the while
                        // condition stops this one.
                        switch (_bossPattern._currentRow)
                        {
                            case 0:
                                {
                                    _bossPattern._one--;

                                    if (_bossPattern._one <= 0)
                                    {
                                        ++_bossPattern._currentRow;
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
                                        _throwingSpeed = 0.8f;
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    }
                                    else
                                    {
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                        _bossPattern._dstLine = (int)_lineNumber + UnityEngine.Random.Range(-1, 2);
                                        _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                        _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - (int)_lineNumber));
                                    }
                                }
                                break;

                            case 1:
                                {
                                    _bossPattern._two--;

                                    if (_bossPattern._two <= 0)
                                    {
                                        ++_bossPattern._currentRow;

                                        if (_bossPattern._three == 0)
                                        {
                                            _bossPattern._isPatternEnd = true;
                                        }
                                        else
                                        {
                                            _throwingSpeed = 1f;
                                            _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_2_3);
                                        }

                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    }
                                    else
                                    {
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                        _bossPattern._dstLine = (int)_lineNumber + UnityEngine.Random.Range(-1, 2);
                                        _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                        _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - (int)_lineNumber));
                                    }
                                }
                                break;
                            case 2:
                                {
                                    _bossPattern._three--;

                                    if (_bossPattern._three <= 0)
                                    {
                                        _bossPattern._isPatternEnd = true;
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    }
                                    else
                                    {
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                        _bossPattern._dstLine = (int)_lineNumber + UnityEngine.Random.Range(-1, 2);
                                        _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                        _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - (int)_lineNumber));
                                    }
                                }
                                break;
                        }

                        // The counter restarts from zero, so the next summon needs the full delay.
                        // Time spent in IDLE and KNOCKBACK both counts toward it.
                        _nearBossAttackDelay = 0f;
                    }
                    break;

                case STATUS.KNOCKBACK:
                    _nearBossAttackDelay += Time.deltaTime;
                    if (_nearBossAttackDelay >= delay)
                    {
                        // Once the delay passes during knockback, _canBossAttack is set; the IDLE
                        // branch only clears it.
                        _canBossAttack = true;
                    }
                    break;
            }

            yield return null;
        }
    }

	/// <summary>
	/// Reacts only in IDLE or MOVE. The tag is upper-cased before comparison, so any casing of
	/// "soldier" matches. A soldier in another line is ignored.
	/// </summary>
	private void OnTriggerEnter(Collider col)
    {
        switch(_status)
        {
            case STATUS.IDLE:
            case STATUS.MOVE:
                switch (col.tag.ToUpper())
                {
                    case "SOLDIER":
                        _target = col.GetComponent<CSoldier>();

                        if (_target._lineNumber != _lineNumber)
                        {   
                            _target = null;
                            return;
                        }

                        // This stores the squared distance to the soldier, not the plain distance.
                        _targetDistance = (_target._transform.position - _transform.position).sqrMagnitude;

                        if (_attackProc != null)
                            StopCoroutine(_attackProc);

                        // Any attack coroutine already running is stopped first, so a new contact
                        // restarts the swing sequence.
                        _attackProc = AttackProc();
                        StartCoroutine(_attackProc);
                        break;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Repeats swings while the target lives and is not ahead of the unit. Each swing deals two
    /// hits of _atk × 0.5 × _bossMisticPower, at 24% and 42% of the clip; with _atk 10 and power 1,
    /// that is 5 + 5 per swing. The coroutine then restores RUN and MOVE.
    /// </summary>
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);
        float length = 0f;
        bool isAttack = false;
        bool isAttack2 = false;
        float attackLength = 0f;
        float attackLength2 = 0f;
        float fs = 0f;

        var isThrow = false;

        while(!_target._isDeath && !isThrow)
        {
            // A target with a greater z ends the loop without swinging; continue jumps back to the
            // condition, which now fails on isThrow.
            if(_target._transform.position.z > _transform.position.z)
            {
                isThrow = true;
                continue;
            }

            length = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.ATTACK]);
            attackLength = length * 0.24f;
            attackLength2 = length * 0.42f;

            // fs is advanced after the hit checks, so a hit cannot land on the swing's first
            // frame.
            while (fs < length)
            {
                if (fs > attackLength && !isAttack)
                {
                    isAttack = true;
                    _target.SetDamage(_atk * 0.5f * _bossMisticPower, false);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                        AUDIOMIXERGROUP.EFFECT_MASTER,
                        _audioSource,
                        AUDIOCLIP.WOLFATK_7
                    );
                }

                if (fs > attackLength2 && !isAttack2)
                {
                    isAttack2 = true;
                    _target.SetDamage(_atk * 0.5f * _bossMisticPower, false);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                        AUDIOMIXERGROUP.EFFECT_MASTER,
                        _audioSource,
                        AUDIOCLIP.WOLFATK_7
                    );
                }

                fs += Time.deltaTime;

                yield return null;
            }

            SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.IDLE]);
            
            isAttack = isAttack2 = false;
            fs = 0f;

            // _preClipName is emptied after every swing, so the next ATTACK request starts with no
            // recorded previous clip.
            _preClipName = string.Empty;

            // Between swings, the unit pauses for _attackWait only if the target is still alive.
            if (!_target._isDeath)
            {
                yield return _attackWait;
            }
        }

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.RUN]);

        _target = null;
        SetStatus(STATUS.MOVE);
        _attackProc = null;
    }

    public override void ReAttack()
    {
        // Starts a fresh AttackProc only when a target is still held and _isFullcharging is false.
        if (null != _target && !_isFullcharging)
        {
            _attackProc = AttackProc();
            StartCoroutine(_attackProc);
        }
    }
    #endregion // 커스텀 클래스

    #region 오버라이드
    protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
    {
        // Takes a WOLF07_DEATH object from the pool and initialises it at this unit's position.
        var go = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF07_DEATH);
        go.InitDeathMesh(_transform.position, power, delay, scale);
    }

    public override void PlayDeathSound()
    {
        if (_isBoss)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                AUDIOMIXERGROUP.EFFECT_MASTER,
                _audioSource,
                AUDIOCLIP.BOSS_DIE
            );
        }
        else
        {
            // The int Random.Range upper bound is exclusive, so the +1 lets WOLFDAETH_3 be chosen.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
               AUDIOMIXERGROUP.EFFECT_MASTER,
               _audioSource,
               _isFullcharging ? AUDIOCLIP.WOLFEXPLOSION_1 : (AUDIOCLIP)UnityEngine.Random.Range((int)AUDIOCLIP.WOLFDAETH_1, (int)AUDIOCLIP.WOLFDAETH_3 + 1)
           );
        }
    }
    #endregion // 오버라이드
}
