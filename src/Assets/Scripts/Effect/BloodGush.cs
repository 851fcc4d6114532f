/*
 * Spawns a pooled blood particle burst just above a parent transform and keeps it attached to that
 * parent. SetPosition places, parents and rotates the object, then ObjectOn starts the particle
 * system. It keeps playing until some caller invokes ObjectOff, which stops the particles,
 * detaches the object and hands it back to the BLOODGUSH pool.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class BloodGush : CObject {

    private Vector3 _position;
    private ParticleSystem _particle;

    /// <summary>
    /// Euler angles in degrees, applied as a rotation relative to the parent after parenting.
    /// </summary>
    public Vector3 _localRotation;

    public BloodGush()
    {

    }

    public override void Awake()
    {
        base.Awake();
        // Cached here so that ObjectOn and ObjectOff can play and stop it; the same GameObject
        // must carry a ParticleSystem.
        _particle = _transform.GetComponent<ParticleSystem>();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        _particle.Play();
    }

    public override void SetPosition(Transform _parent)
    {
        _position = _parent.position;

        // Lifts the spawn point 0.6 units above the parent's origin; a parent at y = 1 puts the
        // effect at y = 1.6.
        _position.y += (0.6f);
        _transform.parent = _parent;
        // Parenting happens first so that this rotation is relative to the parent; the world
        // position is then written after parenting, so the effect stays at the raised point.
        _transform.localRotation = Quaternion.Euler(_localRotation);

        _transform.position = _position;

        ObjectOn();
    }

    IEnumerator OffDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ObjectOff();
    }

    public override void ObjectOff()
    {
        _particle.Stop();
        // Detaching before pooling keeps the pooled instance from following the old parent or
        // being destroyed along with it.
        _transform.parent = null;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.BLOODGUSH, this);
    }
}
