/*
 * Runs a ranged wolf that fires pooled Wolf10Cannon projectiles at the soldier in its own line or,
 * when there is none, at the player. ObjectOn picks one of two polling coroutines and keeps it in
 * _attackRangeProc. Ordinary wolves run AttackRangeCheck, which starts AttackProc once a target is
 * within range. Bosses run BossAttackRangeCheck, which fires charged skill shots at the player or
 * starts BossAttackProc against a soldier. The boss loop walks the rows and counters of
 * _bossPattern to choose its next stop point, and when the pattern ends BossAtkEnd swaps in the
 * ordinary check. Each attack coroutine is kept in _attackProc so a new one can stop the old one,
 * and each returns the status to the state its polling loop watches.
 */
using UnityEngine;
using System.Collections;

public class Wolf10 : CWolf
{
    /// <summary>
    /// Last cannon taken from the pool; ObjectOn clears it so a reused wolf starts without one.
    /// </summary>
    private Wolf10Cannon _weapon;

    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.WOLF10;
        _bloodHitLocalPos = new Vector3(0.0f, 0.427f, 0.0f);
        // The cast requires the collider to be a BoxCollider; the copied size is then cut to 79%
        // of its height, so a height of 1.0 becomes 0.79.
        _size = ((BoxCollider)_collider).size;
        _size.y *= 0.79f;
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
        _weapon = null;
        if (!_isBoss)
        {
            _attackRangeProc = AttackRangeCheck();
        }
        else
        {
            _attackRangeProc = BossAttackRangeCheck();
        }

        // The enumerator is kept in _attackRangeProc so BossAtkEnd can stop the boss loop and
        // start the ordinary check in its place.
        StartCoroutine(_attackRangeProc);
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

        // fs grows by deltaTime × _throwingSpeed, so the approach takes 1/_throwingSpeed seconds,
        // e.g. 2 s at a speed of 0.5; a speed of zero never finishes.
        while (fs < 1.0f)
        {
            fs += Time.deltaTime * _throwingSpeed;
            _transform.position = Vector3.Lerp(start, end, fs);
            yield return null;
        }

