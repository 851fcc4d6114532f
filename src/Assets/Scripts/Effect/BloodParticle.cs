/*
 * Shows a pooled blood particle effect, either attached to a parent or left in world space, and
 * returns it to its configurable pool. The overloads of SetPosition all end in the full version,
 * which places and rotates the transform and starts playback. It then schedules ObjectOff after a
 * delay, which defaults to the particle system's own length.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class BloodParticle : CObject
{

    /// <summary>
    /// Default local offset from the parent, used when no world point is given.
    /// </summary>
    public Vector3 _localPosition;
    public Vector3 _localRotation;

    public POOL_NAME _poolName;

    private ParticleSystem _particle;

    public BloodParticle()
    {

    }

    public override void Awake()
    {
        base.Awake();

        _particle = _transform.GetComponent<ParticleSystem>();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        _particle.Play();
    }

    public override void SetPosition(Transform _parent) { SetPosition(_parent, 0f, false); }
    public override void SetPosition(Transform _parent, float offDelay) { SetPosition(_parent, offDelay, false); }

    public override void SetPosition(Transform _parent, float offDelay = 0, bool _isParent = false, Vector3? point = null, Vector3? customLocalPos = null, Vector3? customLocalRot = null)
    {
        // The base call receives only the parent and the delay; the caller's parenting flag and
        // custom values are applied below.
        base.SetPosition(_parent, offDelay, false, null, null, null);

        _transform.localRotation = Quaternion.Euler(_localRotation);

        if (point == null)
        {
            // When no world point is given, the inspector offset is used; customLocalPos, if
            // supplied, overrides either choice.
            _transform.localPosition = _localPosition;
        }
        else
        {
            _transform.position = point.Value;
        }

        if (customLocalPos != null)
        {
            _transform.localPosition = customLocalPos.Value;
        }

        if (_isParent == false)
        {
            // Unless _isParent is true, the effect is detached and stays at its current world
            // placement, so the later custom rotation is then relative to the world.
            _transform.parent = null;
        }

        if (customLocalRot != null)
        {
            _transform.localRotation = Quaternion.Euler(customLocalRot.Value);
        }

        ObjectOn();

        if (offDelay == 0)
        {
            // A delay of 0 means one full run of the system; startDelay 0.5 and duration 2 give
            // 2.5 seconds.
            offDelay = _particle.startDelay + _particle.duration;
        }

        // A negative delay schedules nothing, so the effect stays until some caller invokes
        // ObjectOff.
        if (offDelay >= 0)
        {
            StartCoroutine(OffDelay(offDelay));
        }
    }

    IEnumerator OffDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ObjectOff();
    }

    public override void ObjectOff()
    {
        _particle.Stop();
        _transform.parent = null;
        // Returns to the pool picked in the inspector, so one script can serve several blood
        // prefabs.
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);

    }
}
