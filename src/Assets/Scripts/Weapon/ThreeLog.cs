/*
 * Log skill that rolls three logs across the field. Init places the logs, resets their LogDamage
 * parts and starts StartProc, which launches Shot1 to Shot3 in random order with random gaps. Each
 * shot shows its log and waits until CheckGround reports that it has landed. It then rolls the log
 * forward while spinning it until it is far enough, hides it and counts it as done. Once all three
 * are done, the loop sound stops, the object deactivates and SkillManager.EndEvent is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThreeLog : MonoBehaviour
{
    public float _atk
    {
        get;
        private set;
    }
    private GameObject _gameobject;
    private Vector3 _startLocalPos = Vector3.zero;
    public float _speed = 8.0f;
    public float _rotSpeed = 500.0f;
    private WaitForSeconds _wait;
    public bool _isUsing
    {
        get;
        private set;
    }
    private int _resultCount;
    public Transform[] _moveTr;
    public Transform[] _rotTr;
    public Renderer[] _renderer;
    public LogDamage[] _logDamage;
    public Transform[] _startPos;
    public Transform[] _endPos;
    public float _deltaTime;
    IEnumerator[] _shotProces;
    /// <summary>
    /// Set per log by CheckGround; a shot doesn't start rolling until its flag is true.
    /// </summary>
    bool[] _isGround;
    public float _addSpeedBias = 1.01f;
    public float _limitSpeed = 70.0f;
    public float _missileRot = 3.0f;
    /// <summary>
    /// Shared by all three logs; filled through CheckAttackWolf and cleared in Init.
    /// </summary>
    Dictionary<uint, uint> _wolfAttackInfo = new Dictionary<uint, uint>();
    List<int> _randomIndex = new List<int>();

    AudioSource _audioSource;
    public void Init()
    {
        _isUsing = true;
        _atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtkValue(SKILL_TYPE.LOG.ToInt());
        // Activation comes first because Unity won't start a coroutine on an inactive object.
        _gameobject.SetActive(true);
        _wolfAttackInfo.Clear();
        // Logs sit at local x -4, 0 and 4 with y and z at 0, each facing from its _startPos to its
        // _endPos.
        _startLocalPos.x = -4;
        _moveTr[0].localPosition = _startLocalPos;
        _moveTr[0].forward = (_endPos[0].position - _startPos[0].position).normalized;
        _startLocalPos.x = 0;
        _moveTr[1].localPosition = _startLocalPos;
        _moveTr[1].forward = (_endPos[1].position - _startPos[1].position).normalized;
        _startLocalPos.x = 4;
        _moveTr[2].localPosition = _startLocalPos;
        _moveTr[2].forward = (_endPos[2].position - _startPos[2].position).normalized;

        for (int a = 0; a < _logDamage.Length; a++)
        {
            _logDamage[a].Reset();
        }
        StartCoroutine("StartProc");
    }

    /// <summary>
    /// Returns true only the first time an index is seen since Init, so a wolf counts once per cast
    /// across all three logs.
    /// </summary>
    public bool CheckAttackWolf(uint index)
    {
        if (_wolfAttackInfo.ContainsKey(index))
            return false;
        else
        {
            _wolfAttackInfo.Add(index, 1);
            return true;
        }
    }
    private event EndEvent _endEvent;
    void Awake()
    {
        _audioSource = transform.GetComponent<AudioSource>();
        _endEvent += SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
        _gameobject = this.gameObject;

        for (int a = 0; a < _renderer.Length; a++)
        {
            _renderer[a].enabled = false;
        }
        for (int a = 0; a < _logDamage.Length; a++)
        {
            // Each LogDamage gets a reference back to this skill and its array index.
            _logDamage[a].Init(this, a);
        }

        _shotProces = new IEnumerator[3];
        _shotProces[0] = Shot1();
        _shotProces[1] = Shot2();
        _shotProces[2] = Shot3();

        _isGround = new bool[3];
        // Renderers stay hidden and the object stays inactive until Init.
        _gameobject.SetActive(false);
    }
    IEnumerator StartProc()
    {
        _resultCount = 0;
        _randomIndex.Clear();
        for (int a = 0; a < 3; a++)
        {
            _randomIndex.Add(a);
            _isGround[a] = false;
        }

        // A finished iterator can't be rerun, so each cast builds fresh ones.
        _shotProces[0] = Shot1();
        _shotProces[1] = Shot2();
        _shotProces[2] = Shot3();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_LOG);
        // Picks a random remaining log, starts it and removes it. For example, with [0,1,2] a roll
        // of 1 starts Shot2 and leaves [0,2].
        int shotIndex = Random.Range(0, _randomIndex.Count);
        StartCoroutine(_shotProces[_randomIndex[shotIndex]]);
        _randomIndex.RemoveAt(shotIndex);
        // Random gap of 0.3 to 1.0 seconds between launches.
        _wait = new WaitForSeconds(Random.Range(0.3f, 1.0f));
        yield return _wait;
        shotIndex = Random.Range(0, _randomIndex.Count);
        StartCoroutine(_shotProces[_randomIndex[shotIndex]]);
        _randomIndex.RemoveAt(shotIndex);
        _wait = new WaitForSeconds(Random.Range(0.3f, 1.0f));
        yield return _wait;
        shotIndex = Random.Range(0, _randomIndex.Count);
        StartCoroutine(_shotProces[_randomIndex[shotIndex]]);
        _randomIndex.RemoveAt(shotIndex);

        // Each shot increments _resultCount when it finishes, so this waits for all three.
        while (_resultCount < 3)
            yield return null;

        SingletonMonoBehaviour<SoundManager>.Instance.StopLoop(_audioSource);
        _gameobject.SetActive(false);
        _isUsing = false;
        _endEvent(SKILL_TYPE.LOG);
    }
    public void CheckGround(int index)
    {
        _isGround[index] = true;
    }
    IEnumerator Shot1()
    {
        // Shot2 and Shot3 repeat this sequence with indexes 1 and 2.
        _logDamage[0].Shot();

        _renderer[0].enabled = true;
        while (!_isGround[0])
            yield return null;

        // Rolls along its own forward axis at _speed units per second, spinning _rotTr about its
        // local X at _rotSpeed degrees per second, until its local z reaches 32.
        while (_moveTr[0].localPosition.z < 32.0f)
        {
            _moveTr[0].Translate(Vector3.forward * Time.deltaTime * _speed);
            _rotTr[0].Rotate(Vector3.right * Time.deltaTime * _rotSpeed, Space.Self);
            yield return null;
        }
        _renderer[0].enabled = false;
        // Counted by StartProc to know when the skill is over.
        _resultCount++;
    }
    IEnumerator Shot2()
    {
        _logDamage[1].Shot();

        _renderer[1].enabled = true;
        while (!_isGround[1])
            yield return null;

        while (_moveTr[1].localPosition.z < 32.0f)
        {
            _moveTr[1].Translate(Vector3.forward * Time.deltaTime * _speed);
            _rotTr[1].Rotate(Vector3.right * Time.deltaTime * _rotSpeed, Space.Self);
            yield return null;
        }
        _renderer[1].enabled = false;
        _resultCount++;
    }
    IEnumerator Shot3()
    {
        _logDamage[2].Shot();

        _renderer[2].enabled = true;
        while (!_isGround[2])
            yield return null;

        while (_moveTr[2].localPosition.z < 32.0f)
        {
            _moveTr[2].Translate(Vector3.forward * Time.deltaTime * _speed);
            _rotTr[2].Rotate(Vector3.right * Time.deltaTime * _rotSpeed, Space.Self);
            yield return null;
        }
        _renderer[2].enabled = false;
        _resultCount++;
    }
    void OnDestroy()
    {
        _endEvent -= SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
    }
}
