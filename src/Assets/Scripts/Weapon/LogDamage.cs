/*
 * Drives one falling log piece for a log skill. After Shot, it drops 10 units per second in world
 * space until a ground trigger, which reports its index to a manager, stops the fall and frees its
 * rotation. Reports go to the ThreeLog passed to Init, or to the ContinueThreeLog singleton when
 * none was given. That manager decides through CheckAttackWolf whether a touched wolf takes
 * damage.
 */
using UnityEngine;

public class LogDamage : MonoBehaviour
{
    private Transform _transform;
    private Rigidbody _rigidbody;

    // 3Log에서 넘어 왔는가? 체크
    private ThreeLog _logManager;

    public const string groundTag = "ground";
    public const string wolfTag = "wolf";

    private Vector3 _zeroVector = Vector3.zero;
    private Quaternion _oriRot = Quaternion.Euler(-90.0f, 90.0f, 0.0f);

    private CWolf _target;

    private int _index = 0;

    private bool _isFalling = false;

    private AudioSource _audioSource;

    private void Awake()
    {
        _transform = transform;

        _rigidbody = _transform.GetComponent<Rigidbody>();

        _audioSource = _transform.GetComponent<AudioSource>();
    }

    public void Init(ThreeLog logManager, int index)
    {
        _logManager = logManager;
        _index = index;
    }

    /// <summary>
    /// Puts the piece back at its parent's origin with the fixed starting rotation and frozen
    /// rotation, ready for another Shot.
    /// </summary>
    public void Reset()
    {
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

        _transform.localPosition = _zeroVector;
        _transform.localRotation = _oriRot;
    }

    /// <summary>
    /// Only sets the flag; Update does the falling.
    /// </summary>
    public void Shot()
    {
        _isFalling = true;
    }

    private void OnTriggerEnter(Collider col)
    {
        switch(col.tag.ToLower())
        {
            // 땅
            case groundTag:
                if (null == _logManager)
                {
                    SingletonMonoBehaviour<ContinueThreeLog>.Instance.CheckGround(_index);
                }
                else
                {
                    _logManager.CheckGround(_index);
                }

                _isFalling = false;

                _rigidbody.constraints = RigidbodyConstraints.None;
                break;

            // 늑대
            case wolfTag:
                _target = col.GetComponent<CWolf>();

                if(_target._isDeath)
                {
                    return;
                }

                if (null == _logManager)
                {
                    // The two manager paths differ only in where the attack value comes from and
                    // in the third SetDamage argument, which is true for ContinueThreeLog and
                    // false for ThreeLog.
                    if(SingletonMonoBehaviour<ContinueThreeLog>.Instance.CheckAttackWolf(_target._index))
                    {
                        _target.SetDamage(SingletonMonoBehaviour<ContinueThreeLog>.Instance._atk, true, true, null, 60.0f, false, false);
                    }
                }
                else
                {
                    if (_logManager.CheckAttackWolf(_target._index))
                    {
                        _target.SetDamage(_logManager._atk, true, false, null, 60.0f, false, false);
                    }
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.LOGSKILL_HIT);
                break;
        }
    }

    private void Update()
    {
        if(_isFalling)
        {
            _transform.Translate(-Vector3.up * Time.deltaTime * 10.0f, Space.World);
        }
    }
}
