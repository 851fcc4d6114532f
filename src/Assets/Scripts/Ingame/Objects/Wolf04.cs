/*
 * Drives a spear-throwing wolf enemy in two modes that share the attack-range coroutine slot
 * `_attackRangeProc`. As a regular wolf, `AttackRangeCheck` polls for a soldier in its lane and
 * starts `AttackProc`, which throws one pooled `Wolf4Spear` per swing. As a boss, it arcs onto its
 * stop grid position in `BossAppearProc`. `BossAttackRangeCheck` then alternates between spearing
 * the soldier in the `_lineNumber + 5` slot and charging an elemental spear at the player,
 * stepping `_bossPattern` after each charged throw. When the pattern ends, `BossAtkEnd` swaps the
 * boss loop for the regular range check.
 */
using UnityEngine;
using System.Collections;

public class Wolf04 : CWolf
{
	/// <summary>
	/// The spear last thrown by a boss attack; cleared on each `ObjectOn` so a pooled wolf does not
	/// keep its previous spear.
	/// </summary>
	private Wolf4Spear _weapon;
	/// <summary>
	/// Element for every charged boss throw in this spawn, rolled once in `ObjectOn` and copied
	/// into `_bossSkillType` at each charge.
	/// </summary>
	private BOSS_SKILL_TYPE _fixedBossSkillType;
	public Wolf04()
	{
	}
	/// <summary>
	/// The hit size is 80% of the box collider's height and 60% of its depth.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		_poolName = POOL_NAME.WOLF04;
		_size = ((BoxCollider)_collider).size;
		_size.y *= 0.8f;
		_size.z *= 0.6f;
	}
	/// <summary>
	/// After the base shutdown, the wolf goes back into the pool under the name set in `Awake`.
	/// </summary>
	public override void ObjectOff()
	{
		base.ObjectOff();
		ObjectPool.Instance.ReturnObject(_poolName, this);
	}
	/// <summary>
	/// Picks the range-check loop by boss flag before starting it, so only one of the two loops
	/// runs per spawn.
	/// </summary>
	public override void ObjectOn()
	{
		base.ObjectOn();
		_weapon = null;
		if (!_isBoss)
		{
			_attackRangeProc = this.AttackRangeCheck();
		}
		else
		{
			_attackRangeProc = this.BossAttackRangeCheck();
			// Integer `Random.Range(0, 2)` yields 0 or 1, an even FIRE/MISTIC split.
			_fixedBossSkillType = (UnityEngine.Random.Range(0, 2) == 0) ? BOSS_SKILL_TYPE.FIRE : BOSS_SKILL_TYPE.MISTIC;
		}
		StartCoroutine(_attackRangeProc);
	}
	/// <summary>
	/// `fs` grows by `deltaTime * _throwingSpeed`, so the flight lasts `1 / _throwingSpeed` seconds
	/// (a speed of 0.5 takes 2 s). Nesting two Lerps with the same `fs` bends the path up toward
	/// `mid`, which sits 40% of the way along and 30 units higher, and still lands on `end` at `fs
	/// = 1`.
	/// </summary>
	protected override IEnumerator BossAppearProc()
	{
		float fs = 0f;
		bool isStanding = false;
		SetStatus(STATUS.THROW_BOSS);
		SetAnimation(_animationName[(int)WOLF_ANIMATION.APPEAR]);
		Vector3 start = _transform.position;
		Vector3 end = GridPosManager.Instance.GetGridPos(_bossStopIndex).position;
		Vector3 mid = start + (end - start) * 0.4f;
		mid.y += 30f;
		while (fs < 1f)
		{
			fs += Time.deltaTime * _throwingSpeed;
			Vector3 temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);
			// Switches to the idle pose once, at 80% of the flight, so the wolf is standing before
			// it lands.
			if (!isStanding && fs >= 0.8f)
			{
				isStanding = true;
				SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
			}
			// The shadow's height is pinned to 0 each frame so it stays on the ground under the
			// arcing body.
			Vector3 shadowPos = _shadow.transform.position;
			shadowPos.y = 0f;
			_shadow.transform.position = shadowPos;
			yield return null;
		}
		// The landing snaps to ground height, then plays the effects and holds for one second
		// before moving.
		end.y = 0f;
		_transform.position = end;
		ObjectPool.Instance.GetObject(POOL_NAME.WOLFDUST).SetPosition(end);
		SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_APEAR);
		StageManager.Instance.MainCameraShaking();
		fs = 0f;
		while (fs < 1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		// Slows later pattern moves to 0.5; `BossAttackRangeCheck` raises it again for the far
		// rows.
		_throwingSpeed = 0.5f;
		SetStatus(STATUS.MOVE);
		yield break;
	}
	/// <summary>
	/// Runs until death or pattern end. While knocked back it only counts down the far-attack delay
	/// and flags `_canBossAttack` once it expires. While idle it re-chooses a target every
	/// `_attackCheckDelay` seconds. A soldier in the `_lineNumber + 5` slot takes priority and gets
	/// the quick `BossAttackProc`. Otherwise, if the player is alive and the delay has run out, the
	/// charged throw plays inline here, so this loop does not check targets again until it
	/// finishes.
	/// </summary>
	private IEnumerator BossAttackRangeCheck()
	{
		float fs = 0f;
		float deltaTime = 0f;
		Vector3 targetPos = StageManager.Instance._housePosition;
		_playerTarget = StageManager.Instance._player;
		while (!_isDeath && !_bossPattern._isPatternEnd)
		{
			if (_status != STATUS.IDLE)
			{
				if (_status == STATUS.KNOCKBACK)
				{
					if (_bossFarAttackDelay > 0f)
					{
						_bossFarAttackDelay -= Time.deltaTime;
					}
					else
					{
						_canBossAttack = true;
					}
				}
			}
			else
			{
				deltaTime = Time.deltaTime;
				_attackRangeCheckFs += deltaTime;
				if (_bossFarAttackDelay > 0f && _playerTarget != null)
				{
					_bossFarAttackDelay -= deltaTime;
				}
				if (_attackRangeCheckFs > _attackCheckDelay)
				{
					// A soldier target clears `_playerTarget`, so the charged throw below is
					// skipped in favour of the quick attack.
					_target = StageManager.Instance._soldiers[(int)(_lineNumber + 5u)];
					_playerTarget = StageManager.Instance._player;
					if (null != _target)
					{
						targetPos = _target._transform.position;
						_playerTarget = null;
					}
					else if (!_playerTarget._isDeath)
					{
						targetPos = StageManager.Instance._housePosition;
						_target = null;
					}
					else
					{
						_playerTarget = null;
					}
					if (_playerTarget != null)
					{
						if (_bossFarAttackDelay <= 0f && _playerTarget != null)
						{
							_canBossAttack = false;
							float shotTime = 0f;
							bool isShot = false;
							float aniLenth = 0f;
							_isBossAttackCancle = false;
							fs = 0f;
							_bossSkillType = _fixedBossSkillType;
							SetStatus(STATUS.THROW_START);
							// `SetAnimation` returns the clip length, which bounds each phase's
							// wait loop.
							aniLenth = SetAnimation(_animationName[(int)WOLF_ANIMATION.BOSS_START]);
							while (fs < aniLenth)
							{
								fs += Time.deltaTime;
								yield return null;
							}
							SetStatus(STATUS.THROW_LOOP);
							switch (_bossSkillType)
							{
							case BOSS_SKILL_TYPE.ICE:
								_skillProperty = ObjectPool.Instance.GetObject(POOL_NAME.PROPICE);
								break;
							case BOSS_SKILL_TYPE.MEAT:
								_skillProperty = ObjectPool.Instance.GetObject(POOL_NAME.PROPMEAT);
								break;
							case BOSS_SKILL_TYPE.HEAL:
								_skillProperty = ObjectPool.Instance.GetObject(POOL_NAME.PROPHEAL);
								break;
							case BOSS_SKILL_TYPE.FIRE:
								_skillProperty = ObjectPool.Instance.GetObject(POOL_NAME.PROPFIRE);
								break;
							case BOSS_SKILL_TYPE.MISTIC:
								_skillProperty = ObjectPool.Instance.GetObject(POOL_NAME.PROPMISTIC);
								break;
							}
							// The charge effect is attached under `_bossSkillEffectParent` while
							// the wolf holds the loop pose.
							_skillProperty.SetPosition(_bossSkillEffectParent);
							SetAnimation(_animationName[(int)WOLF_ANIMATION.BOSS_LOOP]);
							_isBossSkillChargingSound = true;
							SoundManager.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);
							fs = 0f;
							// Charging ends when `_cancleTime` elapses or when
							// `_isBossAttackCancle` is raised while this loop waits.
							while (fs < _property._cancleTime && !_isBossAttackCancle)
							{
								fs += Time.deltaTime;
								yield return null;
							}
							SoundManager.Instance.StopLoop(_audioSource);
							_isBossSkillChargingSound = false;
							// A cancelled charge returns the effect to the pool; a completed one
							// hands it to the spear.
							if (_isBossAttackCancle)
							{
								_skillProperty.ObjectOff();
								_skillProperty = null;
								_bossSkillType = BOSS_SKILL_TYPE.NONE;
							}
							else
							{
								SetStatus(STATUS.THROW_END);
								aniLenth = SetAnimation(_animationName[(int)WOLF_ANIMATION.BOSS_END]);
								// The spear leaves at 32% of the end clip. Handing
								// `_skillProperty` and the type to the spear and then clearing
								// both fields means the wolf no longer owns the effect.
								shotTime = aniLenth * 0.32f;
								fs = 0f;
								while (fs < aniLenth)
								{
									fs += Time.deltaTime;
									if (fs > shotTime && !isShot)
									{
										_weapon = (Wolf4Spear)ObjectPool.Instance.GetObject(POOL_NAME.WOLF04_SPEAR);
										_weapon.Init(_property._atk, _playerTarget, _projectilePos.position, 2f, _bossSkillType, _skillProperty);
										SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
										isShot = true;
										_skillProperty = null;
										_bossSkillType = BOSS_SKILL_TYPE.NONE;
									}
									yield return null;
								}
								SetStatus(STATUS.MOVE);
								SetAnimation(_animationName[(int)WOLF_ANIMATION.RUN]);
							}
							// The pattern advances whether the charge landed or was cancelled.
							_bossFarAttackDelay = _property._bossAtkDelay;
							_playerTarget = null;
							_target = null;
							switch (_bossPattern._currentRow)
							{
							case 0:
							{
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
									// Horizontal steps move to a random adjacent lane or stay,
									// clamped to LINE_0..LINE_4. From lane 4, offsets -1, 0, +1
									// give 3, 4, 5, and 5 clamps to 4. `_bossStopIndex` shifts by
									// the same lane difference.
									_bossPattern._dstLine = (int)_lineNumber + UnityEngine.Random.Range(-1, 2);
									_bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
									_bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
									_bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
								}
								break;
							}
							case 1:
							{
								_bossPattern._two--;
								if (_bossPattern._two <= 0)
								{
									_bossPattern._currentRow++;
									if (_bossPattern._three == 0)
									{
										// With no third-row attacks left, the pattern finishes
										// here, so the wolf goes back to regular range checks.
										_bossPattern._isPatternEnd = true;
										_playerTarget = StageManager.Instance._player;
										this.BossAtkEnd();
									}
									else
									{
										_throwingSpeed = 1f;
										_bossStopIndex = (BOSS_STOP_POS_INDEX)(_lineNumber + (int)BOSS_STOP_POS_INDEX.TITLE_FAR_2_3);
									}
									_bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
								}
								else
								{
									_bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
									_bossPattern._dstLine = (int)_lineNumber + UnityEngine.Random.Range(-1, 2);
									_bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
									_bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
									_bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
								}
								break;
							}
							case 2:
							{
								_bossPattern._three--;
								if (_bossPattern._three <= 0)
								{
									_bossPattern._isPatternEnd = true;
									_bossPattern._direction = BOSS_MOVE_DIRECTION.VERTICAL;
									this.BossAtkEnd();
								}
								else
								{
									_bossPattern._direction = BOSS_MOVE_DIRECTION.HORIZONTAL;
									_bossPattern._dstLine = (int)_lineNumber + UnityEngine.Random.Range(-1, 2);
									_bossPattern._dstLine = Mathf.Min(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_4);
									_bossPattern._dstLine = Mathf.Max(_bossPattern._dstLine, (int)LINE_NUMBER.LINE_0);
									_bossStopIndex = (BOSS_STOP_POS_INDEX)((int)_bossStopIndex + (_bossPattern._dstLine - _lineNumber));
								}
								break;
							}
							}
						}
					}
					else if (_target != null)
					{
						// Soldier branch: any running attack is restarted with the quick boss
						// attack.
						_canBossAttack = false;
						if (_attackProc != null)
						{
							StopCoroutine(_attackProc);
						}
						_attackProc = this.BossAttackProc();
						StartCoroutine(_attackProc);
					}
					// Resetting the timer makes the next target choice wait a full
					// `_attackCheckDelay`.
					fs = 0f;
					_attackRangeCheckFs = 0f;
				}
			}
			yield return null;
		}
		yield break;
	}
	/// <summary>
	/// Called from inside `BossAttackRangeCheck`; that loop's condition also fails once
	/// `_isPatternEnd` is set. The regular check then takes over the same `_attackRangeProc` slot.
	/// </summary>
	private void BossAtkEnd()
	{
		StopCoroutine(_attackRangeProc);
		_attackRangeProc = this.AttackRangeCheck();
		StartCoroutine(_attackRangeProc);
	}
	/// <summary>
	/// If `SetStatus` leaves the status at something other than ATTACK, the proc waits one frame
	/// and skips straight to the reset.
	/// </summary>
	private IEnumerator BossAttackProc()
	{
		SetStatus(STATUS.ATTACK);
		float length = 0f;
		float shotTime = 0f;
		bool isShot = false;
		float fs = 0f;
		if (_status != STATUS.ATTACK)
		{
			yield return null;
		}
		else
		{
			length = SetAnimation(_animationName[(int)WOLF_ANIMATION.ATTACK]);
			shotTime = length * 0.32f;
			this.OffAtkParticle();
			// Stops early if `_target` is cleared; the spear is thrown at 32% of the attack clip.
			while (null != _target && fs < length)
			{
				fs += Time.deltaTime;
				if (fs > shotTime && !isShot)
				{
					_weapon = (Wolf4Spear)ObjectPool.Instance.GetObject(POOL_NAME.WOLF04_SPEAR);
					_weapon.Init(_property._atk, _target, _projectilePos.position, 2f, false);
					SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_4);
					isShot = true;
				}
				yield return null;
			}
			isShot = false;
			fs = 0f;
			SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
			this.OnAtkParticle();
			yield return _attackWait;
		}
		// Presetting the timer to `_attackCheckDelay` makes the boss loop re-check targets on its
		// next idle frame. Returning to IDLE is what re-enables that check.
		_attackRangeCheckFs = _attackCheckDelay;
		SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
		_playerTarget = null;
		_target = null;
		SetStatus(STATUS.IDLE);
		_attackProc = null;
		yield break;
	}
	/// <summary>
	/// Checks only while moving; any other status keeps the timer primed so the check fires on the
	/// first MOVE frame.
	/// </summary>
	private IEnumerator AttackRangeCheck()
	{
		CSoldier soldierGo = null;
		float distance = 0f;
		// The threshold is compared with a squared distance, so `_range` 100 gives 885 squared
		// units, about 29.7 units.
		float range = 885f * _property._range * 0.01f;
		while (true)
		{
			if (_status != STATUS.MOVE)
			{
				_attackRangeCheckFs = _attackCheckDelay;
			}
			else
			{
				_attackRangeCheckFs += Time.deltaTime;
				if (_attackRangeCheckFs > _attackCheckDelay)
				{
					if (null == _target)
					{
						// Of the two soldier slots for this lane (`_lineNumber` and `_lineNumber +
						// 5`), the one with the larger z is chosen, or whichever one exists.
						soldierGo = StageManager.Instance._soldiers[(int)(_lineNumber + 5u)];
						_target = StageManager.Instance._soldiers[(int)_lineNumber];
						if (null != _target && null != soldierGo)
						{
							if (_target._transform.position.z < soldierGo._transform.position.z)
							{
								_target = soldierGo;
							}
						}
						else if (_target == null && null != soldierGo)
						{
							_target = soldierGo;
						}
					}
					if (null != _target)
					{
						distance = (_transform.position - _target._transform.position).sqrMagnitude;
						if (distance <= range)
						{
							if (_attackProc != null)
							{
								StopCoroutine(_attackProc);
							}
							_attackProc = this.AttackProc();
							StartCoroutine(_attackProc);
						}
						else
						{
							// An out-of-range target is dropped so the next check picks again.
							_target = null;
						}
					}
					_attackRangeCheckFs = 0f;
				}
			}
			yield return null;
		}
	}
	/// <summary>
	/// The local `_weapon` hides the field, so regular throws leave the boss's stored spear
	/// untouched.
	/// </summary>
	private IEnumerator AttackProc()
	{
		SetStatus(STATUS.ATTACK);
		float length = 0f;
		float shotTime = 0f;
		bool isShot = false;
		float fs = 0f;
		Wolf4Spear _weapon = null;
		if (_status != STATUS.ATTACK)
		{
			yield return null;
		}
		else
		{
			length = SetAnimation(_animationName[(int)WOLF_ANIMATION.ATTACK]);
			// Regular spears leave at 57% of the clip. Damage is scaled by `_bossMisticPower`, and
			// the speed argument is 1 for regular wolves and 2 for bosses.
			shotTime = length * 0.57f;
			while (null != _target && fs < length)
			{
				fs += Time.deltaTime;
				if (fs > shotTime && !isShot)
				{
					_weapon = (Wolf4Spear)ObjectPool.Instance.GetObject(POOL_NAME.WOLF04_SPEAR);
					_weapon.Init(_property._atk * _bossMisticPower, _target, _projectilePos.position, (!_isBoss) ? 1f : 2f, !_isBoss);
					SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_4);
					isShot = true;
				}
				yield return null;
			}
			isShot = false;
			fs = 0f;
			SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
			// The cooldown `_attackWait` is only waited out while the target is still alive;
			// otherwise the wolf resumes running at once.
			if (null != _target && !_target._isDeath)
			{
				yield return _attackWait;
			}
		}
		_attackRangeCheckFs = _attackCheckDelay;
		SetAnimation(_animationName[(int)WOLF_ANIMATION.RUN]);
		_target = null;
		SetStatus(STATUS.MOVE);
		_attackProc = null;
		yield break;
	}
	public override void ReAttack()
	{
		base.ReAttack();
		SetAnimation(_animationName[(int)WOLF_ANIMATION.RUN]);
	}
	protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
	{
		ObjectPool.Instance.GetObject(POOL_NAME.WOLF04_DEATH).InitDeathMesh(_transform.position, power, delay, scale);
	}
	public override void PlayDeathSound()
	{
		if (_isBoss)
		{
			SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
		}
		else
		{
			// When not full-charging, one of WOLFDEATH1..WOLFDEATH3 is picked; the +1 is needed
			// because integer `Random.Range` excludes its upper bound.
			SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (AUDIOCLIP)((!_isFullcharging) ? UnityEngine.Random.Range((int)AUDIOCLIP.WOLFDEATH1, (int)AUDIOCLIP.WOLFDEATH3 + 1) : (int)AUDIOCLIP.WOLF_DIE));
		}
	}
}
