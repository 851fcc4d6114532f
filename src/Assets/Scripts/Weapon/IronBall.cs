/*
 * Pooled iron ball that flies in a straight line with its collider set as a trigger, so it passes
 * through targets while damaging them. A normal ball stops at its first wolf, while a max-power
 * ball keeps going through every wolf in its path. When the flight ends, the collider turns solid
 * and OffEventProc waits before returning the ball to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameUnit;

public class IronBall : CWeapon {//## 아이언볼 ##
	private IEnumerator _rangeCheckProc;
	private WaitForSeconds _wait = new WaitForSeconds(2f);

	public override void Awake() {
		base.Awake();

		_poolName = POOL_NAME.IRONBALL;
	}

	public override void ObjectOn() {
		base.ObjectOn();

		_collider.isTrigger = true;
		_rangeCheckProc = null;

		_movePorc = MoveProc();
		StartCoroutine(_movePorc);
	}

	IEnumerator MoveProc() {
		float fs = 0f;
		float speedFs = 0f;

		_start = _transform.position;
		_end = _endPos;
		var forward = (_end - _start).normalized;
		// The path ends on the ground 4 units past the aimed point and starts 2 units up.
		_end = _end + forward * 4f;
		_end.y = 0f;
		_start.y = 2f;

		_speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed * (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / _baseSpeed);
		// Speed goes from 1x to 1.5x over one second of scaled time.
		_minSpeed = (_speed);
		_endmaxSpeed = _speed * 1.5f;

		_addForceDirection = _transform.position;
		_windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;
		while (fs <= 1f && _isMove) {
			_deltaTime = Time.deltaTime * BossSkillManager._bossIce;

			//바람
			_end = _end + (_windDirection * _deltaTime);

			_prePos = _transform.position;

			_calcPosition = Vector3.Lerp(_start, _end, fs);

			_transform.position = _calcPosition;

			//그전위치와 빼서 리지드바디의 AddForce 방향을 구한다.
			_addForceDirection = _calcPosition - _prePos;

			speedFs += _deltaTime;
			_speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
			fs += _deltaTime * _speed;
			
			yield return null;
		}

		if (_isMaxPower) {
			_fullChargeParticle.gameObject.SetActive(false);
			for(int i = 0; i < _sparkleParticle.Length; i++) {
				_sparkleParticle[i].Stop();
			}
		}

		_isMove = false;

		_rotateeStop = true;
		OffAim();

		// Solid again, so the settled ball collides normally while it lingers.
		_collider.isTrigger = false;
		if (_offEventProc == null) {
			_offEventProc = OffEventProc();
			StartCoroutine(_offEventProc);
		}

		_movePorc = null;
	}

	public override void ObjectOff() {
		base.ObjectOff();
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
	}

	void OnTriggerEnter(Collider col) {
		switch (col.tag.ToLower()) {
			case wolfTag:
				if (!_canAttack) {//멈추고나서 걸린
					return;
				}

				if (_isMove && !_isMaxPower) {
					_isMove = false;
				}

				bool isAttack = true;
				uint index = 0;
				_targetWolf = col.transform.GetComponent<CWolf>();
				index = _targetWolf._index;
				// Each wolf index gets _hitsPerWolf hits from this throw before further overlaps
				// are ignored.
				if (_wolfAttackInfo.ContainsKey(index)) {
					if (_wolfAttackInfo[index] <= 0) {
						isAttack = false;
					}
				} else {
					_wolfAttackInfo.Add(index, _hitsPerWolf);
				}

				if (isAttack) {
					_targetWolf.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, _transform.position, 10f, true, _isCritical);
					_attackCount++;
					_wolfAttackInfo[index]--;
					// The linger in OffEventProc becomes the float PlayOneshot returns for this
					// hit sound, replacing the 2 s starting value.
					_wait = new WaitForSeconds(SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.BREAK_HIT2 : AUDIOCLIP.BREAK_HIT1 : AUDIOCLIP.BREAK_HIT3));
				}
				break;
			case vihicleTag:
				if (!_canAttack) {//멈추고나서 걸린
					return;
				}

				_targetVihicle = col.transform.GetComponent<CVihicle>();
				if (_targetVihicle._hasRider) {//탑승후 공격금지
					return;
				}

				_targetVihicle.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, _transform.position);
				_attackCount++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.BREAK_HIT2 : AUDIOCLIP.BREAK_HIT1 : AUDIOCLIP.BREAK_HIT3);
				break;
		}
	}

	IEnumerator RangeCheck() {
		Vector3 start = _transform.position;
		// Waits until the ball is sqrt(90), about 9.5 units, from where this started, then makes
		// the collider solid and ends attacks.
		while ((_transform.position - start).sqrMagnitude < 90f) {
			yield return null;
		}
		_collider.isTrigger = false;
		_canAttack = false;
		_rangeCheckProc = null;
	}

	IEnumerator OffEventProc() {
		for(int i = 0; i < _trail.Length; i++) {
			_trail[i].enabled = false;
		}

		if (_isMove) {
			// An impulse along the last frame's movement carries the ball on if it is still
			// flagged as moving.
			_rigidBody.AddForce(_addForceDirection.normalized * 300f, ForceMode.Impulse);
			_isMove = false;
		}

		// Stops a running RangeCheck so it cannot change the collider or _canAttack later.
		if (_rangeCheckProc != null) StopCoroutine(_rangeCheckProc);
		_canAttack = false;
		yield return _wait;
		_offEventProc = null;
		ObjectOff();
	}
}
