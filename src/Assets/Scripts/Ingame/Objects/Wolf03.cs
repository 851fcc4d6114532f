/*
 * Drives a pooled enemy that throws stone projectiles, with separate behaviour for ordinary wolves
 * and a boss. ObjectOn starts one range-check coroutine and keeps it in _attackRangeProc. In the
 * ordinary path AttackRangeCheck polls distance while moving and starts AttackProc, which releases
 * a Wolf3Stone partway through the attack animation and then returns the wolf to MOVE. The boss
 * first drops in through BossAppearProc, then BossAttackRangeCheck acts while IDLE: it charges
 * skill throws at the player or runs BossAttackProc against a soldier, counting down the rows of
 * _bossPattern. When the pattern runs out, BossAtkEnd swaps in the ordinary range check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wolf03 : CWolf
{
    /// <summary>
    /// Last stone taken from the pool by any attack routine; ObjectOn clears it so a reused wolf
    /// starts without a reference from its previous life.
    /// </summary>
    private Wolf3Stone _weapon;

    public Wolf03()
    {
    }

    public override void Awake()
    {
        base.Awake();

        _poolName = POOL_NAME.WOLF03;

        // The cast requires the collider to be a BoxCollider, or it throws. The stored size is
        // scaled down on two axes, for example (1, 2, 1) becomes (1, 1.3, 0.4).
        _size = ((BoxCollider)_collider).size;
        _size.y *= 0.65f;
        _size.z *= 0.4f;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();

        // Runs after the base shutdown and returns the wolf to the pool under the name Awake
        // assigned.
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    public override void ObjectOn()
    {
        base.ObjectOn();

        _weapon = null;

        // Only one range-check coroutine runs at a time, and it is kept in _attackRangeProc so
        // BossAtkEnd can stop it and swap in the other kind.
        if(!_isBoss)    _attackRangeProc = AttackRangeCheck();
        else            _attackRangeProc = BossAttackRangeCheck();

        StartCoroutine(_attackRangeProc);
    }
    #region BossWolfStart
    /// <summary>
    /// Entrance in three phases: a level glide at height 3 to the grid stop position, a short idle
    /// pause, and a straight drop to the ground. After landing it plays the dust, sound and camera
    /// shake, waits one more second, then sets MOVE.
    /// </summary>
    protected override IEnumerator BossAppearProc()
    {
        float fs = 0;

        SetStatus(STATUS.THROW_BOSS);
        SetAnimation(_animationName[(int)ANIMATION_NAME.DOWN_AIR]);

        Vector3 start = _transform.position;
        Vector3 end = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(_bossStopIndex).position;

        // Both ends are raised to y = 3, so the first phase is a level glide and never moves
        // toward the ground.
        start.y = 3;
        end.y = 3;

        _throwingSpeed = 1;

        // fs advances by deltaTime times a speed that starts at 1 and loses 0.005 per frame until
        // it is no longer above 0.5. The glide slows for roughly the first hundred frames and then
        // holds steady; Lerp clamps, so the final frame lands exactly on end.
        while (fs < 1.0f)
        {
            fs += Time.deltaTime * _throwingSpeed;

            _transform.position = Vector3.Lerp(start, end, fs);
            // The shadow is pinned to y = 0 on every frame, so it stays on the ground while the
            // wolf moves in the air.
            var shadowPos = _shadow.transform.position;
            shadowPos.y = 0;
            _shadow.transform.position = shadowPos;

            if (_throwingSpeed > 0.5f) _throwingSpeed -= 0.005f;

            yield return null;
        }

        fs = 0;

        SetAnimation(_animationName[(int)ANIMATION_NAME.IDLE]);

        while (fs < 0.2f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0;

        // The drop starts where the glide ended, and end now differs only in y, so the wolf falls
        // straight down.
        start = _transform.position;
        end.y = 0;

        _throwingSpeed = 1.5f;

        while (fs < 1.0f)
        {
            fs += Time.deltaTime * _throwingSpeed;

            _transform.position = Vector3.Lerp(start, end, fs);
            var shadowPos = _shadow.transform.position;
            shadowPos.y = 0;
            _shadow.transform.position = shadowPos;

            yield return null;
        }

        _transform.position = end;

        // Landing feedback fires once, after the position has been set to the ground point.
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(end, 0);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.3f, 0.1f, 1.0f);

        fs = 0;

        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        _throwingSpeed = 0.5f;

        // Movement now takes over; BossAttackRangeCheck only acts while the status is IDLE or
        // KNOCKBACK.
        SetStatus(STATUS.MOVE);
    }

    /// <summary>
    /// Boss decision loop; it exits on death or once _bossPattern._isPatternEnd is set. In
    /// KNOCKBACK it only runs down the far-attack cooldown. In IDLE, every _attackCheckDelay
    /// seconds it picks a target: the soldier in its slot wins, otherwise the player if alive,
    /// otherwise nothing.
    /// </summary>
    private IEnumerator BossAttackRangeCheck()
    {
        float fs = 0;

        Vector3 targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;

        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

        float deltaTime = 0;

        while (!_isDeath && !_bossPattern._isPatternEnd)
        {
            switch (_status)
            {
                case STATUS.KNOCKBACK:
                    {
                        // Once the cooldown has run out, knockback sets _canBossAttack instead of
                        // decreasing it further.
                        if (_bossFarAttackDelay > 0) _bossFarAttackDelay -= Time.deltaTime;
                        else _canBossAttack = true;
                    }
                    break;
                case STATUS.IDLE:
                    {
                        deltaTime = Time.deltaTime;
                        _attackRangeCheckFs += deltaTime;

                        // In IDLE the cooldown only counts down while a player target is held from
                        // the last check.
                        if (_bossFarAttackDelay > 0 && _playerTarget != null) _bossFarAttackDelay -= deltaTime;

                        if (_attackRangeCheckFs > _attackCheckDelay)
                        {
                            // Soldier slot for this lane, read at _lineNumber + 5; a present
                            // soldier always takes priority over the player.
                            _target = SingletonMonoBehaviour<StageManager>.Instance._soldiers[_lineNumber + 5];
                            _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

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
                                _playerTarget = null;
                            }

                            if (_playerTarget != null)
                            {
                                // The skill throw needs both an expired cooldown and a living
                                // player target; otherwise this check does nothing and the timer
                                // still resets below.
                                if (_bossFarAttackDelay <= 0 && _playerTarget != null)
                                {
                                    _canBossAttack = false;

                                    float shotTime = 0;
                                    bool isShot = false;
                                    float aniLenth = 0;

                                    _isBossAttackCancle = false;

                                    fs = 0;

                                    // The skill for this throw comes from BossSkillManager, keyed
                                    // by this wolf's pool name.
                                    _bossSkillType = SingletonMonoBehaviour<BossSkillManager>.Instance.GetBossSkill(_poolName, BOSS_SKILL_TYPE.NONE);

                                    SetStatus(STATUS.THROW_START);
                                    // SetAnimation returns the clip length, and that length is
                                    // used as the wait before the charge loop starts.
                                    aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.THROW_START]);

                                    while (fs < aniLenth)
                                    {
                                        fs += Time.deltaTime;
                                        yield return null;
                                    }

                                    SetStatus(STATUS.THROW_LOOP);
                                    // Takes the pooled prop that matches the chosen skill and
                                    // attaches it to _bossSkillEffectParent while the boss
                                    // charges.
                                    switch (_bossSkillType)
                                    {
                                        case BOSS_SKILL_TYPE.ICE: _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPICE); break;
                                        case BOSS_SKILL_TYPE.MEAT: _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPMEAT); break;
                                        case BOSS_SKILL_TYPE.HEAL: _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPHEAL); break;
                                        case BOSS_SKILL_TYPE.FIRE: _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPFIRE); break;
                                        case BOSS_SKILL_TYPE.MISTIC: _skillProperty = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.PROPMISTIC); break;
                                    }
                                    _skillProperty.SetPosition(_bossSkillEffectParent);

                                    SetAnimation(_animationName[(int)ANIMATION_NAME.THROW_LOOP]);

                                    _isBossSkillChargingSound = true;

                                    SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);

                                    fs = 0;

                                    // Charging lasts _property._cancleTime seconds, or less if
                                    // _isBossAttackCancle is set from outside this coroutine
                                    // during the wait.
                                    while (fs < _property._cancleTime && !_isBossAttackCancle)
                                    {
                                        fs += Time.deltaTime;
                                        yield return null;
                                    }

                                    // The looping charge sound is stopped on both outcomes,
                                    // cancelled or completed.
                                    SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);
                                    _isBossSkillChargingSound = false;

                                    // On cancel the prop goes back to the pool, the skill is
                                    // cleared and no stone is thrown, but the pattern counters
                                    // below still advance.
                                    if (_isBossAttackCancle)
                                    {
                                        _skillProperty.ObjectOff();
                                        _skillProperty = null;
                                        _bossSkillType = BOSS_SKILL_TYPE.NONE;
                                    }
                                    else
                                    {
                                        SetStatus(STATUS.THROW_END);
                                        aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.THROW_END]);

                                        // The stone leaves at 32% of the clip; for example, a 1.0
                                        // s throw-end clip releases it at 0.32 s.
                                        shotTime = aniLenth * 0.32f;

                                        fs = 0;
                                        while (fs < aniLenth)
                                        {
                                            fs += Time.deltaTime;

                                            if (fs > shotTime && !isShot)
                                            {
                                                _weapon = (Wolf3Stone)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF03_STONE);
                                                // The stone receives the attack value, both targets,
                                                // the muzzle position, the literal 2, and the skill
                                                // type and prop. The local references are then
                                                // cleared, so this routine no longer returns the
                                                // prop itself.
                                                _weapon.Init(_property._atk, _playerTarget, _target, _projectilePos.position, 2, _bossSkillType, _skillProperty);

                                                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
                                                
                                                isShot = true;
                                                _skillProperty = null;
                                                _bossSkillType = BOSS_SKILL_TYPE.NONE;
                                            }

                                            yield return null;
                                        }

                                        SetStatus(STATUS.MOVE);
                                        SetAnimation(_animationName[(int)ANIMATION_NAME.RUN]);
                                    }

                                    // The cooldown restarts from _property._bossAtkDelay after
                                    // every charged throw, whether it was cancelled or not, and
                                    // both targets are dropped.
                                    _bossFarAttackDelay = _property._bossAtkDelay;
                                    _playerTarget = null;
                                    _target = null;

                                    // Each throw uses up one count of the current row (_one, _two,
                                    // _three). A row with counts left sends the boss HORIZONTAL to
                                    // a nearby lane. An exhausted row advances _currentRow and
                                    // sends it VERTICAL to a farther stop, or ends the pattern.
                                    switch (_bossPattern._currentRow)
                                    {
                                        case 0:
                                            {
                                                _bossPattern._one--;

                                                if (_bossPattern._one <= 0)
                                                {
                                                    _bossPattern._currentRow++;
                                                    // The new stop index is the lane number offset from
                                                    // TITLE_FAR_1_3, so the stops for each lane must sit
                                                    // in consecutive enum values.
                                                    _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
                                                    _throwingSpeed = 0.8f;
                                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                                }
                                                else
                                                {
                                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                                    // The integer Random.Range(-1, 2) yields -1, 0 or 1,
                                                    // and the result is clamped to LINE_0..LINE_4. For
                                                    // example, lane 4 plus 1 gives 5, which clamps back
                                                    // to 4, so the stop index below does not change.
                                                    _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 2);
                                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                                    // The stop index moves by the same lane delta, which
                                                    // assumes the stop indices of a row are laid out in
                                                    // lane order.
                                                    _bossStopIndex += (int)(_bossPattern._dstLine - _lineNumber);
                                                }

                                                break;
                                            }
                                        case 1:
                                            {
                                                _bossPattern._two--;

                                                if (_bossPattern._two <= 0)
                                                {
                                                    _bossPattern._currentRow++;

                                                    // With no counts in row three, the pattern finishes
                                                    // after row two. The player is re-targeted and the
                                                    // wolf switches to ordinary behaviour.
                                                    if (_bossPattern._three == 0)
                                                    {
                                                        _bossPattern._isPatternEnd = true;
                                                        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

                                                        BossAtkEnd();
                                                    }
                                                    else
                                                    {
                                                        _throwingSpeed = 1;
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
                                                    _bossStopIndex += (int)(_bossPattern._dstLine - _lineNumber);
                                                }

                                                break;
                                            }
                                        case 2:
                                            {
                                                _bossPattern._three--;

                                                if (_bossPattern._three <= 0)
                                                {
                                                    // Setting _isPatternEnd also satisfies this loop's
                                                    // exit condition, alongside the coroutine swap done
                                                    // in BossAtkEnd.
                                                    _bossPattern._isPatternEnd = true;
                                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;

                                                    BossAtkEnd();
                                                }
                                                else
                                                {
                                                    _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                                    _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 2);
                                                    _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                                    _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                                    _bossStopIndex += (int)(_bossPattern._dstLine - _lineNumber);
                                                }

                                                break;
                                            }
                                    }
                                }
                            }
                            else if (_target != null)
                            {
                                _canBossAttack = false;
                                if (_attackProc != null) StopCoroutine(_attackProc);

                                _attackProc = BossAttackProc();
                                StartCoroutine(_attackProc);
                            }

                            fs = 0;
                            // The check timer restarts after every decision, including checks
                            // where nothing was chosen.
                            _attackRangeCheckFs = 0;
                        }
                    }
                    break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stops the coroutine held in _attackRangeProc and starts AttackRangeCheck in its place.
    /// Afterwards the boss only attacks while in MOVE, using the ordinary rules.
    /// </summary>
    private void BossAtkEnd()
    {
        StopCoroutine(_attackRangeProc);
        _attackRangeProc = AttackRangeCheck();
        StartCoroutine(_attackRangeProc);
    }

    /// <summary>
    /// Boss melee-range throw against a soldier. Unlike AttackProc it ignores _bossMisticPower,
    /// passes 1, always waits _attackWait afterwards, and returns to IDLE instead of MOVE.
    /// </summary>
    private IEnumerator BossAttackProc()
    {
        SetStatus(STATUS.ATTACK);

        float length = 0;

        float shotTime = 0;
        bool isShot = false;
        float fs = 0;

        // The default branch covers a SetStatus call that left some status other than ATTACK; the
        // routine then just waits a frame and resets.
        switch (_status)
        {
            case STATUS.ATTACK:
                length = SetAnimation(_animationName[(int)ANIMATION_NAME.ATTACK]);
                shotTime = length * 0.32f;

                // The attack particle is turned off for the throw and back on once the animation
                // has finished.
                OffAtkParticle();
                // The animation loop ends early if both targets are cleared elsewhere; if that
                // happens before the 32% point, no stone is thrown.
                while (((null != _target) || (null != _playerTarget)) && fs < length)
                {
                    fs += Time.deltaTime;

                    if (fs > shotTime && !isShot)
                    {
                        _weapon = (Wolf3Stone)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF03_STONE);
                        _weapon.Init(_property._atk, _playerTarget, _target, _projectilePos.position, 1, BOSS_SKILL_TYPE.NONE, null);

                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_3);

                        isShot = true;
                    }

                    yield return null;
                }

                isShot = false;
                fs = 0;

                SetAnimation(_animationName[(int)ANIMATION_NAME.IDLE]);

                OnAtkParticle();
                yield return _attackWait;
                break;
            default:
                yield return null;
                break;
        }

        // Priming the timer at the delay means the next IDLE frame adds deltaTime, exceeds the
        // strict comparison, and runs a target check at once.
        _attackRangeCheckFs = _attackCheckDelay;
        SetAnimation(_animationName[(int)ANIMATION_NAME.IDLE]);

        _playerTarget = null;
        _target = null;

        SetStatus(STATUS.IDLE);
        // Clearing _attackProc marks that no attack routine is running, so later starters have
        // nothing to stop.
        _attackProc = null;
    }
    #endregion
    #region WildWolfStart
    /// <summary>
    /// Ordinary wolf behaviour: while the status is MOVE, a check runs every _attackCheckDelay
    /// seconds and starts AttackProc when the target is in range. Any other status pauses the
    /// checks, including ATTACK while AttackProc runs.
    /// </summary>
    private IEnumerator AttackRangeCheck()
    {
        Vector3 targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;

        float distance = 0;
        // This value is compared against squared distance. For example, _property._range = 100
        // gives 885, which is a reach of about 29.7 units.
        float range = 885f * _property._range * 0.01f;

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

                        // A soldier already targeted is kept; the lane slot is only read when
                        // there is no current soldier.
                        if (null == _target)
                        {
                            _target = SingletonMonoBehaviour<StageManager>.Instance._soldiers[_lineNumber + 5];
                        }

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

                        // If there is neither a soldier nor a living player, targetPos keeps its
                        // previous value (the house position or the last target position).
                        distance = (_transform.position - targetPos).sqrMagnitude;

                        // In range starts the attack and replaces any previous routine. Out of
                        // range drops the soldier, so the next check reads the lane slot again.
                        if (distance <= range)
                        {
                            if (_attackProc != null) StopCoroutine(_attackProc);
                            _attackProc = AttackProc();
                            StartCoroutine(_attackProc);
                        }
                        else _target = null;

                        _attackRangeCheckFs = 0;
                    }
                    break;
                // Priming the timer makes the first check run on the first MOVE frame after an
                // attack or any other status.
                default:    _attackRangeCheckFs = _attackCheckDelay; break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ordinary attack: plays the attack clip and releases one Wolf3Stone at 32% of its length. It
    /// then returns to running and MOVE with both targets cleared.
    /// </summary>
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);

        float length = 0;

        float shotTime = 0;
        bool isShot = false;

        float fs = 0;

        switch (_status)
        {
            case STATUS.ATTACK:
                length = SetAnimation(_animationName[(int)ANIMATION_NAME.ATTACK]);
                shotTime = length * 0.32f;

                OffAtkParticle();
                while (((null != _target) || (null != _playerTarget)) && fs < length)
                {
                    fs += Time.deltaTime;

                    if (fs > shotTime && !isShot)
                    {
                        _weapon = (Wolf3Stone)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF03_STONE);
                        
                        // Damage is scaled by _bossMisticPower, and the fifth argument is 2 for a
                        // boss and 1 otherwise.
                        _weapon.Init(_property._atk * _bossMisticPower, _playerTarget, _target, _projectilePos.position, (_isBoss) ? 2 : 1, BOSS_SKILL_TYPE.NONE, null);

                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_3);

                        isShot = true;
                    }

                    yield return null;
                }

                isShot = false;
                fs = 0;

                SetAnimation(_animationName[(int)ANIMATION_NAME.IDLE]);

                OnAtkParticle();
                // The post-attack wait only happens while a target is still alive; after a kill
                // the wolf goes back to running at once.
                if ((null != _target && !_target._isDeath) || (null != _playerTarget && !_playerTarget._isDeath)) yield return _attackWait;
                break;
            default:
                yield return null;
                break;
        }

        // Priming the timer lets AttackRangeCheck re-evaluate on the first MOVE frame.
        _attackRangeCheckFs = _attackCheckDelay;
        SetAnimation(_animationName[(int)ANIMATION_NAME.RUN]);

        _playerTarget = null;
        _target = null;

        SetStatus(STATUS.MOVE);
        _attackProc = null;
    }
    #endregion
    public override void ReAttack()
    {
        base.ReAttack();

        // After the base class handles the attack restart, the running animation is put back.
        SetAnimation(_animationName[(int)ANIMATION_NAME.RUN]);
    }

    protected override void ThrowMesh(float power, float delay = 3, float scale = 2)
    {
        // Death pieces come from the WOLF03_DEATH pool and are started at the current position
        // with the given power, delay and scale.
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF03_DEATH).InitDeathMesh(_transform.position, power, delay, scale);
    }

    public override void PlayDeathSound()
    {
        if (_isBoss)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
        }
        else
        {
            // A full charge plays its dedicated clip. Otherwise one of WOLFDIE_01 to WOLFDIE_03 is
            // chosen: the integer Random.Range excludes its upper bound, hence the +1, and the
            // three clips must be consecutive enum values.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (_isFullcharging) ? AUDIOCLIP.WOLFDIE_28 : (AUDIOCLIP)Random.Range((int)AUDIOCLIP.WOLFDIE_01, (int)AUDIOCLIP.WOLFDIE_03 + 1));
        }
    }
}
