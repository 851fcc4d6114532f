/*
 * Places a particle effect at a world position and plays it until a caller invokes ObjectOff,
 * which stops it and returns it to the HELICOPTER pool.
 */
using UnityEngine;

public class HeliCopterEffect : CObject {

    private ParticleSystem _particle;

    public HeliCopterEffect()
    {

    }

    public override void Awake() 
    {
        base.Awake();
        // The ParticleSystem must be on this same GameObject.
        _particle = _gameobject.GetComponent<ParticleSystem>();
    }

    public override void SetPosition(Vector3 Position, float length = 0)
    {
        // Only the position is set; the rotation and the length argument are left as they are.
        _transform.position = Position;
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
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.HELICOPTER, this);
    }
}
