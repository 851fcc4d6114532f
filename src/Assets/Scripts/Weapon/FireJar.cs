/*
 * Pooled fire jar that spins and flies along a curved arc, then bursts on its first ground or wolf
 * contact. The burst turns on a child CheckRange area and spawns a single flame-ground effect. The
 * area's callbacks pass wolves and rider-less vehicles into SetDamage and SetVihicleDamage.
 * OffEventProc then hides the jar and lets the area deal damage for 0.1 s. It shakes the camera if
 * nothing was hit, and returns the jar to the pool a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameUnit;

public class FireJar : CWeapon {
	public ParticleSystem _fire;

	private CheckRange _range;
	private WaitForSeconds _damgeWait;
	private WaitForSeconds _wait;
	private bool _isTriggerEnter;
	private float _audioLength;
	private bool _isParticleShot;

	public override void Awake() {
		base.Awake();

		_poolName = POOL_NAME.FIRE_JAR;
		_range = _transform.FindChild("CheckRange").GetComponent<CheckRange>();
		// CheckRange calls these only while its collider is on.
		_range._action = SetDamage;
		_range._vihicleAction = SetVihicleDamage;
	}

	void Start() {
		_fire.GetComponent<ParticleSystemRenderer>().renderMode = ParticleSystemRenderMode.Mesh;
	}

	public override void ObjectOn() {
		base.ObjectOn();
		
		_isParticleShot = false;
		_damgeWait = new WaitForSeconds(0.1f);
		_wait = new WaitForSeconds(1f);
		_isTriggerEnter = false;
		_renderer.enabled = true;
		// The area stays off during flight; OnCollisionEnter turns it on at impact.
		_range.SetActive(false);

		StartCoroutine("RotateProc");
		_movePorc = MoveProc();
		StartCoroutine(_movePorc);
    }

	IEnumerator RotateProc() {
		_rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		_rotateeStop = false;
		while (!_rotateeStop) {
			_transform.Rotate(Vector3.right, 360f * Time.deltaTime * BossSkillManager._bossIce, Space.World);
			yield return null;
		}
		_rigidBody.constraints = RigidbodyConstraints.None;
	}

	IEnumerator MoveProc() {
		float fs = 0f;
		float speedFs = 0f;
		bool isHalf = false;

		_start = _transform.position;
		_end = _endPos;
		// The control point sits 30% of the way to the target, raised to the touch manager's ball
		// height.
		_mid = _start + (_end - _start) * 0.3f;
		_mid.y = SingletonMonoBehaviour<TouchManager>.Instance._ballHeight;
		_speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed * (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / _baseSpeed);
		_maxSpeed = (_speed * 1.2f);
		_endmaxSpeed = _speed * 1.2f;
		_minSpeed = (_speed * 0.8f);

		_addForceDirection = _transform.position;
		_windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;

		while (fs <= 1f && _isMove) {
			_deltaTime = Time.deltaTime * BossSkillManager._bossIce;

			//바람
			_end = _end + (_windDirection * _deltaTime);

			_prePos = _transform.position;

			// Two nested lerps share one fs. At fs 0.5 the position is 0.25 start + 0.25 mid + 0.5
			// end, and at fs 1 it is exactly end.
			_calcPosition = Vector3.Lerp(_start, _mid, fs);
			_calcPosition = Vector3.Lerp(_calcPosition, _end, fs);

			_transform.position = _calcPosition;

			//그전위치와 빼서 리지드바디의 AddForce 방향을 구한다.
			_addForceDirection = _calcPosition - _prePos; 

			// For the first 60% of the path, speed eases from 1.2x toward 0.8x of the base speed.
			// After that, speedFs restarts once and speed climbs back to 1.2x over half a second
			// of scaled time.
			if (fs <= 0.6f) {
				speedFs += _deltaTime * 2f;
				_speed = NGUIMath.SpringLerp(_maxSpeed, _minSpeed, 8f, speedFs);
			} else {
				if (!isHalf) {
					speedFs = 0f;
					isHalf = true;
				}
				speedFs += _deltaTime * 2f;
				_speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
			}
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
	}

	public override void ObjectOff() {
		_movePorc = null;

		base.ObjectOff();
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
	}

	void OnCollisionEnter(Collision col) {
		// Only the first ground or wolf contact counts; later collisions are ignored until
		// ObjectOn runs again.
		if (_isTriggerEnter) {
			return;
		}

		switch (col.transform.tag.ToLower()) {
			case groundTag:
				if (_isMove) {
					_isMove = false;
				}
				_range.SetActive(true);
				// _isParticleShot limits the flame effect to one per throw, shared with
				// OffEventProc.
				if (!_isParticleShot) {
					((DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FLAMEGROUND)).Init(_transform.position);
					_isParticleShot = true;
				}

				if (_offEventProc == null) {
					_offEventProc = OffEventProc();
					StartCoroutine(_offEventProc);
				}
				_isTriggerEnter = true;
				break;
			case wolfTag:
				if (_isMove) {
					_isMove = false;
				}
				_range.SetActive(true);
				if (!_isParticleShot) {
					((DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FLAMEGROUND)).Init(col.transform.position);
					_isParticleShot = true;
				}

				if (_offEventProc == null) {
					_offEventProc = OffEventProc();
					StartCoroutine(_offEventProc);
				}
				_isTriggerEnter = true;
				break;
		}
	}

	public void SetDamage(CWolf target) {
		if (!_canAttack) {//멈추고나서 걸린
			return;
		}

		if (_isMove) {
			_isMove = false;
		}

		bool isAttack = true;
		uint index = 0;
		_targetWolf = target;
		index = _targetWolf._index;
		// Each wolf index can be hit _hitsPerWolf times during this throw before further entries
		// are ignored.
		if (_wolfAttackInfo.ContainsKey(index)) {
			if (_wolfAttackInfo[index] <= 0) {
				isAttack = false;
			}
		} else {
			_wolfAttackInfo.Add(index, _hitsPerWolf);
		}

		if (isAttack) {
			// Area hits have no contact point, so null is passed where the collision-based weapons
			// pass one.
			_targetWolf.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, null, 10f, true, _isCritical);
			_attackCount++;
			_wolfAttackInfo[index]--;
			_audioLength = SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.BREAK_HIT2 : AUDIOCLIP.BREAK_HIT1 : AUDIOCLIP.EXPLOSION3);
		}
	}

	public void SetVihicleDamage(CVihicle target) {
		if (!_canAttack) {
			return;
		}
		_targetVihicle = target;
		if (_targetVihicle._hasRider) {
			return;
		}
		if (_isMove) {
			_isMove = false;
		}

		_targetVihicle.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower);
		_attackCount++;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.BREAK_HIT2 : AUDIOCLIP.BREAK_HIT1 : AUDIOCLIP.EXPLOSION3);
	}

	IEnumerator OffEventProc() {
		_audioLength = SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.BEAT_BOMB);
		_fire.Stop();
		_renderer.enabled = false;
		for(int i = 0; i < _trail.Length; i++) {
			_trail[i].enabled = false;
		}
		if (!_isParticleShot) {
			((DustGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FLAMEGROUND)).Init(_transform.position);
			_isParticleShot = true;
		}
		// Damage is possible only in this 0.1 s window after the burst; after it, _canAttack is
		// cleared.
		yield return _damgeWait;
		_canAttack = false;
		// A burst that hit nothing shakes the camera instead.
		if (_attackCount == 0) {
			SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1f, false);
		}
		yield return _wait;
		_offEventProc = null;
		ObjectOff();
	}
}
