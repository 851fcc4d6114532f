/*
 * Plays a looping shield particle effect that follows a target's position every frame. ObjectOff
 * stops it, clears the target and returns it to the FIELD_SHIELD_EFFECT_ON pool.
 */
using UnityEngine;

public class FieldShieldOn : CObject {

    public ParticleSystem _particle;
    private Transform _target;

    public FieldShieldOn()
    {

    }

    public override void Awake() 
    {
        base.Awake();
    }

    public override void InitFieldShieldOn(Transform target)
    {
        _target = target;

        ObjectOn();
    }

    void LateUpdate()
    {
        // Updated after the target has moved this frame; only position is copied.
        if (null != _target)
        {
            _transform.position = _target.position;
        }
    }
    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        _particle.Play();
    }

    public override void ObjectOff()
    {
        _particle.Stop();
        // Dropping the target keeps the pooled instance from moving with it.
        _target = null;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.FIELD_SHIELD_EFFECT_ON, this);
    }
}
