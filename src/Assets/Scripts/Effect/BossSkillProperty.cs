/*
 * Attaches a looping boss skill particle effect at a parent's origin with no local rotation, and
 * plays it until some caller invokes ObjectOff. ObjectOff then stops the particles, detaches the
 * effect and returns it to the pool set in the inspector.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BossSkillProperty : CObject
{

    private ParticleSystem _particle;
    public POOL_NAME _poolName;
    public BossSkillProperty()
    {

    }
    public override void Awake()
    {
        base.Awake();

        _particle = _transform.GetComponent<ParticleSystem>();
    }

    public override void SetPosition(Transform _parent)
    {
        // Both the local position and the local rotation are reset, so earlier use of the pooled
        // instance does not carry over.
        _transform.parent = _parent;
        _transform.localPosition = Vector3.zero;
        _transform.localRotation = Quaternion.identity;

        ObjectOn();
    }
    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        _particle.Play();
    }

    public override void ObjectOff()
    {
        _particle.Stop();
        _transform.parent = null;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }
}
