/*
 * Plays a one-shot ground dust particle effect at a given point and returns it to its
 * inspector-chosen pool once every particle has finished.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class DustGround : CObject
{
    private ParticleSystem _particle;

    public POOL_NAME _poolName;

    public DustGround()
    {

    }

    public override void Awake()
    {
        base.Awake();
        _particle = _transform.GetComponent<ParticleSystem>();
    }

    public void Init(Vector3 position)
    {
        // The height is always forced to 0.2, whatever y the caller passes.
        position.y = 0.2f;
        _transform.position = position;
        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        StartCoroutine(OffProc());
    }

    IEnumerator OffProc()
    {
        _particle.Play();

        // Waits frame by frame until the system, including any particles still alive, stops
        // playing.
        while (_particle.isPlaying)
        {
            yield return null;;
        }
        ObjectOff();
    }
    public override void ObjectOff() 
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }
}
