/*
 * Fires a five-missile skill at the wolves with the most HP. Init snapshots and sorts the current
 * wolves, keeps up to five as targets, and maps each missile to one of them, reusing targets in
 * turn when there are fewer than five. StartProc launches Shot1 to Shot5 0.1 s apart. Each shot
 * homes on its target's head, damages the target if it is still alive and active, spawns a pooled
 * ground effect and adds one to _resultCount. When the count reaches five, targets are cleared,
 * _isUsing is reset and the end event reports SKILL_TYPE.MISSILE to SkillManager.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class WolfHpCompare : IComparer<CWolf>
{
    public WolfHpCompare() { }

    /// <summary>
    /// Orders wolves by _hp from highest to lowest, so after Sort index 0 holds the healthiest.
    /// Equal HP compares as 0, and List.Sort does not keep their order fixed.
    /// </summary>
    public int Compare(CWolf a, CWolf b)
    {
        if(a._hp < b._hp)
        {
            return 1;
        }
        else if(a._hp > b._hp)
        {
            return -1;
        }

        return 0;
    }
}

public class Missile : MonoBehaviour
{
    public Transform[] _missile;

    public Renderer[] _renderer;

    /// <summary>
    /// Subscribed to SkillManager.EndEvent in Awake and removed in OnDestroy.
    /// </summary>
    private event EndEvent _endEvent;

    /// <summary>
    /// Holds up to five distinct wolves. _index maps each missile slot to an entry here.
    /// </summary>
    private CWolf[] _target;

    private bool[] _targetDeath;

    private int[] _index;

    private Vector3[] _forward;

    private WaitForSeconds _wait;

    /// <summary>
    /// Counts finished shots; StartProc waits until it reaches five.
    /// </summary>
    private int _resultCount = 0;

    public ParticleSystem[] _smoke;

    public AudioSource[] _audioSource;

    /// <summary>
    /// Per-missile speed multiplier, reset to 1 in Init and grown on every frame of flight.
    /// </summary>
    private float[] _addedSpeed;

    private List<CWolf> _missileWolf;

    private List<CWolf> _newTargetWolf;
    private CWolf _temp;

    private Vector3 _zeroVector = Vector3.zero;
    private Vector3 _tempVector = Vector3.zero;

    public float _speed = 35.0f;

    public float _addSpeedBias = 1.1f;

    public float _limitSpeed = 120.0f;

    public float rotSpeed = 250.0f;

    /// <summary>
    /// Turn factor per second, used when blending a missile's forward toward its target.
    /// </summary>
    public float _missileRot = 3.0f;

    public float _deltaTime;

    /// <summary>
    /// True from a successful Init until every shot has landed.
    /// </summary>
    public bool _isUsing { get; private set; }

    private float _atk;

    private void Awake()
    {
        _endEvent += SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;

        for(int x = 0; x < _renderer.Length; ++x)
        {
            _renderer[x].enabled = false;
        }

        _missileWolf = new List<CWolf>();
        _newTargetWolf = new List<CWolf>();

        // Each per-missile array is sized 5 to match Shot1 to Shot5.
        _target = new CWolf[5];
        _targetDeath = new bool[5];
        _index = new int[5];
        _forward = new Vector3[5];
        _addedSpeed = new float[5];

        _wait = new WaitForSeconds(0.1f);
    }

    public void Init()
    {
        // With no wolves nothing is set up, no coroutine starts and _isUsing is left unchanged.
        if(SingletonMonoBehaviour<StageManager>.Instance._currentWolf.Count <= 0)
        {
            return;
        }

        _isUsing = true;

        _atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtkValue((int)SKILL_TYPE.MISSILE);

        _resultCount = 0;

        _missileWolf.Clear();

        foreach (CWolf wolf in SingletonMonoBehaviour<StageManager>.Instance._currentWolf.Values)
        {
            _missileWolf.Add(wolf);
        }

        // Taking the first five after this sort picks the five highest-HP wolves.
        _missileWolf.Sort(new WolfHpCompare());

        for(int x = 0; x < _missileWolf.Count; ++ x)
        {
            if (x == 5)
            {
                break;
            }

            _target[x] = _missileWolf[x];
        }

        // Launch offsets are random within local x -10..10 and y 0..4. The loop covers as many
        // missiles as StageManager._pigStartPos has entries.
        int count = SingletonMonoBehaviour<StageManager>.Instance._pigStartPos.Length;

        for(int x = 0; x < count; ++x)
        {
            _tempVector = _zeroVector;
            _tempVector.x = Random.Range(-10.0f, 10.0f);
            _tempVector.y = Random.Range(0.0f, 4.0f);

            _missile[x].localPosition = _tempVector;
        }

        count = Mathf.Min(_missileWolf.Count, 5);

        IndexSetup(count);

        // Every flight starts at base speed with its death flag cleared.
        for(int x = 0; x < _addedSpeed.Length; ++x)
        {
            _addedSpeed[x] = 1.0f;
            _targetDeath[x] = false;
        }

        StartCoroutine("StartProc");
    }

    /// <summary>
    /// Fills _index for all five missiles. The first targetCount slots map to themselves and the
    /// rest cycle from target 0. With 2 targets, slots 0 and 1 get 0 and 1, then slots 2, 3 and 4
    /// get 0, 1 and 0, giving [0, 1, 0, 1, 0]. With 5 targets it is [0, 1, 2, 3, 4]. Init never
    /// passes zero, because it returns early when no wolves exist.
    /// </summary>
    private void IndexSetup(int targetCount)
    {
        int index = 0;
        for (int x = 0; x < targetCount; ++x)
        {
            _index[x] = x;
            index = x + 1;
        }

        if (targetCount < 5)
        {
            int newTarget = 0;
            for (int x = index; x < 5; ++x)
            {
                _index[x] = newTarget++;

                if(newTarget >= targetCount)
                {
                    newTarget = 0;
                }
            }
        }
    }

    /// <summary>
    /// Builds a fresh HP-sorted list of the current wolves and returns the highest-HP one, or null
    /// when there are none.
    /// </summary>
    public CWolf NewTarget()
    {
        _newTargetWolf.Clear();

        foreach (CWolf wolf in SingletonMonoBehaviour<StageManager>.Instance._currentWolf.Values)
        {
            _newTargetWolf.Add(wolf);
        }

        _newTargetWolf.Sort(new WolfHpCompare());

        if(_newTargetWolf.Count > 0)
        {
            return _newTargetWolf[0];
        }

        return null;
    }

    IEnumerator StartProc()
    {
        // Shots are started by name 0.1 s apart and then fly in parallel.
        StartCoroutine("Shot1");
        yield return _wait;
        StartCoroutine("Shot2");
        yield return _wait;
        StartCoroutine("Shot3");
        yield return _wait;
        StartCoroutine("Shot4");
        yield return _wait;
        StartCoroutine("Shot5");

        // Each shot adds one when it lands, so this waits for all five, including missiles that
        // share a target.
        while(_resultCount < 5)
        {
            yield return null;
        }

        // Drops the wolf references between uses.
        for(int x = 0; x < _target.Length; ++x)
        {
            _target[x] = null;
        }

        _isUsing = false;

        _endEvent(SKILL_TYPE.MISSILE);
    }

    /// <summary>
    /// Shot1 to Shot5 are identical except for the missile slot they use, so a change to one needs
    /// the same change in all five.
    /// </summary>
    IEnumerator Shot1()
    {
        int index = _index[0];

        _renderer[0].enabled = true;
        _smoke[0].Play();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[0], AUDIOCLIP.SKILL_MISSILE);

        // The first target position is read directly from _target. Later frames keep the last
        // known head position once the target reference becomes null.
        Vector3 targetPos = _target[index]._headTr.position;
        float rot = 0.0f;

        // The flight ends when the squared distance is 5 or less, about 2.24 units.
        float distance = (_target[index]._headTr.position - _missile[0].position).sqrMagnitude;
        while (distance > 5.0f)
        {
            if(null != _target[index])
            {
                targetPos = _target[index]._headTr.position;
            }

            _forward[0] = (targetPos - _missile[0].position).normalized;

            if (_forward[0] != _zeroVector)
            {
                _deltaTime = Time.deltaTime;

                // Forward moves deltaTime * _missileRot of the way toward the target direction
                // each frame. That is 5% at 60 fps with the default 3, so the missile curves
                // instead of snapping.
                _missile[0].forward = Vector3.Lerp(_missile[0].forward, _forward[0], _deltaTime * _missileRot);

                _missile[0].Translate(_missile[0].forward * _deltaTime * _speed * _addedSpeed[0], Space.World);
                // rot grows by rotSpeed per second and is applied again every frame, so the roll
                // around the missile's own axis keeps accelerating.
                _missile[0].Rotate(Vector3.forward * rot, Space.Self);
            }

            distance = (targetPos - _missile[0].position).sqrMagnitude;

            // The multiplier grows by _addSpeedBias per frame, not per second, until it passes
            // _limitSpeed. With the defaults it is about 2.59 after 10 frames, about 91 units per
            // second, and it can end slightly above 120.
            if (_addedSpeed[0] <= _limitSpeed)
            {
                _addedSpeed[0] *= _addSpeedBias;
            }

            rot += _deltaTime * rotSpeed;

            yield return null;
        }

        Vector3 groundPos = Vector3.zero;

        // A live, active target takes damage and the ground effect spawns at its transform
        // position. Otherwise the camera shakes and the effect spawns where the missile stopped.
        if (null != _target[index] && _target[index]._isDeath == false && _target[index].gameObject.activeSelf)
        {
            _target[index].SetDamage(_atk, true, false, null, 10.0f, false, false);

            groundPos = _target[index]._transform.position;
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f, false);

            groundPos = _missile[0].position;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[0], AUDIOCLIP.BEAT_BOMB);
        ((MissileGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.MISSILEGROUND)).Init(groundPos);

        _renderer[0].enabled = false;

        _smoke[0].Stop();

        // Counted whether or not damage was dealt.
        ++_resultCount;
    }
    /// <summary>
    /// Same flight as Shot1, using missile slot 1 and _target[_index[1]].
    /// </summary>
    IEnumerator Shot2()
    {
        int index = _index[1];

        _renderer[1].enabled = true;
        _smoke[1].Play();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[1], AUDIOCLIP.SKILL_MISSILE);

        Vector3 targetPos = _target[index]._headTr.position;
        float rot = 0.0f;

        float distance = (_target[index]._headTr.position - _missile[1].position).sqrMagnitude;
        while(distance > 5.0f)
        {
            if (null != _target[index])
            {
                targetPos = _target[index]._headTr.position;
            }

            _forward[1] = (targetPos - _missile[1].position).normalized;

            if (_forward[1] != _zeroVector)
            {
                _deltaTime = Time.deltaTime;

                _missile[1].forward = Vector3.Lerp(_missile[1].forward, _forward[1], _deltaTime * _missileRot);

                _missile[1].Translate(_missile[1].forward * _deltaTime * _speed * _addedSpeed[1], Space.World);
                _missile[1].Rotate(Vector3.forward * rot, Space.Self);
            }

            distance = (targetPos - _missile[1].position).sqrMagnitude;

            if (_addedSpeed[1] <= _limitSpeed)
            {
                _addedSpeed[1] *= _addSpeedBias;
            }

            rot += _deltaTime * rotSpeed;

            yield return null;
        }

        Vector3 groundPos = Vector3.zero;

        if (null != _target[index] && _target[index]._isDeath == false && _target[index].gameObject.activeSelf)
        {
            _target[index].SetDamage(_atk, true, false, null, 10.0f, false, false);

            groundPos = _target[index]._transform.position;
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f, false);

            groundPos = _missile[1].position;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[1], AUDIOCLIP.BEAT_BOMB);
        ((MissileGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.MISSILEGROUND)).Init(groundPos);

        _renderer[1].enabled = false;

        _smoke[1].Stop();

        ++_resultCount;
    }
    /// <summary>
    /// Same flight as Shot1, using missile slot 2 and _target[_index[2]].
    /// </summary>
    IEnumerator Shot3()
    {
        int index = _index[2];

        _renderer[2].enabled = true;
        _smoke[2].Play();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[2], AUDIOCLIP.SKILL_MISSILE);

        Vector3 targetPos = _target[index]._headTr.position;
        float rot = 0.0f;

        float distance = (_target[index]._headTr.position - _missile[2].position).sqrMagnitude;
        while (distance > 5.0f)
        {
            if (null != _target[index])
            {
                targetPos = _target[index]._headTr.position;
            }

            _forward[2] = (targetPos - _missile[2].position).normalized;

            if (_forward[2] != _zeroVector)
            {
                _deltaTime = Time.deltaTime;

                _missile[2].forward = Vector3.Lerp(_missile[2].forward, _forward[2], _deltaTime * _missileRot);

                _missile[2].Translate(_missile[2].forward * _deltaTime * _speed * _addedSpeed[2], Space.World);
                _missile[2].Rotate(Vector3.forward * rot, Space.Self);
            }

            distance = (targetPos - _missile[2].position).sqrMagnitude;

            if (_addedSpeed[2] <= _limitSpeed)
            {
                _addedSpeed[2] *= _addSpeedBias;
            }

            rot += _deltaTime * rotSpeed;

            yield return null;
        }

        Vector3 groundPos = Vector3.zero;

        if (null != _target[index] && _target[index]._isDeath == false && _target[index].gameObject.activeSelf)
        {
            _target[index].SetDamage(_atk, true, false, null, 10.0f, false, false);

            groundPos = _target[index]._transform.position;
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f, false);

            groundPos = _missile[2].position;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[2], AUDIOCLIP.BEAT_BOMB);
        ((MissileGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.MISSILEGROUND)).Init(groundPos);

        _renderer[2].enabled = false;

        _smoke[2].Stop();

        ++_resultCount;
    }
    /// <summary>
    /// Same flight as Shot1, using missile slot 3 and _target[_index[3]].
    /// </summary>
    IEnumerator Shot4()
    {
        int index = _index[3];

        _renderer[3].enabled = true;
        _smoke[3].Play();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[3], AUDIOCLIP.SKILL_MISSILE);

        Vector3 targetPos = _target[index]._headTr.position;
        float rot = 0.0f;

        float distance = (_target[index]._headTr.position - _missile[3].position).sqrMagnitude;
        while (distance > 5.0f)
        {
            if (null != _target[index])
            {
                targetPos = _target[index]._headTr.position;
            }

            _forward[3] = (targetPos - _missile[3].position).normalized;

            if (_forward[3] != _zeroVector)
            {
                _deltaTime = Time.deltaTime;

                _missile[3].forward = Vector3.Lerp(_missile[3].forward, _forward[3], _deltaTime * _missileRot);

                _missile[3].Translate(_missile[3].forward * _deltaTime * _speed * _addedSpeed[3], Space.World);
                _missile[3].Rotate(Vector3.forward * rot, Space.Self);
            }

            distance = (targetPos - _missile[3].position).sqrMagnitude;

            if (_addedSpeed[3] <= _limitSpeed)
            {
                _addedSpeed[3] *= _addSpeedBias;
            }

            rot += _deltaTime * rotSpeed;

            yield return null;
        }

        Vector3 groundPos = Vector3.zero;

        if (null != _target[index] && _target[index]._isDeath == false && _target[index].gameObject.activeSelf)
        {
            _target[index].SetDamage(_atk, true, false, null, 10.0f, false, false);

            groundPos = _target[index]._transform.position;
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f, false);

            groundPos = _missile[3].position;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[3], AUDIOCLIP.BEAT_BOMB);
        ((MissileGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.MISSILEGROUND)).Init(groundPos);

        _renderer[3].enabled = false;

        _smoke[3].Stop();

        ++_resultCount;
    }
    /// <summary>
    /// Same flight as Shot1, using missile slot 4 and _target[_index[4]].
    /// </summary>
    IEnumerator Shot5()
    {
        int index = _index[4];

        _renderer[4].enabled = true;
        _smoke[4].Play();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[4], AUDIOCLIP.SKILL_MISSILE);

        Vector3 targetPos = _target[index]._headTr.position;
        float rot = 0.0f;

        float distance = (_target[index]._headTr.position - _missile[4].position).sqrMagnitude;
        while (distance > 5.0f)
        {
            if (null != _target[index])
            {
                targetPos = _target[index]._headTr.position;
            }

            _forward[4] = (targetPos - _missile[4].position).normalized;

            if (_forward[4] != _zeroVector)
            {
                _deltaTime = Time.deltaTime;

                _missile[4].forward = Vector3.Lerp(_missile[4].forward, _forward[4], _deltaTime * _missileRot);

                _missile[4].Translate(_missile[4].forward * _deltaTime * _speed * _addedSpeed[4], Space.World);
                _missile[4].Rotate(Vector3.forward * rot, Space.Self);
            }

            distance = (targetPos - _missile[4].position).sqrMagnitude;

            if (_addedSpeed[4] <= _limitSpeed)
            {
                _addedSpeed[4] *= _addSpeedBias;
            }

            rot += _deltaTime * rotSpeed;

            yield return null;
        }

        Vector3 groundPos = Vector3.zero;

        if (null != _target[index] && _target[index]._isDeath == false && _target[index].gameObject.activeSelf)
        {
            _target[index].SetDamage(_atk, true, false, null, 10.0f, false, false);

            groundPos = _target[index]._transform.position;
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.1f, 0.15f, 1.0f, false);

            groundPos = _missile[4].position;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource[4], AUDIOCLIP.BEAT_BOMB);
        ((MissileGround)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.MISSILEGROUND)).Init(groundPos);

        _renderer[4].enabled = false;

        _smoke[4].Stop();

        ++_resultCount;
    }

    /// <summary>
    /// Unsubscribes the SkillManager handler added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        _endEvent -= SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
    }
}