        _transform.position = end;
        SetAnimation(_animationName[(int)ANIMATION_NAME.MOVE]);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.3f, 0.1f, 1.0f);

        // One-second pause while the landing sound and camera shake play, before the boss is
        // allowed to move.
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
    // 보스 이펙트 생성
    /// <summary>
    /// 보스 이펙트 생성
    /// </summary>
    //=========================================================================================
    private IEnumerator BossAttackRangeCheck()
    {
        float fs = 0.0f;
        Vector3 targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

        float deltaTime = 0.0f;
        // Polls once per frame until the wolf dies or the pattern ends; both flags are checked
        // only at the top of each pass.
        while (!_isDeath && !_bossPattern._isPatternEnd)
        {
            switch (_status)
            {
                // While knocked back, the far-attack cooldown keeps counting down, and once it is
                // spent _canBossAttack is raised; no attack starts from this status.
                case STATUS.KNOCKBACK:
                    if (_bossFarAttackDelay > 0.0f)
                    {
                        _bossFarAttackDelay -= Time.deltaTime;
                    }
                    else
                    {
                        _canBossAttack = true;
                    }
                    break;
                
                case STATUS.IDLE:
                    deltaTime = Time.deltaTime;
                    _attackRangeCheckFs += deltaTime;

                    // 원거리 공격 딜레이 체크
                    if (_bossFarAttackDelay > 0.0f && null != _playerTarget)
                    {
                        _bossFarAttackDelay -= deltaTime;
                    }

                    // Targets are rechecked every _attackCheckDelay seconds of IDLE time; other
                    // statuses leave this timer untouched.
                    if (_attackRangeCheckFs > _attackCheckDelay)
                    {
                        // The soldier lookup uses the wolf's line number offset by 5 as the index
                        // into _soldiers; a soldier found there takes priority and clears the
                        // player target.
                        _target = SingletonMonoBehaviour<StageManager>.Instance._soldiers[_lineNumber + 5];
                        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

                        // 전사 유무 체크
                        if (null != _target)
                        {
                            targetPos = _target._transform.position;
                            _playerTarget = null;
                        }
                        else if (!_playerTarget._isDeath)
                        {
                            // No soldier and a living player: the shot is aimed at the player,
                            // with the house position as the stored target point.
                            targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
                            _target = null;
                        }
                        else
                        {
                            // Player dead as well: no target is kept, so this pass neither shoots
                            // nor attacks, and only the timer resets.
                            _playerTarget = null;
                        }
                        
                        if (null != _playerTarget)
                        {
                            // A far shot needs a player target and a spent cooldown; otherwise
                            // nothing happens this pass.
                            if (_bossFarAttackDelay <= 0.0f && null != _playerTarget)
                            {
                                _canBossAttack = false;
                                float shotTime = 0.0f;
                                bool isShot = false;
                                float aniLenth = 0.0f;

                                _isBossAttackCancle = false;
                                fs = 0.0f;
                                // The skill type chosen here decides which pooled prop is charged
                                // and later handed to the cannon.
                                _bossSkillType = SingletonMonoBehaviour<BossSkillManager>.Instance.GetBossSkill(_poolName);

                                //캐논 시전 잠깐 멈춤
                                SetStatus(STATUS.THROW_START);
                                // The value returned by SetAnimation is used as the clip length,
                                // and the loop waits that many seconds before charging.
                                aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_START]);
                                while (fs < aniLenth)
                                {
                                    fs += Time.deltaTime;
                                    yield return null;
                                }

                                //캐논 차징
                                SetStatus(STATUS.THROW_LOOP);
                                // Each skill type maps to its own prop pool; the prop is then
                                // placed through SetPosition with _bossSkillEffectParent.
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
                                SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_LOOP]);

                                _isBossSkillChargingSound = true;
                                SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);

                                fs = 0.0f;
                                // Charging lasts _property._cancleTime seconds unless something
                                // sets _isBossAttackCancle first; the flag was cleared before the
                                // wind-up, so only a cancel during this attempt counts.
                                while (fs < _property._cancleTime && !_isBossAttackCancle)
                                {
                                    fs += Time.deltaTime;
                                    yield return null;
                                }

                                // The loop sound stops on both outcomes, before the cancel check.
                                SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);
                                _isBossSkillChargingSound = false;

                                // A cancelled charge returns the prop to its pool and clears the
                                // skill, and no shot is fired.
                                if (_isBossAttackCancle)
                                {
                                    _skillProperty.ObjectOff();
                                    _skillProperty = null;
                                    _bossSkillType = BOSS_SKILL_TYPE.NONE;
                                }
                                else
                                {
                                    SetStatus(STATUS.THROW_END);
                                    aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_END]);
                                    // The cannon leaves at 32% of the end clip, e.g. 0.32 s into a
                                    // 1 s clip; isShot keeps it to one shot per charge.
                                    shotTime = aniLenth * 0.32f;
                                    fs = 0.0f;
                                    while (fs < aniLenth)
                                    {
                                        fs += Time.deltaTime;
                                        if (fs > shotTime && !isShot)
                                        {
                                            _weapon = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF10_CANNON) as Wolf10Cannon;
                                            _weapon.Init(_property._atk, _playerTarget, _target, _projectilePos.position, 2.0f, _bossSkillType, _skillProperty);
                                            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
                                            isShot = true;
                                            // The prop and skill type now go with the cannon, so
                                            // this wolf drops its references to them.
                                            _skillProperty = null;
                                            _bossSkillType = BOSS_SKILL_TYPE.NONE;
                                        }

                                        yield return null;
                                    }

                                    SetStatus(STATUS.MOVE);
                                    SetAnimation(_animationName[(int)ANIMATION_NAME.WALK]);
                                }

                                // The cooldown restarts after every charge, cancelled or not, and
                                // both targets are dropped so the next check looks them up again.
                                _bossFarAttackDelay = _property._bossAtkDelay;
                                _playerTarget = null;
                                _target = null;

                                // One pattern step follows every charge, cancelled or not: row 0
                                // spends _one, row 1 _two, row 2 _three. When a row's count runs
                                // out, the boss gets a vertical move to a far stop point;
                                // otherwise it moves sideways to a nearby line.
                                switch (_bossPattern._currentRow)
                                {
                                    case 0:
                                        _bossPattern._one--;

                                        if (_bossPattern._one <= 0)
                                        {
                                            _bossPattern._currentRow++;
                                            // The next stop point is the line number offset from
                                            // TITLE_FAR_1_3, and this vertical move runs at speed
                                            // 0.8.
                                            _bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
                                            _throwingSpeed = 0.8f;
                                            _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                        }
                                        else
                                        {
                                            _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                            // Random.Range(-1, 2) yields -1, 0 or 1, so the
                                            // destination is one line to either side or the same
                                            // line, clamped to LINE_0..LINE_4.
                                            _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 2);
                                            _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                            _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);

                                            // The stop index shifts by the clamped delta; a wolf
                                            // on LINE_4 that rolls +1 is clamped back, so the
                                            // delta and the shift are both 0.
                                            _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
                                        }
                                        break;

                                    case 1:
                                        _bossPattern._two--;
                                        if (_bossPattern._two <= 0)
                                        {
                                            _bossPattern._currentRow++;

                                            // With no row-2 count left, the pattern ends here and
                                            // BossAtkEnd hands the wolf over to the ordinary range
                                            // check.
                                            if (_bossPattern._three == 0)
                                            {
                                                _bossPattern._isPatternEnd = true;
                                                _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;
                                                BossAtkEnd();
                                            }
                                            else
                                            {
                                                _throwingSpeed = 1.0f;
                                                // Otherwise the next vertical move goes to the stop
                                                // point offset from TITLE_FAR_2_3, at speed 1.0.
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

                                        // Row 2 is the last row; when its count runs out, the
                                        // pattern ends and the ordinary check takes over.
                                        if (_bossPattern._three <= 0)
                                        {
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

                                            _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
                                        }
                                        break;
                                }
                            }
                        }
                        else if (null != _target)
                        {
                            // A soldier in the line is met with BossAttackProc instead of a
                            // charge; any running attack coroutine is stopped first, so only one
                            // runs at a time.
                            _canBossAttack = false;
                            if (null != _attackProc)
                            {
                                StopCoroutine(_attackProc);
                            }
                            _attackProc = BossAttackProc();
                            StartCoroutine(_attackProc);
                        }

                        fs = 0.0f;
                        // The timer resets after every check pass, including passes that started
                        // an attack.
                        _attackRangeCheckFs = 0.0f;
                    }
                    break;
            }

            yield return null;
        }
    }

    //=========================================================================================
    // 보스 공격 해제
    /// <summary>
    /// 보스 공격 해제
    /// </summary>
    //=========================================================================================
    private void BossAtkEnd()
    {
        // This is called from inside BossAttackRangeCheck, so stopping _attackRangeProc ends that
        // calling loop at its next yield; the new AttackRangeCheck is stored in the same field.
        StopCoroutine(_attackRangeProc);
        _attackRangeProc = AttackRangeCheck();
        StartCoroutine(_attackRangeProc);
    }

    //=========================================================================================
    // 보스 공격 진행
    /// <summary>
    /// 보스 공격 진행
    /// </summary>
    //=========================================================================================
    private IEnumerator BossAttackProc()
    {
        // SetStatus comes before the switch; if _status is not ATTACK afterwards, the default
        // branch waits one frame and goes straight to the reset steps.
        SetStatus(STATUS.ATTACK);
        float length = 0.0f;
        float shotTime = 0.0f;
        bool isShot = false;
        float fs = 0.0f;
        switch (_status)
        {
            case STATUS.ATTACK:
                length = SetAnimation(_animationName[(int)ANIMATION_NAME.ATK]);

                // 대기 상태에서는 근거리 공격으로 원거리 공격을 상쇄하므로 타격 타이밍이 늦게 하여 약한 공격이미지 완화
                shotTime = (length * 0.32f);
                // The attack particle is off during the swing and is switched back on after it.
                OffAtkParticle();

                // The swing ends early if both target references are cleared elsewhere; this
                // cannon carries no skill, unlike the charged shot.
                while ((null != _target || null != _playerTarget) && fs < length)
                {
                    fs += Time.deltaTime;

                    if (fs > shotTime && !isShot)
                    {
                        _weapon = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF10_CANNON) as Wolf10Cannon;
                        _weapon.Init(_property._atk, _playerTarget, _target, _projectilePos.position, 2.0f);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_10);
                        isShot = true;
                    }

                    yield return null;
                }

                isShot = false;
                fs = 0.0f;

                SetAnimation(_animationName[(int)ANIMATION_NAME.MOVE]);
                OnAtkParticle();

                //항상 일정시간 늦게 쏘게
                yield return _attackWait;
                break;

            default:
                yield return null;
                break;
        }

        // Setting the timer to the full delay makes the next IDLE frame of BossAttackRangeCheck
        // check again at once, since any positive frame time pushes it past the delay.
        _attackRangeCheckFs = _attackCheckDelay;
        SetAnimation(_animationName[(int)ANIMATION_NAME.MOVE]);
        _playerTarget = null;
        _target = null;
        SetStatus(STATUS.IDLE);
        _attackProc = null;
    }

    //=========================================================================================
    // 공격 체크
    /// <summary>
    /// 공격 체크
    /// </summary>
    //=========================================================================================
    private IEnumerator AttackRangeCheck()
    {
        float fs = 0.0f;
        Vector3 targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
        float distance = 0.0f;
        // The threshold is compared with a squared distance, so it is a squared range: a _range of
        // 100 gives 885, a reach of about 29.7 units.
        float range = 885.0f * _property._range * 0.01f;
        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

        // Runs for the wolf's whole active life; for a boss, BossAtkEnd starts it once the pattern
        // is over.
        while (true)
        {
            switch (_status)
            {
                case STATUS.MOVE:
                    _attackRangeCheckFs += Time.deltaTime;

                    // Only MOVE time counts toward a check; other statuses skip straight to the
                    // default branch.
                    if (_attackRangeCheckFs > _attackCheckDelay)
                    {
                        _playerTarget = SingletonMonoBehaviour<StageManager>.Instance._player;

                        // 전사 우선 공격 상대.
                        if (null == _target)
                        {
                            // A soldier target kept from an earlier pass is reused; a new lookup
                            // happens only when none is held.
                            _target = SingletonMonoBehaviour<StageManager>.Instance._soldiers[_lineNumber + 5];
                        }

                        if (null != _target)
                        {
                            targetPos = _target._transform.position;
                            _playerTarget = null;
                        }
                        else if (!_playerTarget._isDeath)
                        {
                            // With no soldier and a living player, the range test uses the house
                            // position; if the player is dead as well, targetPos keeps its
                            // previous value.
                            targetPos = SingletonMonoBehaviour<StageManager>.Instance._housePosition;
                            _target = null;
                        }

                        distance = (_transform.position - targetPos).sqrMagnitude;
                        if (distance <= range)
                        {
                            if (null != _attackProc)
                            {
                                StopCoroutine(_attackProc);
                            }
                            _attackProc = AttackProc();
                            StartCoroutine(_attackProc);
                        }
                        else
                        {//시선에 벗어나면 타겟 제거
                            // Out of range drops only the soldier target; the player target is
                            // taken again at the next check.
                            _target = null;
                        }

                        _attackRangeCheckFs = 0.0f;
                    }
                    break;

                default:
                    // Any other status sets the timer to the full delay, so the first MOVE frame
                    // after an attack or knockback checks at once.
                    _attackRangeCheckFs = _attackCheckDelay;
                    break;
            }

            yield return null;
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
        float shotTime = 0.0f;
        bool isShot = false;
        float fs = 0.0f;
        switch (_status)
        {
            case STATUS.ATTACK:
                length = SetAnimation(_animationName[(int)ANIMATION_NAME.ATK]);
                // The shot leaves at 21% of the clip, e.g. 0.21 s into a 1 s clip, earlier than
                // the 32% used by the boss attacks.
                shotTime = (length * 0.21f);

                while ((null != _target || null != _playerTarget) && fs < length)
                {
                    fs += Time.deltaTime;

                    if (fs > shotTime && !isShot)
                    {
                        _weapon = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF10_CANNON) as Wolf10Cannon;
                        // Damage is _property._atk scaled by _bossMisticPower; the last argument
                        // is 2.0 for a boss and 1.0 otherwise.
                        _weapon.Init(_property._atk * _bossMisticPower, _playerTarget, _target, _projectilePos.position, _isBoss ? 2.0f : 1.0f);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_10);
                        isShot = true;
                        ShotParticle();
                    }

                    yield return null;
                }

                isShot = false;
                fs = 0.0f;

                SetAnimation(_animationName[(int)ANIMATION_NAME.MOVE]);

                // The pause after a swing is skipped when both targets are gone or dead, so the
                // wolf resumes walking right away.
                if((null != _target && !_target._isDeath) || (null != _playerTarget && !_playerTarget._isDeath))
                {
                    //항상 일정시간 늦게 쏘게
                    yield return _attackWait;
                }
                break;

            default:
                yield return null;
                break;
        }

        // The full delay makes AttackRangeCheck check again on its next MOVE frame, and the MOVE
        // status hands control back to it.
        _attackRangeCheckFs = _attackCheckDelay;
        SetAnimation(_animationName[(int)ANIMATION_NAME.WALK]);
        _playerTarget = null;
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
        // base.ReAttack runs first, then the walk clip is set.
        base.ReAttack();
        SetAnimation(_animationName[(int)ANIMATION_NAME.WALK]);
    }

    //=========================================================================================
    // 시체 생성
    /// <summary>
    /// 시체 생성
    /// </summary>
    //=========================================================================================
    protected override void ThrowMesh(float power, float delay = 3.0f, float scale = 2.0f)
    {
        // The corpse comes from the WOLF10_DEATH pool and starts at the wolf's current position
        // with the given power, delay and scale.
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF10_DEATH)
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
            // The int Random.Range excludes its maximum, hence the +1 so WOLF_DEATH_3 can be
            // chosen; a full-charge death uses WOLF_DEATH_4 instead.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (AUDIOCLIP)(_isFullcharging ? (int)AUDIOCLIP.WOLF_DEATH_4: Random.Range((int)AUDIOCLIP.WOLF_DEATH_1, (int)(AUDIOCLIP.WOLF_DEATH_3 + 1))));
        }
    }
}
