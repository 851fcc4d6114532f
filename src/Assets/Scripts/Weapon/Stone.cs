using UnityEngine;
using System.Collections;

//돌 무기.
public class Stone : CWeapon {

	/// <summary>
	/// Arcing thrown weapon that spins in flight, damages wolves and vehicles it hits, and fades
	/// after touching the ground.
	/// </summary>
	public Stone(){}

	public override void Awake () {
		base.Awake ();
		_poolName = POOL_NAME.STONE;
	}

	public override void ObjectOn () {
		// Fade time used by OffEventProc: speed 1 / 1.5, so about 1.5 s before it returns to the
		// pool.
		_reduceSpeedTime = 1.5f;
		
		base.ObjectOn ();

		//회전 처리! - 별도 코루틴 사용.
		StartCoroutine ("RotateProc");

		//가는 루틴.
		_movePorc = MoveProc();
		StartCoroutine(_movePorc);
	}

	IEnumerator RotateProc(){
		//물리에 축 고정.
		_rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

		// Spins until MoveProc sets this at the end of the flight; then the rotation constraints
		// are released for physics.
		_rotateeStop = false;		//일시정지 스위치.

		while (_rotateeStop == false) {
			float speed = 360f;
			
			//지율 로테이션을하며 전방으로 나아간다.
			_transform.Rotate (Vector3.right * speed * Time.deltaTime * BossSkillManager._bossIce, Space.Self);
			
			//잠깐 멈출 수 있으면 다음 프레임으로 대기.
			yield return null;
		}

		//물리에 축 고정 해제.
		_rigidBody.constraints = RigidbodyConstraints.None;
	}

	//늑대에게 특정 시간까지 날아감.
	IEnumerator MoveProc(){
		float fs = 0f;									//늑대 도착까지.
		float speedFs = 0f;								//스피드 배율.
		bool isHalf = false;							//0.5f 넘었는가?

		//관련 변수 초기화. - 베지에 곡선 관련.
		_start = _transform.position;				//시작.
		_end = _endPos;							//끝.
		// Control point 40% along the path, raised to the touch-set ball height.
		_mid = _start + (_end - _start) * 0.4f;		//중간.
		_mid.y = SingletonMonoBehaviour<TouchManager>.Instance._ballHeight;		//중간 높이 보정.

		//스피드 배율.
		_speed = SingletonMonoBehaviour<TouchManager>.Instance._addSpeed * (SingletonMonoBehaviour<StageManager>.Instance._player.GetBallProperty._speed / _baseSpeed);				//계산상의속력 - 공유.
		_maxSpeed = _speed * 1.4f;					//중간.
		_endmaxSpeed = _speed * 1.6f;				//끝부분 최대.
		_minSpeed = _speed * 1f;					//최소.

		//베지에 곡선 한정.
		_addForceDirection = _transform.position;
		_windDirection = SingletonMonoBehaviour<StageManager>.Instance._windDirection;

		//시작 ~ 끝까지 움직인다.
		while(fs <= 1f && _isMove){
			//늑대 빙하 값 적용.
			_deltaTime = Time.deltaTime * BossSkillManager._bossIce;

			//바람 방향 따라 종점도 이동.
			_end += _windDirection * _deltaTime;

			//전 위치 저장.
			_prePos = _transform.position;

			//계산 좌표.
			_calcPosition = Vector3.Lerp(_start, _mid, fs);
			// The nested Lerp gives (1-t)²·start + t(1-t)·mid + t·end. At t = 0.5: 0.25·start +
			// 0.25·mid + 0.5·end.
			_calcPosition = Vector3.Lerp(_calcPosition, _end, fs);

			//해당 좌표로 이동.
			_transform.position = _calcPosition;

			//물리적인 이동식.
			_addForceDirection = _calcPosition - _prePos;
			
			//스피드 변경.
			if(fs <= 0.5f){
				speedFs += _deltaTime * 2f;
				_speed = NGUIMath.SpringLerp(_maxSpeed, _minSpeed, 8f, speedFs);
			}else{
				if(isHalf == false){
					speedFs = 0f;
					isHalf = true;
				}
				speedFs += _deltaTime * 2f;
				_speed = Mathf.Lerp(_minSpeed, _endmaxSpeed, speedFs);
			}
			
			// fs advances speed per scaled second; a hit clears _isMove and ends the loop early.
			fs += _deltaTime * _speed;				//y좌표 증가 시간
			
			//잠깐 멈출 수 있으면 다음 프레임으로 대기.
			yield return null;
		}

		//맥스 파워 관련.
		if (_isMaxPower) {
			_fullChargeParticle.gameObject.SetActive (false);
			for (int a = 0; a < _sparkleParticle.Length; ++a) {
				_sparkleParticle [a].Stop ();
			}
		}

		// Both flags fall after the loop, whether it ended by arrival or by a hit.
		_isMove = false;
		_rotateeStop = true;
		//에임 끔.
		OffAim ();
	}

