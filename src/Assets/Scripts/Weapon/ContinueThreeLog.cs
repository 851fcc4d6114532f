/*
 * Runs a three-log skill. Init stops any earlier run, reads the log attack value, places the logs
 * in three lanes and starts StartProc, which launches the three shot coroutines in random order
 * with short random gaps. Each shot fires its LogDamage and shows its log. It then waits for
 * CheckGround to flag its lane, rolls the log forward until its local z reaches 32, and adds one
 * to a shared finished count. When all three have finished, the object hides itself and _isUsing
 * returns to false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameUnit;
using System;
public class ContinueThreeLog : SingletonMonoBehaviour<ContinueThreeLog> {//스킬 아이템

	#region property
	public bool _isUsing{ get; private  set; }
	public float _atk{ get; private set; }
	#endregion

	#region public 변수
	public float _speed = 8f;
	public float _rotSpeed = 500f;
	public float _addSpeedBias = 1.01f;
	public float _limitSpeed = 70f;
	public float _missileRot = 3f;

	public Transform[] _moveTr;
	public Transform[] _rotTr;
	public Renderer[] _renderer;
	public LogDamage[] _logDamage;
	public Transform[] _startPos;
	public Transform[] _endPos;
	public float _deltaTime;//이동시간
	#endregion

	#region private 변수
	GameObject _gameobject;
	Vector3 _startLocalPos = Vector3.zero;
	WaitForSeconds _wait;
	/// <summary>
	/// Only key presence matters; the stored value is always 1.
	/// </summary>
	Dictionary<uint, uint> _wolfAttackInfo  = new Dictionary<uint, uint>();//공격한 늑대 리스트

	int _resultCount;
	List<int> _randomIndex  = new List<int>();

	IEnumerator[] _shotProces;//소재트리별 코루틴
	bool[] _isGround;
	AudioSource _audioSource;

	IEnumerator _startProc;
	#endregion

	#region 초기화
	protected override void Awake() {
		base.Awake();

		_audioSource = this.transform.GetComponent<AudioSource>();
		_gameobject = gameObject;

		for(int i = 0; i < _renderer.Length; i++){
			_renderer[i].enabled = false;
		}

		for(int i = 0; i < _logDamage.Length; i++) {
			_logDamage[i].Init(null, i);
		}

		// Filled here so Init's StopCoroutine loop has entries on its very first call; StartProc
		// replaces them on every run.
		_shotProces = new IEnumerator[3];
		_shotProces[0] = Shot1();
		_shotProces[1] = Shot2();
		_shotProces[2] = Shot3();

		_isGround = new bool[3];

		_gameobject.SetActive(false);
	}

	public void Init(){
		// Stopping the previous run first keeps old shots from adding to the new run's
		// _resultCount.
		if (_startProc != null) StopCoroutine(_startProc);
		for (int i = 0; i < _shotProces.Length; i++) StopCoroutine(_shotProces[i]);

		_isUsing = true;
		_gameobject.SetActive(true);

		_wolfAttackInfo.Clear();

		_atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtkValue((int)SKILL_TYPE.LOG);
		// Lanes sit 4 units apart on local x (-4, 0, 4) with z at 0, each facing along its own
		// start-to-end direction.
		_startLocalPos.x = -4f;
		_moveTr[0].localPosition = _startLocalPos;
		_moveTr[0].forward = (_endPos[0].position - _startPos[0].position).normalized;

		_startLocalPos.x = 0f;
		_moveTr[1].localPosition = _startLocalPos;
		_moveTr[1].forward = (_endPos[1].position - _startPos[1].position).normalized;

		_startLocalPos.x = 4f;
		_moveTr[2].localPosition = _startLocalPos;
		_moveTr[2].forward = (_endPos[2].position - _startPos[2].position).normalized;

		for(int i = 0; i < _logDamage.Length; i++) {
			_logDamage[i].Reset();
		}

		_startProc = StartProc();
		StartCoroutine(_startProc);
	}

	/// <summary>
	/// Returns true only the first time an index is seen since Init; e.g. 7 gives true, then false
	/// on every later call until the next Init.
	/// </summary>
	public bool CheckAttackWolf(uint index) {
		if (_wolfAttackInfo.ContainsKey(index)) {
			return false;
		} else {
			_wolfAttackInfo.Add(index, 1);
			return true;
		}
	}

	IEnumerator StartProc(){
		_resultCount = 0;

		_randomIndex.Clear();
		for (int i = 0; i < 3; i++) {
			_randomIndex.Add(i);
			_isGround[i] = false;
		}

		// Fresh iterators are needed because a finished C# iterator cannot run again.
		_shotProces[0] = Shot1();
		_shotProces[1] = Shot2();
		_shotProces[2] = Shot3();

		// Random.Range on ints excludes the upper bound, so from [0,1,2] a roll of 1 fires lane 1
		// and leaves [0,2]; removal makes each lane fire exactly once.
		int shotIndex = UnityEngine.Random.Range(0, _randomIndex.Count);
		StartCoroutine(_shotProces[_randomIndex[shotIndex]]);
		_randomIndex.RemoveAt(shotIndex);
		_wait = new WaitForSeconds(UnityEngine.Random.Range(0.3f, 1f));
		yield return _wait;

		shotIndex = UnityEngine.Random.Range(0, _randomIndex.Count);
		StartCoroutine(_shotProces[_randomIndex[shotIndex]]);
		_randomIndex.RemoveAt(shotIndex);
		_wait = new WaitForSeconds(UnityEngine.Random.Range(0.3f, 1f));
		yield return _wait;

		shotIndex = UnityEngine.Random.Range(0, _randomIndex.Count);
		StartCoroutine(_shotProces[_randomIndex[shotIndex]]);
		_randomIndex.RemoveAt(shotIndex);

		// Each shot adds one to _resultCount when it is done, so this waits for all three.
		while (_resultCount < 3) {
			yield return null;
		}
		_gameobject.SetActive(false);
		_isUsing = false;
		_startProc = null;
	}
	#endregion

	/// <summary>
	/// Releases the waiting loop of the shot with this lane index, which must be 0 to 2.
	/// </summary>
	public void CheckGround(int index) {
		_isGround[index] = true;
	}

	IEnumerator Shot1(){
		_logDamage[0].Shot();
		_renderer[0].enabled = true;

		while (!_isGround[0]) {
			yield return null;
		}

		// Translate moves along the log's own forward, but the stop test reads the parent-space z.
		// With the lane pointing along that z and _speed 8, going from 0 to 32 takes about 4 s.
		while (_moveTr[0].localPosition.z < 32f) {
			_moveTr[0].Translate(Vector3.forward * UnityEngine.Time.deltaTime * _speed);
			_rotTr[0].Rotate(Vector3.right * UnityEngine.Time.deltaTime * _rotSpeed, Space.Self);
			yield return null;
		}

		_renderer[0].enabled = false;
		_resultCount++;
	}

	IEnumerator Shot2() {
		_logDamage[1].Shot();
		_renderer[1].enabled = true;

		while (!_isGround[1]) {
			yield return null;
		}

		while (_moveTr[1].localPosition.z < 32f) {
			_moveTr[1].Translate(Vector3.forward * UnityEngine.Time.deltaTime * _speed);
			_rotTr[1].Rotate(Vector3.right * UnityEngine.Time.deltaTime * _rotSpeed, Space.Self);
			yield return null;
		}

		_renderer[1].enabled = false;
		_resultCount++;
	}

	IEnumerator Shot3() {
		_logDamage[2].Shot();
		_renderer[2].enabled = true;

		while (!_isGround[2]) {
			yield return null;
		}

		while (_moveTr[2].localPosition.z < 32f) {
			_moveTr[2].Translate(Vector3.forward * UnityEngine.Time.deltaTime * _speed);
			_rotTr[2].Rotate(Vector3.right * UnityEngine.Time.deltaTime * _rotSpeed, Space.Self);
			yield return null;
		}

		_renderer[2].enabled = false;
		_resultCount++;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}
}
