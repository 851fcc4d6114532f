using UnityEngine;
using System.Collections;

//플런저.
public class Plunger : CWeapon {

	/// <summary>
	/// Set when the plunger sticks in a surviving wolf; it then stays there instead of fading.
	/// </summary>
	bool _isSetWolf;		//늑대에 꼽혀있는가?

	public Plunger(){}

	public override void Awake () {
		base.Awake ();
		_poolName = POOL_NAME.PLUNGER;
	}

	public override void ObjectOn () {
		// Fade time used by OffEventProc: speed 1 / 1.5, so about 1.5 s before it returns to the
		// pool.
		_reduceSpeedTime = 1.5f;
		base.ObjectOn ();

		//개체 초기화.///////////////
		_isSetWolf = false;
		// Sticking disabled the collider and made the body kinematic, so a pooled reuse must undo
		// both.
		_collider.enabled = true;
		_rigidBody.isKinematic = false;
		/////////////////////////////

		//가는 루틴.
		_movePorc = MoveProc();
		StartCoroutine(_movePorc);
	}

	IEnumerator MoveProc(){
		//물리에 축 고정.
		_rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

		//관련 변수 초기화.///////////////////////////////////
		float fs = 0f;									//늑대 도착까지.
		float speedFs = 0f;								//스피드 배율.
			
		//관련 변수 초기화.
		_start = _transform.position;				//시작.
		_end = _endPos;							//끝.
		// Launch height is fixed at 2 whatever the spawn height.
		_start.y = 2f;									//시작 높이 고정.
		//회전 맞춤.
		Vector3 forward = (_end - _start).normalized;
		if(forward != Vector3.zero){
			_transform.forward = forward;
		}
		//도착점 바로 넘겨서 박나게 + 층 고정.
		_end += _transform.forward * 2f;
		_end.y = 0f;

		//스피드 배율.
		_speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed * (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / _baseSpeed);				//계산상의속력 - 공유.
		_maxSpeed = _speed * 1.4f;					//중간.
		_endmaxSpeed = _speed * 1.6f;				//끝부분 최대.
		_minSpeed = _speed * 1f;					//최소.
													
		//날아가는 동안 윈드 방향 변동.
		_windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;
		//////////////////////////////////////////////////////

		//시작 ~ 끝까지 움직인다.
		while(fs <= 1f){
			//늑대 빙하 값 적용.
			_deltaTime = Time.deltaTime * BossSkillManager._bossIce;

			//바람 방향 따라 종점도 이동.
			_end += _windDirection * _deltaTime;

			//전 위치 저장.
			_prePos = _transform.position;

			//계산 좌표.
			_calcPosition = Vector3.Lerp(_start, _end, fs);

			//해당 좌표로 이동.
			_transform.position = _calcPosition;

			//스피드 변경.
			speedFs += _deltaTime;
			// Mathf.Lerp clamps, so once speedFs reaches 1 the speed holds at 1.6× the base.
			_speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);

			// fs advances speed per scaled second; at speed 1 the whole flight takes about 1 s.
			fs += _deltaTime * _speed;				//y좌표 증가 시간
			
			//잠깐 멈출 수 있으면(이동 가능이면) 다음 프레임으로 대기.
			if(_isMove == false)		break;			//이동이 아니면 이동을 정지.
			yield return null;
		}

		//물리에 축 고정 해제.
		_rigidBody.constraints = RigidbodyConstraints.None;
		_isMove = false;
		//에임 끔.
		OffAim ();
		//맥스 파워 관련.
		if (_isMaxPower) {
			_fullChargeParticle.gameObject.SetActive (false);
			for (int a = 0; a < _sparkleParticle.Length; ++a) {
				_sparkleParticle [a].Stop ();
			}
		}

