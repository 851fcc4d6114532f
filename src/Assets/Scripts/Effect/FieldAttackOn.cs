/*
 * Plays a one-shot field attack particle effect at a world position. It waits until the system
 * finishes, then stops it and returns it to the FIELD_ATTACK_EFFECT_ON pool. The length argument
 * of SetPosition is ignored.
 */
using UnityEngine;
using System.Collections;

public class FieldAttackOn : CObject
{
    public ParticleSystem _particle;

    public FieldAttackOn()
    {

    }

    public override void Awake()
    {
        base.Awake();
    }


    public override void SetPosition(Vector3 Position, float length = 0)
    {
        _transform.position = Position;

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
        // Polls once per frame; pooling happens only after the last particle has died.
        while (_particle.isPlaying)
        {
            yield return null;;
        }
        ObjectOff();
    }

    public override void ObjectOff()
    {
        _particle.Stop();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.FIELD_ATTACK_EFFECT_ON, this);
    }
}
