/*
 * Pooled thrown dagger that spins while a coroutine carries it toward a target, with speed and
 * wind applied each frame. A wolf hit uses up one of that wolf's hit allowance, and a wolf that
 * survives keeps the dagger stuck in it. A rider-less vehicle takes damage and knocks a moving
 * dagger back. The main dagger of a volley collects one combo report from each dagger turning off,
 * and it stays out of the pool until three have arrived.
 */
using System.Collections;
using UnityEngine;
using GameUnit;

public class Dagger : CWeapon {
	private bool _isSetWolf;

	private int _daggerIndex;
	private IEnumerator _waitForOtherDagger;
	private bool _sendDaggerAttack;
	private bool[] _daggerAttack = new bool[5];//5개 공격

	public override void Awake() {
		base.Awake();

		_poolName = POOL_NAME.DAGGER;
	}

	public override void ObjectOn() {
		// OffEventProc lingers this many seconds before turning the dagger off.
		_reduceSpeedTime = 1.5f;
		base.ObjectOn();

		_isSetWolf = false;
		_sendDaggerAttack = false;
		_collider.enabled = true;
		_rigidBody.isKinematic = false;
		_movePorc = MoveProc();

		StartCoroutine("RotateProc");
		StartCoroutine(_movePorc);

		//메인웨폰이면 묶는다.
		if (_isMainWeapon) {
			for(int i = 0; i < _daggerAttack.Length; i++) {
				_daggerAttack[i] = false;
			}
			_daggerIndex = 0;
			_waitForOtherDagger = WaitforOtherDagger();
			StartCoroutine(_waitForOtherDagger);
		}
	}

	IEnumerator WaitforOtherDagger() {
		// Each SetMultiWeaponCombo call raises _daggerIndex, so this ends after the third report.
		while (_daggerIndex < 3) {
			yield return null;
		}
		_waitForOtherDagger = null;
	}

	IEnumerator RotateProc() {
		_rotateeStop = false;
		while (!_rotateeStop) {
			// Spin and flight are both scaled by BossSkillManager._bossIce, so a value of 0
			// freezes them.
			_transform.Rotate(Vector3.up, 1500f * Time.deltaTime * BossSkillManager._bossIce, Space.World);
			yield return null;
		}
	}

	IEnumerator MoveProc() {
		_rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

		float fs = 0f;
		float speedFs = 0f;
		_start = _transform.position;
		_end = _endPos;
		// The flight starts 2 units up and ends on the ground 2 units past the aimed point.
		_start.y = 2f;

		var forward = (_end - _start).normalized;
		if (forward != Vector3.zero) _transform.forward = forward;
		_end = _end + _transform.forward * 2f;
		_end.y = 0;

		_speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed * (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / _baseSpeed);
		_maxSpeed = (_speed * 1.4f);
		_endmaxSpeed = (_speed * 1.6f);
		_minSpeed = (_speed);

		_windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;

		// Speed scales with the player's ball speed over _baseSpeed, then rises from 1x to 1.6x
		// over one second of scaled time. For example, with _speed 1 it is 1.3 after 0.5 s, so fs
		// reaches 1 in a bit under one second.
		while (fs <= 1f) {
			_deltaTime = Time.deltaTime * BossSkillManager._bossIce;

			//바람
			_end = _end + (_windDirection * _deltaTime);

			_prePos = _transform.position;

			_calcPosition = Vector3.Lerp(_start, _end, fs);

			_transform.position = _calcPosition;

			speedFs += _deltaTime;
			_speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
			fs += _deltaTime * _speed;

			// Clearing _isMove, as a hit does, ends the flight after this frame's step.
			if (!_isMove) {
				break;
			}

			yield return null;
		}

		if (_isMaxPower) {
			_fullChargeParticle.gameObject.SetActive(false);
			for(int i = 0; i < _sparkleParticle.Length; i++) {
				_sparkleParticle[i].Stop();
			}
		}

		_rigidBody.constraints = RigidbodyConstraints.None;
		_isMove = false;
		OffAim();

		// A dagger stuck in a wolf skips the linger-and-off step here.
		if (_offEventProc == null && !_isSetWolf) {
			_offEventProc = OffEventProc();
			StartCoroutine(_offEventProc);
		}

		_movePorc = null;
	}