		//이벤트 실행.
		if (_offEventProc == null && _isSetWolf == false) {
			_offEventProc = OffEventProc ();
			StartCoroutine (_offEventProc);
		}
	}

	//--------------------------------------------------------------------------------
	//
	//자체 필요 클래스/함수
	//
	//--------------------------------------------------------------------------------

	//오브젝트 오프
	public override void ObjectOff () {
		base.ObjectOff();
		//부모 제거.
		_transform.parent = null;
		//코루틴 삭제.
		_movePorc = null;
		//풀 오브젝트에게 반환.
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
	}

	void OnCollisionEnter(Collision col){
		//충돌 검출.
		switch(col.transform.tag.ToLower()){
		// The tag is lowercased before matching, so the tag constants must be lowercase.
		case wolfTag:					//늑대와 충돌.
			//만약 공격이 불가능하면 Return!
			if (_canAttack == false)
				return;
			//이동 정지.
			if(_isMove) {
				_isMove = false;
			}
			//늑대 쪽으로 대미지 X
			bool isAttack = true;
			// Per wolf, the first contact stores _hitsPerWolf and each damaging hit uses one. At 0
			// that wolf takes no more damage from this weapon.
			uint idx = 0;
			
			//늑대 스크립트 내용 참조.
			_targetWolf = col.transform.GetComponent<CWolf>();
			//늑대 고유 인덱스 참조해 옴.
			idx = _targetWolf._index;
			
			//검색된 내용이 없으면 기록. - 판정 부분.
			if (_wolfAttackInfo.ContainsKey (idx)) {
				//다음 검사.
				
				if (_wolfAttackInfo [idx] <= 0u) {
					//남은 선형 공격력도 없다면 철회.
					isAttack = false;
				}
			} else {
				//최초 인식.
				_wolfAttackInfo.Add (idx, _hitsPerWolf);
			}
			
			// The count is uint, so the <= 0u test above only catches exactly zero.
			if(isAttack) {
				bool isDead  = _targetWolf.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, col.contacts[0].point, 10f, true, _isCritical);

				_attackCount++;

				//카운팅 -1
				_wolfAttackInfo [idx]--;

				//사운드.
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.WEAPON_BOOM1 : AUDIOCLIP.WEAPON_BOOM3 : AUDIOCLIP.WEAPON_BOOM2);

				//늑대에 달라붙다.
				if(isDead == false){
					// It sticks only if the wolf survived. The collider is off and the body
					// kinematic so it rides along without more contacts.
					_isSetWolf = true;					//이걸로 탄을 이벤트로 끄지 않음.
					_collider.enabled = false;			//충돌체 삭제.
					_rigidBody.isKinematic = true;		//물리도 삭
					_rigidBody.velocity = Vector3.zero;	//직진 초기화.
					//늑대한테 자기자신 등록.
					_targetWolf.SetRemainWeapon(this);
					//공격 불능.
					_canAttack = false;
				}
			}
			break;
		// A vehicle with a rider is ignored entirely: no damage, no stop.
		case vihicleTag:	//차량과 충돌.
			//만약 공격이 불가능하면 Return!
			if (_canAttack == false)
				return;
			//차량 쪽으로 대미지 X
			//차량 스크립트 내용 참조.
			_targetVihicle = col.transform.GetComponent<CVihicle>();
			//라이더가 있으면 return;
			if (_targetVihicle._hasRider == true)
				return;

			//물리력 주기.
			if(_isMove) {
				_isMove = false;
				// Bounces away along the mirror of its travel direction about the contact normal.
				_rigidBody.AddForce(Vector3.Reflect(_addForceDirection.normalized, col.contacts[0].normal).normalized * 300f, ForceMode.Acceleration);
			}
			_targetVihicle.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, col.contacts[0].point);

			_attackCount++;
			//사운드.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.WEAPON_BOOM1 : AUDIOCLIP.WEAPON_BOOM3 : AUDIOCLIP.WEAPON_BOOM2);

			break;
		}
	}

	//이벤트.
	IEnumerator OffEventProc(){
		//트레일 삭제.
		for (int a = 0; a < _trail.Length; ++a) {
			_trail[a].enabled = false;
		}
		
		float fs = 0f;				//페이드 칼라 값.
		float speed = 1f / _reduceSpeedTime;
		// Attacks are blocked as soon as the fade starts, and for its whole length.
		_canAttack = false;
		while (fs < 1f) {
			fs += Time.deltaTime * speed;			//자연스럽게 사라진다.
			yield return null;
		}
		_offEventProc = null;
		ObjectOff ();
	}
}
