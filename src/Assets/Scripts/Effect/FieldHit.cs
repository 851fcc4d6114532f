/*
 * Plays a one-shot hit particle effect at ground height, tinted with a caller-supplied colour, and
 * returns it to the FIELD_HIT pool once playback ends. Awake caches the main modules that Init
 * later recolours.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class FieldHit : CObject
{
    private ParticleSystem _particle;
    private ParticleSystem.MainModule[] _module;
    public FieldHit()
    {

    }

    public override void Awake()
    {
        base.Awake();
        _particle = _transform.GetComponent<ParticleSystem>();
        // One slot for the root system plus one for each direct child; deeper descendants are not
        // included.
        _module = new ParticleSystem.MainModule[1 + _transform.childCount];
        _module[0] = _particle.main;
        for (int i = 0; i < _transform.childCount; i++)
        {
            // Every direct child must carry a ParticleSystem, or this lookup fails.
            _module[i + 1] = _transform.GetChild(i).GetComponent<ParticleSystem>().main;
        }
    }

    public void Init(Vector3 position , Color color)
    {
        // The height is always forced to 0.2.
        position.y = 0.2f;
        _transform.position = position;
        for(int i = 0; i < _module.Length; i ++)
        {
            // A MainModule handles its system, so writing through the cached copy recolours the
            // live system.
            _module[i].startColor = new ParticleSystem.MinMaxGradient(color);
        }
        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        StartCoroutine("OffProc");
    }

    IEnumerator OffProc()
    {
        _particle.Play();

        // Pooling waits until the root system and all its live particles are done.
        while (_particle.isPlaying)
        {
            yield return null; ;
        }
        ObjectOff();
    }
    public override void ObjectOff()
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.FIELD_HIT, this);
    }
}
