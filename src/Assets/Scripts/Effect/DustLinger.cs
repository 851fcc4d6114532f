/*
 * Attaches a pooled dust effect to a target, tints every particle system in it with one colour,
 * and plays it. ObjectOff detaches the effect at its last world position and waits about a second
 * before returning it to the DUSTLINGER pool.
 */
using UnityEngine;
using System.Collections;

public class DustLinger : CObject
{
    private ParticleSystem _particle;
    /// <summary>
    /// Main modules of the root system and of every descendant system, including inactive ones.
    /// </summary>
    private ParticleSystem.MainModule[] _modules;

    public DustLinger()
    {

    }
    public override void Awake()
    {
        base.Awake();
        _particle = _transform.GetComponent<ParticleSystem>();

        ParticleSystem[] particles = _particle.GetComponentsInChildren<ParticleSystem>(true);
        _modules = new ParticleSystem.MainModule[particles.Length];
        for (int i = 0; i < particles.Length; i++)
        {
            // A MainModule is a handle to its system, so setting startColor on the stored copy
            // later still changes that system.
            _modules[i] = particles[i].main;
        }
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        _particle.Play();
    }

    public override void InitBossProjectileEffect(Transform target, Color color)
    {
        _transform.parent = target;
        _transform.localPosition = Vector3.zero;

        for (int i = 0; i < _modules.Length; i++)
        {
            // Only particles emitted after this call take the new colour.
            _modules[i].startColor = new ParticleSystem.MinMaxGradient(color);
        }

        ObjectOn();

    }

    public override void ObjectOff()
    {
        _transform.parent = null;
        StartCoroutine("DealyOff");
    }

    IEnumerator DealyOff()
    {
        // Counts real frame time until at least one second has passed; a frame time of 0.4 gives
        // three frames, the last reaching 1.2.
        float fs = 0;
        while (fs < 1)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.DUSTLINGER, this);
    }
}