	public override void ObjectOff() {
		// _sendDaggerAttack lets only the first ObjectOff per activation report and continue;
		// later calls return at once. The main dagger reports to itself, and the others report to
		// _mainWeapon.
		if (_isMainWeapon) {
			if (_sendDaggerAttack) {
				return;
			}
			_sendDaggerAttack = true;
			SetMultiWeaponCombo(true);
		} else {
			if (_sendDaggerAttack) {
				return;
			}
			_sendDaggerAttack = true;
			//메인웨폰에 알린다
			_mainWeapon.SetMultiWeaponCombo(true);
		}

		base.ObjectOff();
		OffAim();
		_transform.parent = null;
		_movePorc = null;

		//모두 날라갔는지 안보이면 풀에 
		if (_waitForOtherDagger == null) {
			SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
		} else {
			StartCoroutine("DelayOff");
		}
	}

	IEnumerator DelayOff() {
		while (_waitForOtherDagger != null) {
			yield return null;
		}
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
	}

	void OnCollisionEnter(Collision col) {
		switch (col.transform.tag.ToLower()) {
			case wolfTag:
				if (!_canAttack) {//멈추고나서 걸린
					return;
				}

				if (_isMove) {
					_isMove = false;
				}

				bool isAttack = true;
				uint index = 0;
				_targetWolf = col.transform.GetComponent<CWolf>();
				index = _targetWolf._index;
				// Each wolf index gets _hitsPerWolf hits from this throw. With 1, the first
				// contact deals damage and drops the count to 0, and later contacts with that wolf
				// do nothing.
				if (_wolfAttackInfo.ContainsKey(index)) {
					if (_wolfAttackInfo[index] <= 0) {
						isAttack = false;
					}
				} else {
					_wolfAttackInfo.Add(index, _hitsPerWolf);
				}

				if (isAttack) {
					bool isDead = _targetWolf.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, col.contacts[0].point, 10f, true, _isCritical);
					_attackCount++;
					_wolfAttackInfo[index]--;
					// At max power, BREAK_HIT2 and BREAK_HIT1 are picked at even odds, since
					// Random.Range(0, 2) gives 0 or 1.
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.BREAK_HIT2 : AUDIOCLIP.BREAK_HIT1 : AUDIOCLIP.BREAK_HIT);

					if (!isDead) {
						_isSetWolf = true;
						_collider.enabled = false;
						_rigidBody.isKinematic = true;
						_rigidBody.velocity = Vector3.zero;
						_targetWolf.SetRemainWeapon(this);
						_canAttack = false;
						_rotateeStop = true;
					}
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

				if (_isMove) {
					_isMove = false;
					//날라가는 길의 반사각 계산
					Vector3 dir = Vector3.Reflect(_addForceDirection.normalized, col.contacts[0].normal).normalized;
					_rigidBody.AddForce(dir.normalized * 300f, ForceMode.Impulse);
				}

				_targetVihicle.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, col.contacts[0].point);
				_attackCount++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.BREAK_HIT2 : AUDIOCLIP.BREAK_HIT1 : AUDIOCLIP.BREAK_HIT);
				break;
		}
	}

	IEnumerator OffEventProc() {
		for(int i = 0; i < _trail.Length; i++) {
			_trail[i].enabled = false;
		}
		_rotateeStop = true;

		float fs = 0;
		// Counting to 1 at 1/_reduceSpeedTime per second waits 1.5 s with the value set in
		// ObjectOn.
		float speed = 1f / _reduceSpeedTime;

		_canAttack = false;
		while (fs < 1) {
			fs += Time.deltaTime * speed;
			yield return null;
		}
		_offEventProc = null;
		ObjectOff();
	}
	
	public override void SetMultiWeaponCombo(bool isAttack) {
		_daggerAttack[_daggerIndex++] = isAttack;
	}
}
