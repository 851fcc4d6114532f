/*
 * Drives a melee wolf enemy that rolls into its lane and bites soldiers on contact.
 * `OnTriggerEnter` starts `AttackProc` for a soldier in the same lane, and `AttackProc` keeps
 * swinging until the target dies or moves past it in z. As a boss, the wolf slides straight onto
 * its stop position. `BossAttackProc` then charges at random intervals and asks `StageManager` to
 * throw more wolves, stepping `_bossPattern` after each charge the same way the spear boss does.
 */
using UnityEngine;
using System.Collections;

public class Wolf05 : CWolf
{
	public Wolf05()
	{
	}
	/// <summary>
	/// The hit size is 70% of the box collider's height and 60% of its depth.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		_poolName = POOL_NAME.WOLF05;
		_size = ((BoxCollider)_collider).size;
		_size.y *= 0.7f;
		_size.z *= 0.6f;
	}
	public override void ObjectOff()
	{
		base.ObjectOff();
		ObjectPool.Instance.ReturnObject(_poolName, this);
	}
	/// <summary>
	/// Only bosses start the charge loop here; regular wolves attack only through `OnTriggerEnter`.
	/// </summary>
	public override void ObjectOn()
	{
		base.ObjectOn();
		if (_isBoss)
		{
			_bossAttackProc = this.BossAttackProc();
			StartCoroutine(_bossAttackProc);
		}
	}
	/// <summary>
	/// The wolf rolls in a straight line to the grid position at `_lineNumber + 5`, facing its
	/// path. It stops when `fs` reaches 1 or `_nowThrowing` is cleared, so an interrupted roll ends
	/// wherever it is. The pooled roll effect is returned in either case.
	/// </summary>
	protected override IEnumerator ThrowProc()
	{
		SetAnimation(_animationName[(int)WOLF_ANIMATION.APPEAR]);
		CObject _wolfRoll = ObjectPool.Instance.GetObject(POOL_NAME.WOLFROLL);
		_wolfRoll.SetPosition(_transform);
		int index = (int)_lineNumber + 5;
		float fs = 0f;
		Vector3 start = _transform.position;
		Vector3 end = GridPosManager.Instance.GetGridPos(index).position;
		_transform.forward = (end - start).normalized;
		while (fs < 1f && _nowThrowing)
		{
			fs += Time.deltaTime * _throwingSpeed;
			_transform.position = Vector3.Lerp(start, end, fs);
			yield return null;
		}
		SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
		_wolfRoll.ObjectOff();
		yield break;
	}
	/// <summary>
	/// Unlike the arcing entrance, this entrance moves in a straight line for `1 / _throwingSpeed`
	/// seconds. It then snaps to `end`, plays the landing effects and waits one second before
	/// moving.
	/// </summary>
	protected override IEnumerator BossAppearProc()
	{
		float fs = 0f;
		SetStatus(STATUS.THROW_BOSS);
		SetAnimation(_animationName[(int)WOLF_ANIMATION.APPEAR]);
		Vector3 start = _transform.position;
		Vector3 end = GridPosManager.Instance.GetGridPos(_bossStopIndex).position;
		while (fs < 1f)
		{
			fs += Time.deltaTime * _throwingSpeed;
			_transform.position = Vector3.Lerp(start, end, fs);
			yield return null;
		}
		SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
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
		_throwingSpeed = 0.5f;
		SetStatus(STATUS.MOVE);
		yield break;
	}
	/// <summary>
	/// Counts `_nearBossAttackDelay` up toward a random `delay` between `_bossAtkDelay` and 3
	/// seconds more. A new delay is rolled at each charge. While knocked back, the counter still
	/// runs and sets `_canBossAttack` once due. Charges start only from IDLE.
	/// </summary>
	private IEnumerator BossAttackProc()
	{
		float delay = UnityEngine.Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);
		_nearBossAttackDelay = delay;
		float fs = 0f;
		float aniLenth = 0f;
		while (!_isDeath && !_bossPattern._isPatternEnd)
		{
			if (_status != STATUS.IDLE)
			{
				if (_status == STATUS.KNOCKBACK)
				{
					_nearBossAttackDelay += Time.deltaTime;
					if (_nearBossAttackDelay >= delay)
					{
						_canBossAttack = true;
					}
				}
			}
			else
			{
				_nearBossAttackDelay += Time.deltaTime;
				if (_nearBossAttackDelay >= delay)
				{
					_canBossAttack = false;
					_isBossAttackCancle = false;
					fs = 0f;
					delay = UnityEngine.Random.Range(_property._bossAtkDelay, _property._bossAtkDelay + 3f);
					SetStatus(STATUS.THROW_START);
					aniLenth = SetAnimation(_animationName[(int)WOLF_ANIMATION.BOSS_START]);
					while (fs < aniLenth)
					{
						fs += Time.deltaTime;
						yield return null;
					}
					SetStatus(STATUS.THROW_LOOP);
					SetAnimation(_animationName[(int)WOLF_ANIMATION.BOSS_LOOP]);
					_isBossSkillChargingSound = true;
					SoundManager.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_CHARGING);
					fs = 0f;
					// The charge ends on `_cancleTime` or a cancel flag; only an uncancelled
					// charge calls more wolves.
					while (fs < _property._cancleTime && !_isBossAttackCancle)
					{
						fs += Time.deltaTime;
						yield return null;
					}
					SoundManager.Instance.StopLoop(_audioSource);
					_isBossSkillChargingSound = false;
					if (!_isBossAttackCancle)
					{
						SetStatus(STATUS.THROW_END);
						fs = 0f;
						aniLenth = SetAnimation(_animationName[(int)WOLF_ANIMATION.BOSS_END]);
						SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_SHOT);
						// Asks `StageManager` for `_bossThrowCount` wolves at the start of the end
						// clip; the wait below only lets that clip finish.
						StageManager.Instance.BossCallWolf(_transform.position, _property._bossThrowCount, 2, _throwingSpeed, null);
						while (fs < aniLenth)
						{
							fs += Time.deltaTime;
							yield return null;
						}
						SetStatus(STATUS.MOVE);
						SetAnimation(_animationName[(int)WOLF_ANIMATION.RUN]);
					}
					// Advances the pattern even after a cancelled charge, with the same row
					// counters and lane clamping as the spear boss.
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
								// Ending the pattern here exits the loop; this wolf has no regular
								// range check to hand over to.
								_bossPattern._isPatternEnd = true;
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
					// Each charge, cancelled or not, restarts the countdown from zero.
					_nearBossAttackDelay = 0f;
				}
			}
			yield return null;
		}
		yield break;
	}
	/// <summary>
	/// Only idle or moving wolves react. A soldier in a different lane is dropped, and one in the
	/// same lane replaces any running attack.
	/// </summary>
	private void OnTriggerEnter(UnityEngine.Collider col)
	{
		if (_status == STATUS.IDLE || _status == STATUS.MOVE)
		{
			if (col.tag.ToUpper() == "SOLDIER")
			{
				_target = col.GetComponent<CSoldier>();
				if (_target._lineNumber != _lineNumber)
				{
					_target = null;
					return;
				}
				_targetDistance = (_target._transform.position - _transform.position).sqrMagnitude;
				if (_attackProc != null)
				{
					StopCoroutine(_attackProc);
				}
				_attackProc = AttackProc();
				StartCoroutine(_attackProc);
			}
		}
	}
	private IEnumerator AttackProc()
	{
		SetStatus(STATUS.ATTACK);
		float length = 0f;
		bool isAttack = false;
		float attackLength = 0f;
		float fs = 0f;
		bool isThrow = false;
		// Swings repeat until the target dies or its z passes the wolf's. Damage is applied once
		// per swing at 53% of the clip, and `_attackWait` separates swings while the target lives.
		while (!_target._isDeath && !isThrow)
		{
			if (_target._transform.position.z > _transform.position.z)
			{
				isThrow = true;
			}
			else
			{
				length = SetAnimation(_animationName[(int)WOLF_ANIMATION.ATTACK]);
				attackLength = length * 0.53f;
				while (fs < length)
				{
					if (fs > attackLength && !isAttack)
					{
						isAttack = true;
						_target.SetDamage(_atk * _bossMisticPower, false);
						SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WOLFATK_58);
					}
					fs += Time.deltaTime;
					yield return null;
				}
				SetAnimation(_animationName[(int)WOLF_ANIMATION.IDLE]);
				isAttack = false;
				fs = 0f;
				// Cleared after each swing, before the next `SetAnimation` call for the same
				// attack clip.
				_preClipName = string.Empty;
				if (!_target._isDeath)
				{
					yield return _attackWait;
				}
			}
		}
		SetAnimation(_animationName[(int)WOLF_ANIMATION.RUN]);
		_target = null;
		SetStatus(STATUS.MOVE);
		_attackProc = null;
		yield break;
	}
	/// <summary>
	/// Resumes biting only with a target and when not full-charging; this override does not call
	/// the base method.
	/// </summary>
	public override void ReAttack()
	{
		if (null != _target && !_isFullcharging)
		{
			_attackProc = this.AttackProc();
			StartCoroutine(_attackProc);
		}
	}
	/// <summary>
	/// Always passes scale 1, whatever `scale` the caller gives.
	/// </summary>
	protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
	{
		ObjectPool.Instance.GetObject(POOL_NAME.WOLF05_DEATH).InitDeathMesh(_transform.position, power, delay, 1f);
	}
	public override void PlayDeathSound()
	{
		if (_isBoss)
		{
			SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BOSS_DIE);
		}
		else
		{
			// When not full-charging, one of WOLFDEATH1..WOLFDEATH3 is picked at random; the +1
			// includes WOLFDEATH3.
			SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, (AUDIOCLIP)((!_isFullcharging) ? UnityEngine.Random.Range((int)AUDIOCLIP.WOLFDEATH1, (int)AUDIOCLIP.WOLFDEATH3 + 1) : (int)AUDIOCLIP.WOLF_DIE));
		}
	}
}
