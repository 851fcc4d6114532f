/*
 * Drives a pooled wolf enemy that moves along one of five lanes. On trigger contact with a soldier
 * in its own lane, it runs a timed melee attack loop. As a boss, it first descends from a
 * helicopter rope. It then keeps charging a call that drops wolves into randomly chosen lanes, and
 * each finished call advances the _bossPattern counters that set its next stop position and move
 * direction. The helicopter and rope effects sit in static fields shared by every instance, so the
 * throw, stop-effect and death paths all turn them off and null them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 늑대 02
public class Wolf02 : CWolf
{
    /// <summary>
    /// Static, so one helicopter effect is shared by all instances, and whichever instance clears
    /// it first removes it for the rest.
    /// </summary>
    static private CObject _heliCopterEffect = null;
    /// <summary>
    /// One rope slot per lane, indexed 0–4 by lane number. Because it is static, a dropped wolf can
    /// clear the rope that a boss placed in its lane.
    /// </summary>
    static private CObject[] _ropeEffect = new CObject[5];
    /// <summary>
    /// Lanes chosen for the current boss call. The list is refilled each call and handed to
    /// BossCallWolf.
    /// </summary>
    private List<uint> _line = new List<uint>();

    public Wolf02()
    {
    }

    public override void Awake()
    {
        base.Awake();

        _poolName = POOL_NAME.WOLF02;
        // The cast requires _collider to be a BoxCollider. The size keeps full width, but height
        // is scaled to 53.5% and depth to 44%.
        _size = ((BoxCollider)_collider).size;
        _size.y *= 0.535f;
        _size.z *= 0.44f;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();

        // Runs after base teardown and hands the object back to the pool under the name set in
        // Awake.
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }

    // 오브젝트가 활성화 될 때 호출
    public override void ObjectOn()
    {
        base.ObjectOn();

        // Only bosses run the periodic call loop. Its handle is kept in _bossAttackProc.
        if (true == _isBoss)
        {
            _bossAttackProc = BossAttackProc();
            StartCoroutine(_bossAttackProc);
        }
    }

    public override void StopEffectKindOfWolf()
    {
        base.StopEffectKindOfWolf();

        if (null != _heliCopterEffect)
        {
            _heliCopterEffect.ObjectOff();
            _heliCopterEffect = null;
        }

        // _lineNumber is used directly as the array index, so it must be 0–4 or this throws.
        if (null != _ropeEffect[_lineNumber])
        {
            _ropeEffect[_lineNumber].ObjectOff();
            _ropeEffect[_lineNumber] = null;
        }
    }

    /// <summary>
    /// Three phases, each ending early once _nowThrowing goes false: a slowing descent from y 10 to
    /// y 2, a 0.5 s hang, then a drop to ground at speed 1.5, with the effects removed at the end.
    /// </summary>
    protected override IEnumerator ThrowProc()
    {
        SetAnimation(CWolf._animationName[(int)ANIMATION.BOSS_START]);

        // Lane grid points start at index 5, so lane 2 maps to grid 7, the same point where the
        // boss places the helicopter.
        int index = (int)_lineNumber + 5;
        Vector3 start = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(index).position;
        start.y = 10.0f;
        _transform.position = start;

        Vector3 end = start;
        end.y = 2.0f;

        float fs = 0.0f;
        float speed = 1.0f;
        while (fs < 1.0f && true == _nowThrowing)
        {
            fs += Time.deltaTime * speed;
            _transform.position = Vector3.Lerp(start, end, fs);

            ShadowYposZero();

            // The decrement is applied per frame, not per second. Starting at 1.0, speed hits the
            // 0.5 floor after 100 frames.
            if (0.5f < speed)
            {
                speed -= 0.005f;
            }

            yield return null;
        }

        fs = 0.0f;
        while (fs < 0.5f && true == _nowThrowing)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        SetAnimation(CWolf._animationName[(int)ANIMATION.IDLE]);

        start = _transform.position;
        // end keeps the lane's x and z. The final drop starts from wherever the first phase
        // stopped.
        end.y = 0.0f;
        speed = 1.5f;
        fs = 0.0f;
        while (fs < 1.0f && true == _nowThrowing)
        {
            fs += Time.deltaTime * speed;
            _transform.position = Vector3.Lerp(start, end, fs);

            ShadowYposZero();

            yield return null;
        }

        // Reached both after landing and after an aborted throw. It removes the shared helicopter
        // and this lane's rope.
        if (null != _heliCopterEffect)
        {
            _heliCopterEffect.ObjectOff();
            _heliCopterEffect = null;
        }

        if (null != _ropeEffect[_lineNumber])
        {
            _ropeEffect[_lineNumber].ObjectOff();
            _ropeEffect[_lineNumber] = null;
        }

        ShadowYposZero();
    }

    /// <summary>
    /// Sets THROW_BOSS and shows a pooled helicopter and rope at the stop point. After 3 s it
    /// lowers the boss like ThrowProc but with a 1 s hang, then lands with dust, sound and camera
    /// shake. After another second it switches to MOVE.
    /// </summary>
    protected override IEnumerator BossAppearProc()
    {
        float fs = 0.0f;
        SetStatus(STATUS.THROW_BOSS);

        CObject _helicopter = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.HELICOPTER);
        CObject rope = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.ROPE);

        SetAnimation(CWolf._animationName[(int)ANIMATION.BOSS_START]);

        Vector3 start = SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(_bossStopIndex).position;
        // The effects sit at the grid point, and only the wolf is then raised to y 10.
        _helicopter.SetPosition(start, 0.0f);
        rope.SetPosition(start, 0.0f);
        start.y = 10f;
        _transform.position = start;

        Vector3 end = start;
        end.y = 2.0f;

        while (fs < 3f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0.0f;
        // This uses the _throwingSpeed field rather than a local, so the value left here carries
        // into later calls.
        _throwingSpeed = 1.0f;

        while (fs < 1.0f)
        {
            fs += Time.deltaTime * _throwingSpeed;
            _transform.position = Vector3.Lerp(start, end, fs);

            ShadowYposZero();

            if (0.5f < _throwingSpeed)
            {
                _throwingSpeed -= 0.005f;
            }

            yield return null;
        }

        fs = 0.0f;
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        SetAnimation(CWolf._animationName[(int)ANIMATION.IDLE]);

        start = _transform.position;
        end.y = 0.0f;
        _throwingSpeed = 1.5f;
        fs = 0.0f;

        while (fs < 1.0f)
        {
            fs += Time.deltaTime * _throwingSpeed;
            _transform.position = Vector3.Lerp(start, end, fs);

            ShadowYposZero();

            yield return null;
        }

        // These effects are locals, not the static fields, so StopEffectKindOfWolf and DeathCall
        // cannot reach them.
        rope.ObjectOff();
        _helicopter.ObjectOff();
        _transform.position = end;
        ShadowYposZero();

        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(end, 0.0f);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.7f, 0.4f, 1.0f, false);

        fs = 0.0f;
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // Left at 0.5, which BossCallWolf receives until a pattern row change sets it to 0.8 or
        // 1.0.
        _throwingSpeed = 0.5f;
        SetStatus(STATUS.MOVE);
    }

    /// <summary>
    /// Runs until death or the end of the pattern. In IDLE a timer builds up, and once it reaches
    /// delay a full call sequence runs. In KNOCKBACK the same timer only raises _canBossAttack.
    /// </summary>
    private IEnumerator BossAttackProc()
    {
        // delay is random, from _bossAtkDelay up to 3 s more, and is rerolled after each call.
        float delay = Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3.0f);
        // The timer starts equal to delay, so the first IDLE frame starts a call at once.
        _nearBossAttackDelay = delay;
        float fs = 0.0f;
        float aniLenth = 0.0f;

        while ((false == _isDeath) && (false == _bossPattern._isPatternEnd))
        {
            switch (_status)
            {
                case STATUS.IDLE:
                    _nearBossAttackDelay += Time.deltaTime;
                    if (delay <= _nearBossAttackDelay)
                    {
                        _canBossAttack = false;
                        // Clears any cancel left over from an earlier cycle so it cannot end this
                        // charge.
                        _isBossAttackCancle = false;
                        fs = 0.0f;
                        delay = Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3.0f);

                        SetStatus(STATUS.THROW_START);
                        aniLenth = SetAnimation(CWolf._animationName[(int)ANIMATION.BOSS_CALL]);


                        // Waits out the BOSS_CALL clip length that SetAnimation returns. Status is
                        // not rechecked during this wait.
                        while (fs < aniLenth)
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        SetStatus(STATUS.THROW_LOOP);
                        SetAnimation(CWolf._animationName[(int)ANIMATION.BOSS_CALL_LOOP]);

                        _isBossSkillChargingSound = true;
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);

                        // Lane pick: fill 0–4, then remove 5 − _bossThrowCount random entries.
                        // With a count of 3, [0,1,2,3,4] minus index 1 gives [0,2,3,4], then minus
                        // index 3 gives [0,2,3]. Ascending order is kept.
                        _line.Clear();
                        for (uint i = 0; i < 5; ++i)
                        {
                            _line.Add(i);
                        }

                        // The integer Random.Range excludes its upper bound, so the index stays
                        // valid while the list is not empty.
                        int randomIndex = Random.Range(0, _line.Count);

                        for (int i = 0; i < 5 - _property._bossThrowCount; ++i)
                        {
                            _line.RemoveAt(randomIndex);
                            randomIndex = Random.Range(0, _line.Count);
                        }

                        _heliCopterEffect = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.HELICOPTER);
                        _heliCopterEffect.SetPosition(SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(7).position, 0.0f);

                        for (int i = 0; i < _line.Count; ++i)
                        {
                            // Any rope still in that lane slot is turned off before a new one
                            // replaces it.
                            if (null != _ropeEffect[_line[i]])
                            {
                                _ropeEffect[_line[i]].ObjectOff();
                                _ropeEffect[_line[i]] = null;
                            }

                            _ropeEffect[_line[i]] = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.ROPE);
                            // Lane n's rope goes to grid n+5, the same point ThrowProc drops a
                            // wolf from.
                            _ropeEffect[_line[i]].SetPosition(SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos((int)_line[i] + 5).position, 0.0f);
                            // Waits 5 to 9 frames between ropes, since the upper bound is
                            // exclusive.
                            int count = Random.Range(5, 10);
                            while(0 < count)
                            {
                                --count;
                                yield return null;
                            }
                        }

                        fs = 0.0f;
                        // The charge window lasts up to _cancleTime seconds and ends early when
                        // _isBossAttackCancle is set.
                        while (fs < _property._cancleTime && (false == _isBossAttackCancle))
                        {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);
                        _isBossSkillChargingSound = false;

                        // A cancelled call removes the helicopter and every chosen rope, and calls
                        // no wolves. On success the effects stay up, and this class clears them in
                        // ThrowProc or StopEffectKindOfWolf.
                        if (true == _isBossAttackCancle)
                        {
                            if (null != _heliCopterEffect)
                            {
                                _heliCopterEffect.ObjectOff();
                                _heliCopterEffect = null;
                            }

                            for (int i = 0; i < _line.Count; ++i)
                            {
                                if (null != _ropeEffect[_line[i]])
                                {
                                    _ropeEffect[_line[i]].ObjectOff();
                                    _ropeEffect[_line[i]] = null;
                                }
                            }
                        }
                        else
                        {
                            SetStatus(STATUS.THROW_END);
                            fs = 0.0f;
                            aniLenth = SetAnimation(CWolf._animationName[(int)ANIMATION.BOSS_CALL_END]);
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
                            // Passes the chosen lanes and the current _throwingSpeed.
                            SingletonMonoBehaviour<StageManager>.Instance.BossCallWolf(_transform.position, _property._bossThrowCount, 1, _throwingSpeed, _line);

                            while (fs < aniLenth)
                            {
                                fs += Time.deltaTime;
                                yield return null;
                            }

                            SetStatus(STATUS.MOVE);
                            SetAnimation(CWolf._animationName[(int)ANIMATION.MOVE]);
                        }

                        // _one, _two and _three count the calls left in rows 0, 1 and 2. Each
                        // call, cancelled or not, decrements the current row. At zero the row
                        // advances with a vertical move; otherwise the boss shifts sideways by up
                        // to one lane.
                        switch (_bossPattern._currentRow) 
                        {
                            case 0:
                                {
                                    _bossPattern._one--; 
                                    
                                    if (_bossPattern._one <= 0)
                                    {
                                        _bossPattern._currentRow++;
                                        // The new stop index is the lane number offset from
                                        // TITLE_FAR_1_3, which places the boss in the next row on
                                        // the same lane.
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
                                        _throwingSpeed = 0.8f;
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    }
                                    else
                                    {
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                        // Integer Random.Range(-1, 2) yields -1, 0 or 1, clamped
                                        // to lanes 0–4. For example, lane 4 plus 1 clamps back to
                                        // 4, giving no move.
                                        _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 1 + 1);
                                        _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                        _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                        // Shifts the stop index by the lane difference, keeping
                                        // the same row.
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)(EnumExtention.ToInt(_bossStopIndex) + (_bossPattern._dstLine - (int)_lineNumber));
                                    }
                                }
                                break;
                            case 1:
                                {
                                    _bossPattern._two--;
                                    
                                    if (_bossPattern._two <= 0)
                                    {
                                        _bossPattern._currentRow++;
                                        
                                        // If row 2 has no calls, the pattern ends here instead of
                                        // moving on.
                                        if (0 == _bossPattern._three)
                                            _bossPattern._isPatternEnd = true;
                                        else
                                        {
                                            _throwingSpeed = 1.0f;
                                            _bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_2_3);
                                        }

                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    }
                                    else
                                    {
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                        _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 1 + 1);
                                        _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                        _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)(EnumExtention.ToInt(_bossStopIndex) + (_bossPattern._dstLine - (int)_lineNumber));
                                    }
                                }
                                break;
                            case 2:
                                {
                                    _bossPattern._three--; 
                                    
                                    if (_bossPattern._three <= 0)
                                    {
                                        // The last row ending stops the outer loop on its next
                                        // check.
                                        _bossPattern._isPatternEnd = true;
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
                                    }
                                    else
                                    {
                                        _bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
                                        _bossPattern._dstLine = (int)_lineNumber + Random.Range(-1, 1 + 1);
                                        _bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
                                        _bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
                                        _bossStopIndex = (BOSS_STOP_POS_INDEX)(EnumExtention.ToInt(_bossStopIndex) + (_bossPattern._dstLine - (int)_lineNumber));
                                    }
                                }
                                break;
                        }

                        // Reset only after a call, so the next call waits the full rerolled delay.
                        _nearBossAttackDelay = 0.0f;
                    }
                    break;
                case STATUS.KNOCKBACK:
                    // In KNOCKBACK the timer keeps running but only flags _canBossAttack instead
                    // of starting a call.
                    _nearBossAttackDelay += Time.deltaTime;
                    if (delay <= _nearBossAttackDelay)
                        _canBossAttack = true;
                    break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Reacts only in IDLE or MOVE. Tags are compared in upper case, so case does not matter.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        switch (_status)
        {
            case STATUS.IDLE:
            case STATUS.MOVE:
                {
                    switch (col.tag.ToUpper())
                    {
                        case "SOLDIER":
                            {
                                _target = col.GetComponent<CSoldier>();

                                // A soldier in another lane is dropped and ignored.
                                if (_target._lineNumber != _lineNumber)
                                {
                                    _target = null;
                                    return;
                                }

                                // Squared distance, so no square root is taken.
                                _targetDistance = (_target._transform.position - _transform.position).sqrMagnitude;

                                // Stops any running attack so a new contact restarts the loop
                                // against this target.
                                if (null != _attackProc)
                                    StopCoroutine(_attackProc);

                                _attackProc = AttackProc();
                                StartCoroutine(_attackProc);
                            }
                            break;
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Repeats swings until the target dies or its z exceeds the wolf's, meaning it has passed.
    /// Each swing deals _atk × _bossMisticPower once, at 42% of the clip; a 1.0 s clip hits at 0.42
    /// s.
    /// </summary>
    private IEnumerator AttackProc()
    {
        SetStatus(STATUS.ATTACK);
        float length = 0.0f;
        bool isAttack = false;
        float attackLength = 0.0f;
        float fs = 0.0f;
        bool isThrow = false;

        while ((false == _target._isDeath) && (false == isThrow))
        {
            if (_target._transform.position.z > _transform.position.z)
            {
                isThrow = true;
            }
            else
            {
                length = SetAnimation(CWolf._animationName[(int)ANIMATION.ATTACK]);
                attackLength = length * 0.42f;

                while (fs < length)
                {
                    // isAttack keeps the hit to one per swing even though the check runs every
                    // frame.
                    if (fs > attackLength && false == isAttack)
                    {
                        isAttack = true;
                        _target.SetDamage(_atk * _bossMisticPower, false);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_129);
                    }

                    fs += Time.deltaTime;
                    yield return null;
                }

                SetAnimation(CWolf._animationName[(int)ANIMATION.IDLE]);
                isAttack = false;
                fs = 0.0f;
                _preClipName = string.Empty;

                // Waits _attackWait between swings only while the target lives. A dead target ends
                // the loop straight away.
                if (false == _target._isDeath)
                {
                    yield return _attackWait;
                }
            }
        }

        SetAnimation(CWolf._animationName[(int)ANIMATION.MOVE]);
        _target = null;
        SetStatus(STATUS.MOVE);
        // Nulling the handle marks that no attack is running.
        _attackProc = null;
    }

    /// <summary>
    /// Unlike StopEffectKindOfWolf, which clears only its own lane, death clears the helicopter and
    /// all five rope slots.
    /// </summary>
    protected override void DeathCall()
    {
        base.DeathCall();

        if (null != _heliCopterEffect)
        {
            _heliCopterEffect.ObjectOff();
            _heliCopterEffect = null;
        }

        for (int i = 0, max = _ropeEffect.Length; i < max; ++i)
        {
            if (null != _ropeEffect[i])
            {
                _ropeEffect[i].ObjectOff();
                _ropeEffect[i] = null;
            }
        }
    }

    public override void ReAttack()
    {
        // Starts a new attack loop against the kept target, unless full charging is on.
        if (null != _target && false == _isFullcharging)
        {
            _attackProc = AttackProc();
            StartCoroutine(_attackProc);
        }
    }

    protected override void ThrowMesh(float power, float delay = 3.0f, float scale = 2.0f)
    {
        // Spawns a pooled death mesh at the current position with the given power, delay and
        // scale.
        SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF02_DEATH).InitDeathMesh(_transform.position, power, delay, scale);
    }

    public override void PlayDeathSound()
    {
        if (true == _isBoss)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
        }
        else
        {
            // Full charging always plays WOLFDIE_299. Otherwise a random clip from WOLFDIE_129 to
            // WOLFDIE_329 inclusive is chosen, which assumes those enum values are contiguous.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (true == _isFullcharging) ? AUDIOCLIP.WOLFDIE_299 : (AUDIOCLIP)Random.Range((int)AUDIOCLIP.WOLFDIE_129, (int)AUDIOCLIP.WOLFDIE_329 + 1));
        }
    }
}
