/*
 * Runs a pooled unit that fights soldiers in its own lane and can also act as a boss. When thrown
 * it flies in an arc from its position to a grid point ahead of its lane. As a boss it arcs to a
 * stop point, and a coroutine then waits in IDLE for a random delay, charges, and calls
 * BossCallWolf unless the charge is cancelled. After each charge SetNextBossStop picks the next
 * stop or ends the pattern. A trigger contact with a same-lane soldier starts AttackProc, and
 * death spawns a pooled mesh and plays a death sound.
 */
using UnityEngine;
using System.Collections;

public class Wolf08 : CWolf
{
	//====================================================//
	//   ###### Initialization function.	           ##### //
	//====================================================//
	#region Awake & ObjectOn & ObjectOff
	/// <summary>
	///  Awake 함수에 이루어 질 작업을 정의하는 함수
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		// _poolName must be set here before any ObjectOff call, because ObjectOff returns the
		// object to the pool under this name.
		_poolName			= POOL_NAME.WOLF08;
		// _size starts from the collider's box size and is shrunk only on y and z, so a (1, 2, 2)
		// box gives (1, 1.3, 1.22). The cast throws if _collider is not a BoxCollider.
		_size				= ((BoxCollider)_collider).size;
		_size.y				*= 0.65f;
		_size.z				*= 0.61f;
	}

	public override void ObjectOff()
	{
		base.ObjectOff();

		// Returning to the pool is the last step, after the base teardown has run.
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
	}

	public override void ObjectOn()
	{
		base.ObjectOn();

		// Only a boss starts the attack loop, and the running enumerator is kept in
		// _bossAttackProc.
		if( _isBoss == true )
		{
			_bossAttackProc = BossAttackProc();
			StartCoroutine(_bossAttackProc);
		}
	}
	#endregion

	#region Throw & Boss
	protected override IEnumerator ThrowProc()
	{
		SetAnimation(_animationName[(int)ANIMATION_NAME.THROW]);

		// The landing point is the grid position at the lane value plus 5, so lane value 2 lands
		// on grid position 7. mid lies 40% of the way along the path and is raised 20 units below,
		// which bends the flight into an arc.
		int index		= (int)_lineNumber + 5;
		float fs		= 0f;
		Vector3 start	= _transform.position;
		Vector3 end		= SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(index).position;
		Vector3 mid		= start + (end - start) * 0.4f;

		_transform.forward = (end - start).normalized;
		mid.y += 20f;

		// fs grows by deltaTime times _throwingSpeed, so the flight lasts about 1/_throwingSpeed
		// seconds (2 s at 0.5). Clearing _nowThrowing stops it wherever it is.
		while( fs < 1f && _nowThrowing )
		{
			fs += Time.deltaTime * _throwingSpeed;

			// The nested Lerp gives (1-fs)²·start + fs(1-fs)·mid + fs·end. At fs = 0.5 that is
			// 0.25 start, 0.25 mid and 0.5 end, so the 20-unit lift adds at most 5. Vector3.Lerp
			// clamps fs at 1, so an overshooting last frame lands exactly on end.
			Vector3 temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);
			ShadowYposZero();

			yield return null;
		}

		// This repeats after the loop so the shadow is also set when the loop never ran.
		ShadowYposZero();
	}

	protected override IEnumerator BossAppearProc()
	{
		float fs			= 0f;
		bool isStanding		= false;

		SetStatus(STATUS.THROW_BOSS);
		SetAnimation(_animationName[(int)ANIMATION_NAME.THROW]);

		Vector3 start	= _transform.position;
		Vector3 end		= SingletonMonoBehaviour<GridPosManager>.Instance.GetGridPos(_bossStopIndex).position;
		// Boss entry uses the same arc toward the _bossStopIndex point with a 30-unit lift. It has
		// no _nowThrowing exit, so it always completes.
		Vector3 mid		= start + (end - start) * 0.4f;
		mid.y += 30f;

		while( fs < 1f )
		{
			fs += Time.deltaTime * _throwingSpeed;

			Vector3 temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);

			// From 80% of the flight on, the idle clip starts once, guarded by isStanding, so the
			// boss is already standing before touchdown.
			if( isStanding == false && fs >= 0.8f )
			{
				isStanding = true;
				SetAnimation(_animationName[(int)ANIMATION_NAME.IDLE]);
			}

			ShadowYposZero();
			yield return null;
		}

		// The boss snaps to end with y forced to 0, which puts it on the ground even if the grid
		// point has height.
		end.y = 0f;
		_transform.position = end;
		ShadowYposZero();

		SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(end, 0f);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);
		SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.7f, 0.4f, 1f, false);

		// A fixed one-second pause runs before the boss may move.
		fs = 0f;
		while( fs < 1f )
		{
			fs += Time.deltaTime;
			yield return null;
		}

		// From here _throwingSpeed is 0.5, and that value is passed to BossCallWolf until
		// SetNextBossStop raises it to 0.8 or 1.
		_throwingSpeed = 0.5f;
		SetStatus(STATUS.MOVE);
	}

	private IEnumerator BossAttackProc()
	{
		// delay is drawn between _bossAtkDelay and 3 seconds more. Seeding _nearBossAttackDelay
		// with it lets the first attack fire as soon as the boss is IDLE.
		float delay			= Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);
		_nearBossAttackDelay = delay;
		float fs			= 0f;
		float aniLenth		= 0f;

		// Any status other than KNOCKBACK or IDLE just waits a frame, so the timer does not
		// advance then.
		while( _isDeath == false && _bossPattern._isPatternEnd == false )
		{
			switch( _status )
			{
			// While knocked back the timer keeps running but only sets _canBossAttack. The attack
			// itself waits for IDLE.
			case STATUS.KNOCKBACK:
				_nearBossAttackDelay += Time.deltaTime;
				if( _nearBossAttackDelay >= delay )
					_canBossAttack = true;
				break;

			case STATUS.IDLE:
				_nearBossAttackDelay += Time.deltaTime;
				if( _nearBossAttackDelay < delay )
					break;

				_canBossAttack		= false;
				_isBossAttackCancle	= false;
				fs					= 0f;
				// The next round's delay is drawn now, but the counter is reset only at the end of
				// this case.
				delay				= Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);

				SetStatus(STATUS.THROW_START);
				aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_START]);
				while( fs < aniLenth )
				{
					fs += Time.deltaTime;
					yield return null;
				}

				SetStatus(STATUS.THROW_LOOP);
				SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_LOOP]);
				_isBossSkillChargingSound = true;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);

				fs = 0f;
				// Charging lasts up to _cancleTime seconds and ends early once _isBossAttackCancle
				// turns true. The loop sound stops in both cases.
				while( fs < _property._cancleTime && _isBossAttackCancle == false )
				{
					fs += Time.deltaTime;
					yield return null;
				}

				SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);
				_isBossSkillChargingSound = false;

				if( _isBossAttackCancle == false )
				{
					SetStatus(STATUS.THROW_END);
					fs = 0f;
					aniLenth = SetAnimation(_animationName[(int)ANIMATION_NAME.BOSS_ATTACK_END]);
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
					// The call passes _bossThrowCount, the value 4 and the current _throwingSpeed.
					SingletonMonoBehaviour<StageManager>.Instance.BossCallWolf(_transform.position, _property._bossThrowCount, 4, _throwingSpeed, null);

					while( fs < aniLenth )
					{
						fs += Time.deltaTime;
						yield return null;
					}

					SetStatus(STATUS.MOVE);
					SetAnimation(_animationName[(int)ANIMATION_NAME.RUN]);
				}

				// The stop and the row counter advance whether or not the charge was cancelled.
				SetNextBossStop();
				_nearBossAttackDelay = 0f;
				break;
			}

			yield return null;
		}
	}

	private void SetNextBossStop()
	{
		// _currentRow picks which counter (_one, _two, _three) this attack uses up. While that
		// counter stays above 0 the boss shifts lanes, and at 0 the next row begins. With _one =
		// 2, the first attack leaves 1 and moves sideways, and the second reaches 0 and sets the
		// TITLE_FAR_1_3 stop at speed 0.8.
		switch( _bossPattern._currentRow )
		{
		case 0:
			_bossPattern._one--;
			if( _bossPattern._one <= 0 )
			{
				_bossPattern._currentRow++;
				_bossStopIndex				= (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_1_3);
				_throwingSpeed				= 0.8f;
				_bossPattern._direction		= BOSS_MOVE_DIRECTION.VERTICAL;
			}
			else
			{
				MoveBossSideways();
			}
			break;

		case 1:
			_bossPattern._two--;
			if( _bossPattern._two <= 0 )
			{
				_bossPattern._currentRow++;
				// If row 2 has no attacks, the pattern ends here instead of moving to it.
				if( _bossPattern._three == 0 )
				{
					_bossPattern._isPatternEnd = true;
				}
				else
				{
					_throwingSpeed	= 1f;
					_bossStopIndex	= (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_2_3);
				}
				_bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
			}
			else
			{
				MoveBossSideways();
			}
			break;

		case 2:
			_bossPattern._three--;
			if( _bossPattern._three <= 0 )
			{
				_bossPattern._isPatternEnd	= true;
				_bossPattern._direction		= BOSS_MOVE_DIRECTION.VERTICAL;
			}
			else
			{
				MoveBossSideways();
			}
			break;
		}
	}

	private void MoveBossSideways()
	{
		_bossPattern._direction	= BOSS_MOVE_DIRECTION.HORIZONTAL;
		// Integer Random.Range(-1, 2) returns -1, 0 or 1, and the clamp keeps the result within
		// LINE_0..LINE_4. The stop index shifts by the same difference, so from lane value 1 a
		// roll of +1 sets _dstLine to 2 and adds 1 to the index. A roll past an edge leaves the
		// index unchanged.
		_bossPattern._dstLine	= Mathf.Clamp((int)_lineNumber + Random.Range(-1, 2), (int)LINE_NUMBER.LINE_0, (int)LINE_NUMBER.LINE_4);
		_bossStopIndex			= (BOSS_STOP_POS_INDEX)(EnumExtention.ToInt(_bossStopIndex) + _bossPattern._dstLine - (int)_lineNumber);
	}
	#endregion

	#region Attack
	private void OnTriggerEnter(Collider col)
	{
		// Only IDLE or MOVE can start a fight, so contacts during throws, boss phases or an attack
		// are ignored.
		if( _status != STATUS.IDLE && _status != STATUS.MOVE )
			return;

		// The tag check ignores case.
		if( col.tag.ToUpper() != "SOLDIER" )
			return;

		_target = col.GetComponent<CSoldier>();
		if( _target._lineNumber != _lineNumber )
		{
			_target = null;
			return;
		}

		_targetDistance = (_target._transform.position - _transform.position).sqrMagnitude;

		// Any running AttackProc is stopped first, so only one swing loop runs.
		if( _attackProc != null )
			StopCoroutine(_attackProc);

		_attackProc = AttackProc();
		StartCoroutine(_attackProc);
	}

	private IEnumerator AttackProc()
	{
		SetStatus(STATUS.ATTACK);

		float length		= 0f;
		bool isAttack		= false;
		float attackLength	= 0f;
		float fs			= 0f;
		bool isThrow		= false;

		// Swings repeat until the target dies or its z passes this object's z. The continue
		// re-checks the condition, which then fails.
		while( _target._isDeath == false && isThrow == false )
		{
			if( _target._transform.position.z > _transform.position.z )
			{
				isThrow = true;
				continue;
			}

			length			= SetAnimation(_animationName[(int)ANIMATION_NAME.ATTACK]);
			// The hit lands at 47% of the clip, so a 1.0 s clip deals damage and fires sound,
			// particles and shake after 0.47 s. isAttack limits this to once per swing.
			attackLength	= length * 0.47f;

			while( fs < length )
			{
				if( fs > attackLength && isAttack == false )
				{
					isAttack = true;
					_target.SetDamage(_atk * _bossMisticPower, false);
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_58);
					ShotParticle();
					SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.5f, 0.3f, 1f, false);
				}

				fs += Time.deltaTime;
				yield return null;
			}

			SetAnimation(_animationName[(int)ANIMATION_NAME.IDLE]);
			isAttack		= false;
			fs				= 0f;
			_preClipName	= string.Empty;

			// The wait between swings is skipped after the target dies, so the loop exits at once.
			if( _target._isDeath == false )
				yield return _attackWait;
		}

		SetAnimation(_animationName[(int)ANIMATION_NAME.RUN]);
		_target = null;
		SetStatus(STATUS.MOVE);
		// _attackProc is cleared so a later OnTriggerEnter has nothing to stop.
		_attackProc = null;
	}

	public override void ReAttack()
	{
		// A new swing loop starts only while a target is still held and no full charge is active.
		if( _target != null && _isFullcharging == false )
		{
			_attackProc = AttackProc();
			StartCoroutine(_attackProc);
		}
	}
	#endregion

	#region Death
	protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
	{
		SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF08_DEATH).InitDeathMesh(_transform.position, power, delay, scale);
	}

	public override void PlayDeathSound()
	{
		if( _isBoss == true )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
		}
		else
		{
			// A boss plays BOSS_DIE. Otherwise a full charge plays WOLF_DIE, and any other death
			// picks WOLFDEATH1 to WOLFDEATH3, because the +1 makes the exclusive int bound include
			// WOLFDEATH3. This needs those three to be consecutive enum values.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (AUDIOCLIP)(_isFullcharging ? (int)AUDIOCLIP.WOLF_DIE : Random.Range((int)AUDIOCLIP.WOLFDEATH1, (int)AUDIOCLIP.WOLFDEATH3 + 1)));
		}
	}
	#endregion
}
