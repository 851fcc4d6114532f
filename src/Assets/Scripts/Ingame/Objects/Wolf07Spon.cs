/*
 * Plays a one-shot spawn particle effect, offset above and in front of a given point and sized by
 * the length argument. Once the system stops playing, it is stopped and returned to the
 * WOLF07_SPON pool.
 */
using UnityEngine;
using System.Collections;

public class Wolf07Spon : CObject
{
    private ParticleSystem _particle;
    /// <summary>
    /// A handle to the system's main module, cached so SetPosition can change the start size.
    /// </summary>
    private ParticleSystem.MainModule _main;

    public Wolf07Spon()
    {

    }

    public override void Awake()
    {
        base.Awake();

        _particle = _transform.GetComponent<ParticleSystem>();
        _main = _particle.main;
    }

    /// <summary>
    /// Here length is the particle start size, and it defaults to 1.
    /// </summary>
    public override void SetPosition(Vector3 Position, float length = 1)
    {
        _transform.position = Position;

        // The offset of +3 in y and -2 in z is applied in parent space; with no parent it equals a
        // world offset, so (0,0,5) becomes (0,3,3).
        Position = _transform.localPosition;
        Position.y += 3;
        Position.z -= 2;

        _transform.localPosition = Position;
        // Only particles emitted after this call use the new size.
        _main.startSize = new ParticleSystem.MinMaxCurve(length);

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        StartCoroutine("DelayOff");
    }

    IEnumerator DelayOff()
    {
        _particle.Play();
        // Polls every frame until all particles are gone.
        while (_particle.isPlaying)
        {
            yield return null;;
        }
        _particle.Stop();
        ObjectOff();
    }

    public override void ObjectOff()
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.WOLF07_SPON, this);
    }
}
