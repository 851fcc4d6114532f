/*
 * A pooled ranged enemy that fires Wolf6Bullet projectiles taken from the object pool. ObjectOn
 * starts one of two polling coroutines and stores it in _attackRangeProc. For an ordinary unit,
 * AttackRangeCheck runs while moving and starts AttackProc once the target is within range. For a
 * boss, BossAttackRangeCheck runs while idle: it makes a basic attack when a soldier holds this
 * line, or otherwise charges a skill shot at the player and advances the _bossPattern counters.
 * When the pattern finishes, BossAtkEnd replaces the boss loop with AttackRangeCheck. The polling
 * loops and attack coroutines share _status, _target, _playerTarget, _attackRangeCheckFs and
 * _attackProc, and each attack coroutine resets them on exit to hand control back.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 잡몹 클래스.
/// </summary>
public class Wolf06 : CWolf
{
    #region 필드
    /// <summary>
    /// Holds the last bullet taken from the pool. It is cleared in ObjectOn and overwritten on
    /// every shot, so it only ever refers to the most recent projectile.
    /// </summary>
    private Wolf6Bullet _weapon;
    #endregion // 필드

    #region Unity 콜백 함수
    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.WOLF06;
        // The cast requires the collider to be a BoxCollider, or it throws. The size is then
        // shrunk on y and z; for example, a 1×2×2 box becomes 1×1.46×0.9.
        _size = ((BoxCollider)_collider).size;

        _size.y *= 0.73f;
        _size.z *= 0.45f;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();
        // Base cleanup runs first, then the instance returns to the pool under the _poolName set
        // in Awake.
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    public override void ObjectOn()
    {
        base.ObjectOn();
        // A pooled instance is reused, so the bullet reference from its previous life is dropped
        // here.
        _weapon = null;

        // The chosen loop is kept in _attackRangeProc so that BossAtkEnd can later stop it and
        // swap in the normal loop.
        if (!_isBoss)
            _attackRangeProc = AttackRangeCheck();

        else
            _attackRangeProc = BossAttackRangeCheck();

        StartCoroutine(_attackRangeProc);
    }
    #endregion // Unity 콜백 함수


    #region 보스관련
    /// <summary>
    /// Moves the boss from its current position to grid slot 27 over about 1/_throwingSpeed
    /// seconds; at a speed of 2, fs reaches 1 after about 0.5 s. It then plays the appear sound,
    /// shakes the camera, schedules SwitchPos, and sets the status to MOVE.
    /// </summary>
    protected override IEnumerator BossAppearProc()
    {
        float fs = 0f;

        SetStatus(STATUS.THROW_BOSS);

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.THROW]);

        Vector3 start = _transform.position;
        Vector3 end = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(27).position;

        while (fs < 1f)
        {
            fs += Time.deltaTime * _throwingSpeed;
            _transform.position = Vector3.Lerp(start, end, fs);
            yield return null;
        }

        _transform.position = end;

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
            AUDIOMIXERGROUP.EFFECT_MASTER,
            _audioSource,
            AUDIOCLIP.BOSS_APEAR
        );

        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.7f, 0.4f, 1f);

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.IDLE]);
        // The coroutine is started by its string name, so renaming SwitchPos breaks this call
        // without any compile error.
        StartCoroutine("SwitchPos");

        // Later moves use 0.5 until the pattern code changes the speed to 0.8 or 1.
        _throwingSpeed = 0.5f;

        SetStatus(STATUS.MOVE);
    }

    /// <summary>
    /// Waits 0.5 s of unscaled time, so Time.timeScale does not stretch it, then snaps to the grid
    /// slot of the current _bossStopIndex.
    /// </summary>
    private IEnumerator SwitchPos() // 보스가 올라오며 포지션 다시잡기용.
    {
        float fs = 0f;

        while (fs < 0.5f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _transform.position = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(_bossStopIndex).position;
    }

    /// <summary>
    /// Runs until the boss dies or _bossPattern._isPatternEnd is set, and only acts in the IDLE and
    /// KNOCKBACK states. In IDLE it decides once every _attackCheckDelay seconds. A soldier in this
    /// line triggers BossAttackProc. Otherwise, a living player and an expired _bossFarAttackDelay
    /// trigger the charged skill shot inline.
    /// </summary>
    private IEnumerator BossAttackRangeCheck()
    {
        float fs = 0f;
        Vector3 targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;

        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;
        float deltaTime = 0f;

        while (!_isDeath && !_bossPattern._isPatternEnd)
        {
            switch (_status)
            {
                case STATUS.IDLE:
                    deltaTime = Time.deltaTime;

                    _attackRangeCheckFs += deltaTime;

                    // The far-attack cooldown only ticks down while a player reference is held.
                    if (_bossFarAttackDelay > 0f && _playerTarget != null)
                    {
                        _bossFarAttackDelay -= deltaTime;
                    }


                    if (_attackRangeCheckFs > _attackCheckDelay)
                    {
                        // The soldier slot is _lineNumber offset by 5. A null slot falls through
                        // to the player check.
                        _target = SingletonMonoBehaviour<StageManager>.Instance._soldiers[_lineNumber + 5U];
                        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

                        // A soldier takes precedence. Clearing _playerTarget skips the skill-shot
                        // branch, so the basic attack below runs instead.
                        if (null != _target)
                        {
                            targetPos = _target._transform.position;
                            _playerTarget = null;
                        }
                        else if (!_playerTarget._isDeath)
                        {
                            targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
                            _target = null;
                        }
                        else
                        {
                            // With no soldier and a dead player, both references end up null, and
                            // nothing fires on this check.
                            _playerTarget = null;
                        }

                        // The charged skill shot is only considered when the player is the chosen
                        // target, and only after the cooldown reaches zero.
                        if(_playerTarget != null)
                        {
                            if (_bossFarAttackDelay <= 0f && _playerTarget != null)
                            {
                                _canBossAttack = false;
                                float shotTime = 0f;
                                bool isShot = false;
                                float aniLenth = 0f;
                                _isBossAttackCancle = false;
                                fs = 0f;

                                // The skill type is requested from BossSkillManager using this
                                // unit's pool name.
                                _bossSkillType = SingletonMonoBehaviour<BossSkillManager>.Instance.GetBossSkill(_poolName, BOSS_SKILL_TYPE.NONE);

                                SetStatus(STATUS.THROW_START);
                                aniLenth = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.BOSS_ATTACK_START]);

                                // Waits out the full start animation before entering the charging
                                // loop.
                                while (fs < aniLenth)
                                {
                                    fs += Time.deltaTime;
                                    yield return null;
                                }
                                SetStatus(STATUS.THROW_LOOP);

                                // Each skill type maps to its own pooled prop, which is attached
                                // at _bossSkillEffectParent while charging.
                                switch (_bossSkillType)
                                {
                                    case BOSS_SKILL_TYPE.ICE:
                                        _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPICE);
                                        break;

                                    case BOSS_SKILL_TYPE.MEAT:
                                        _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPMEAT);
                                        break;

                                    case BOSS_SKILL_TYPE.HEAL:
                                        _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPHEAL);
                                        break;

                                    case BOSS_SKILL_TYPE.FIRE:
                                        _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPFIRE);
                                        break;

                                    case BOSS_SKILL_TYPE.MISTIC:
                                        _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPMISTIC);
                                        break;
                                }

                                _skillProperty.SetPosition(_bossSkillEffectParent);

                                SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.BOSS_ATTACK_LOOP]);

                                _isBossSkillChargingSound = true;

                                SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(
                                    AUDIOMIXERGROUP.EFFECT_MASTER,
                                    _audioSource,
                                    AUDIOCLIP.BOSS_CHARGING
                                );

                                fs = 0f;

                                // Charging lasts _property._cancleTime seconds, unless
                                // _isBossAttackCancle becomes true during the wait, which ends it
                                // early.
                                while (fs < _property._cancleTime && !_isBossAttackCancle)
                                {
                                    fs += Time.deltaTime;
                                    yield return null;
                                }

                                SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);

                                _isBossSkillChargingSound = false;

                                // On a cancel, the prop is switched off and no bullet is fired.
                                // The cooldown reset and pattern advance below still run.
                                if (_isBossAttackCancle)
                                {
                                    _skillProperty.ObjectOff();
                                    _skillProperty = null;

                                    _bossSkillType = BOSS_SKILL_TYPE.NONE;
                                }
                                else
                                {
                                    SetStatus(STATUS.THROW_END);
                                    aniLenth = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.BOSS_ATTACK_END]);
                                    // The shot fires at 32% of the end clip; a 1.25 s clip fires
                                    // after 0.4 s. The isShot flag keeps it to one bullet per
                                    // clip.
                                    shotTime = aniLenth * 0.32f;
                                    fs = 0f;

                                    while (fs < aniLenth)
                                    {
                                        fs += Time.deltaTime;

                                        if (fs > shotTime && !isShot)
                                        {
                                            _weapon = (Wolf6Bullet)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF06_BULLET);
                                            _weapon.Init(
                                                _property._atk,
                                                _playerTarget,
                                                _target,
                                                _projectilePos.position,
                                                2f,
                                                _bossSkillType,
                                                _skillProperty
                                            );

                                            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                                                 AUDIOMIXERGROUP.EFFECT_MASTER,
                                                 _audioSource,
                                                 AUDIOCLIP.BOSS_SHOT
                                            );

                                            isShot = true;
                                            // The prop and skill type now go only to the bullet;
                                            // this unit keeps no reference to them.
                                            _skillProperty = null;
                                            _bossSkillType = BOSS_SKILL_TYPE.NONE;
                                        }

                                        yield return null;
                                    }
                                    SetStatus(STATUS.MOVE);
                                    SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.RUN]);
                                }

                                // Whether the shot fired or was cancelled, the cooldown restarts
                                // from _bossAtkDelay and both target references are cleared.
                                _bossFarAttackDelay = _property._bossAtkDelay;
                                _playerTarget = null;
                                _target = null;

                                // Row 0 spends _one attacks, row 1 spends _two, and row 2 spends
                                // _three. While a row has attacks left, the boss moves HORIZONTAL
                                // to a random neighbouring line. When a row empties, it moves
                                // VERTICAL to a farther stop index.
                                switch (_bossPattern._currentRow)
                                {
                                    case 0:
                                        {
                                            _bossPattern._one--;

                                            if (_bossPattern._one <= 0)
                                            {
                                                ++_bossPattern._currentRow;
                                                // The new stop index is the line number offset by
                                                // TITLE_FAR_1_3, reached at a throwing speed of 0.8.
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

                                                // If row 2 has no attacks left, the pattern ends
                                                // here. BossAtkEnd stops the coroutine stored in
                                                // _attackRangeProc (this one) and starts
                                                // AttackRangeCheck.
                                                if (_bossPattern._three == 0)
                                                {
                                                    _bossPattern._isPatternEnd = true;

                                                    _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;
                                                    BossAtkEnd();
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

                                                BossAtkEnd();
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
                            }
                        }
                        else if(_target != null)
                        {
                            // A basic attack on the soldier replaces any attack coroutine still
                            // running, so only one runs at a time.
                            _canBossAttack = false;

                            if (_attackProc != null)
                                StopCoroutine(_attackProc);

                            _attackProc = BossAttackProc();
                            StartCoroutine(_attackProc);
                        }

                        // The timer restarts after every decision, so the next check comes
                        // _attackCheckDelay seconds later.
                        fs = 0f;
                        _attackRangeCheckFs = 0f;
                    }
                    break;

                // While knocked back, the far-attack cooldown keeps falling. Once it is spent,
                // _canBossAttack is set; the IDLE branch only ever clears it.
                case STATUS.KNOCKBACK:
                    if (_bossFarAttackDelay > 0f)
                    {
                        _bossFarAttackDelay -= Time.deltaTime;
                    }
                    else
                    {
                        _canBossAttack = true;
                    }
                    break;
            }

            yield return null;
        }
    }

    private void BossAtkEnd()
    {
        // The stored coroutine is stopped before being replaced, so the boss loop and the normal
        // loop never run together.
        StopCoroutine(_attackRangeProc);

        _attackRangeProc = AttackRangeCheck();
        StartCoroutine(_attackRangeProc);
    }

    /// <summary>
    /// Performs one basic shot at the held target and then returns the boss to IDLE. The default
    /// branch only runs if SetStatus leaves _status at something other than ATTACK.
    /// </summary>
    private IEnumerator BossAttackProc()
    {
        SetStatus(STATUS.ATTACK);
        float length = 0f;
        float shotTime = 0f;
        bool isShot = false;
        float fs = 0f;

        switch (_status)
        {
            case STATUS.ATTACK:
                length = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.ATTACK]);
                // The bullet fires at 32% of the attack clip. The loop also ends early if both
                // target references become null.
                shotTime = length * 0.32f;

                // The attack particle is switched off for the length of the animation and switched
                // back on afterward.
                OffAtkParticle();

                while ((null != _target || null != _playerTarget) && fs < length)
                {
                    fs += Time.deltaTime;

                    if (fs > shotTime && !isShot)
                    {
                        _weapon = (Wolf6Bullet)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF06_BULLET);
                        _weapon.Init(
                            _property._atk,
                            _playerTarget,
                            _target,
                            _projectilePos.position,
                            2f,
                            BOSS_SKILL_TYPE.NONE
                        );

                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                             AUDIOMIXERGROUP.EFFECT_MASTER,
                             _audioSource,
                             AUDIOCLIP.WOLFATK_6
                        );

                        isShot = true;
                    }

                    yield return null;
                }

                isShot = false;
                fs = 0f;
                SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.IDLE]);

                OnAtkParticle();

                // After the animation, the coroutine pauses for _attackWait before giving control
                // back.
                yield return _attackWait;

                break;

            default:
                yield return null;
                break;
        }

        // Setting the timer equal to the delay makes the next IDLE frame decide at once. With a
        // 0.5 s delay, one 0.016 s frame brings it to 0.516, which passes the strict > test.
        _attackRangeCheckFs = _attackCheckDelay;

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.IDLE]);

        _playerTarget = null;
        _target = null;

        // IDLE is the state BossAttackRangeCheck polls, so this hands control back to it.
        SetStatus(STATUS.IDLE);
        _attackProc = null;
    }
    #endregion // 보스관련


    #region 커스텀 클래스
    /// <summary>
    /// 공격 범위체크.
    /// </summary>
    private IEnumerator AttackRangeCheck()
    {
        // Polls while the unit is alive. In MOVE it re-picks the target every _attackCheckDelay
        // seconds and starts AttackProc when that target is within range.
        Vector3 targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
        float distance = 0f;
        // The range is compared against a squared distance. For _range 100, the limit is 885,
        // which is a radius of about 29.7 units.
        float range = (885f * _property._range) * .01f;

        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

        while (!_isDeath)
        {
            switch (_status)
            {
                case STATUS.MOVE:
                    _attackRangeCheckFs += Time.deltaTime;

                    if (_attackRangeCheckFs > _attackCheckDelay)
                    {
                        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

                        // An already held soldier is kept; otherwise the soldier slot for this
                        // line is read.
                        if (null == _target)
                            _target = SingletonMonoBehaviour<StageManager>.Instance._soldiers[_lineNumber + 5U];

                        if (null != _target)
                        {
                            targetPos = _target._transform.position;
                            _playerTarget = null;
                        }
                        else if (!_playerTarget._isDeath)
                        {
                            targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
                            _target = null;
                        }

                        distance = (_transform.position - targetPos).sqrMagnitude;

                        // Within range, any running attack coroutine is replaced by a fresh
                        // AttackProc, which sets the status to ATTACK and pauses this polling.
                        if (distance <= range)
                        {
                            if (_attackProc != null)
                                StopCoroutine(_attackProc);

                            _attackProc = AttackProc();
                            StartCoroutine(_attackProc);
                        }
                        else
                        {
                            // An out-of-range soldier is dropped, so the next check reads the slot
                            // again.
                            _target = null;
                        }

                        _attackRangeCheckFs = 0f;
                    }
                    break;

                default:
                    // Outside MOVE, the timer is held at the delay, so the first MOVE frame after
                    // an attack checks immediately.
                    _attackRangeCheckFs = _attackCheckDelay;
                    break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Fires one bullet at 15% of the attack clip. Damage is scaled by _bossMisticPower, and the
    /// fifth Init argument is 2 for a boss and 1 otherwise. The coroutine then restores RUN and
    /// MOVE and clears the targets.
    /// </summary>
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);
        float length = 0f;
        float shotTime = 0f;
        bool isShot = false;
        float fs = 0f;

        switch (_status)
        {
            case STATUS.ATTACK:
                length = SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.ATTACK]);
                shotTime = length * 0.15f;

                while ((null != _target || null != _playerTarget) && fs < length)
                {
                    fs += Time.deltaTime;

                    if (fs > shotTime && !isShot)
                    {
                        _weapon = (Wolf6Bullet)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF06_BULLET);
                        _weapon.Init(
                            _property._atk * _bossMisticPower,
                            _playerTarget,
                            _target,
                            _projectilePos.position,
                            _isBoss ? 2f : 1f,
                            BOSS_SKILL_TYPE.NONE
                        );

                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
                             AUDIOMIXERGROUP.EFFECT_MASTER,
                             _audioSource,
                             AUDIOCLIP.WOLFATK_6
                        );

                        ShotParticle();

                        isShot = true;
                    }

                    yield return null;
                }

                isShot = false;
                fs = 0f;

                SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.IDLE]);

                // The _attackWait pause is skipped when the target has died, so the unit resumes
                // moving without delay.
                if ((null != _target && !_target._isDeath) || (null != _playerTarget && !_playerTarget._isDeath))
                    yield return _attackWait;
                break;

            default:
                yield return null;
                break;
        }

        // This makes AttackRangeCheck re-check on its first MOVE frame, as in the boss version.
        _attackRangeCheckFs = _attackCheckDelay;

        SetAnimation(CWolf._animationName[(int)ANIMATION_NAME.RUN]);

        _playerTarget = null;
        _target = null;

        SetStatus(STATUS.MOVE);
        _attackProc = null;
    }

    public override void ReAttack()
    {
        base.ReAttack();
    }
    #endregion // 커스텀 클래스

    #region 오버라이드
    /// <summary>
    /// Takes a WOLF06_DEATH object from the pool and initialises it at this unit's position with
    /// the given power, delay and scale.
    /// </summary>
    protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
    {
        var go = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF06_DEATH);
        go.InitDeathMesh(_transform.position, power, delay, scale);
    }

    /// <summary>
    /// A boss plays BOSS_DIE. A full charge plays WOLFEXPLOSION_1. Otherwise the int Random.Range,
    /// whose upper bound is exclusive and hence the +1, picks one of WOLFDAETH_1 through
    /// WOLFDAETH_3, which must be consecutive enum values.
    /// </summary>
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
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(
               AUDIOMIXERGROUP.EFFECT_MASTER,
               _audioSource,
               _isFullcharging ? AUDIOCLIP.WOLFEXPLOSION_1 : (AUDIOCLIP)UnityEngine.Random.Range((int)AUDIOCLIP.WOLFDAETH_1, (int)AUDIOCLIP.WOLFDAETH_3 + 1)
           );
        }
    }
    #endregion // 오버라이드
}