	//--------------------------------------------------------------------------------
	//
	//자체 필요 클래스/함수
	//
	//--------------------------------------------------------------------------------

	//오브젝트 오프
	public override void ObjectOff () {
		base.ObjectOff ();
		//코루틴 삭제.
		_movePorc = null;
		//풀 오브젝트에게 반환.
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
	}
	
	void OnCollisionEnter(Collision col){
		//충돌 검출.
		switch(col.transform.tag.ToLower()){
		// Every ground contact lands here, but the null check starts the fade only once.
		case groundTag:					//땅과 충돌.
			//이벤트 실행.
			if(_offEventProc == null)
			{
				_offEventProc = OffEventProc();
				StartCoroutine(_offEventProc);
			}
			break;
		case wolfTag:					//늑대와 충돌.
			//만약 공격이 불가능하면 Return!
			if (_canAttack == false)
				return;
			//물리력 주기.
			if(_isMove) {
				// Only the first hit while moving bounces, along the travel direction mirrored
				// about the contact normal at 300.
				_isMove = false;
				_rigidBody.AddForce(Vector3.Reflect(_addForceDirection.normalized, col.contacts[0].normal).normalized * 300f, ForceMode.Acceleration);
			}
			//늑대 쪽으로 대미지 X
			bool isAttack = true;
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
			
			// Per-wolf budget as in Plunger: the first contact stores _hitsPerWolf and each hit
			// uses one. The uint test only catches zero.
			if(isAttack) {
				_targetWolf.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, col.contacts[0].point, 10f, true, _isCritical);

				_attackCount++;

				//카운팅 -1
				_wolfAttackInfo [idx]--;

				//사운드.
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.WEAPON_BOOM1 : AUDIOCLIP.WEAPON_BOOM3 : AUDIOCLIP.WEAPON_STONE);
			}
			break;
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
				_rigidBody.AddForce(Vector3.Reflect(_addForceDirection.normalized, col.contacts[0].normal).normalized * 300f, ForceMode.Acceleration);
			}
			_targetVihicle.SetDamage(GetDamage(_isMaxPower, 1f), true, _isMaxPower, col.contacts[0].point);

			_attackCount++;
			//사운드.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, _isMaxPower ? Random.Range(0, 2) == 0 ? AUDIOCLIP.WEAPON_BOOM1 : AUDIOCLIP.WEAPON_BOOM3 : AUDIOCLIP.WEAPON_STONE);

			break;
		}
	}

	//이벤트.
	IEnumerator OffEventProc(){
		//귀찮음으로 날아가는 형태를 통제함.
		if(_isMove)
		{
			// Touching ground mid-flight stops the scripted path and pushes it on along its last
			// direction at 500.
			_isMove = false;
			_rigidBody.AddForce(_addForceDirection.normalized * 500f, ForceMode.Acceleration);
		}
		//파란색 지류 투명함.
		for (int a = 0; a < _trail.Length; ++a) {
			_trail[a].enabled = false;
		}

		float fs = 0f;				//페이드 칼라 값.
		float speed = 1f / _reduceSpeedTime;
		// Attacks are blocked from the start of the fade until the stone is pooled.
		_canAttack = false;
		while (fs < 1f) {
			fs += Time.deltaTime * speed;			//자연스럽게 사라진다.
			yield return null;
		}
		_offEventProc = null;
		ObjectOff ();
	}
}
