/*
 * Plays a one-shot dust particle effect 0.1 units above a given point, then returns it to the
 * WOLFDUST pool once the system has finished playing.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
public class WolfDust : CObject {

    private ParticleSystem _particle;

    public WolfDust()
    {

    }

    public override void Awake()
    {
        base.Awake();

        _particle = _transform.GetComponent<ParticleSystem>();
    }

    public override void SetPosition(Vector3 Position, float length = 0)
    {
        // The small lift is added to the caller's height rather than replacing it; y = 0 becomes
        // 0.1.
        Position.y += 0.1f;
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
        // Polls once per frame; ObjectOff runs only after the last particle has ended.
        while (_particle.isPlaying)
        {
            yield return null;;
        }
        ObjectOff();
    }

    public override void ObjectOff()
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.WOLFDUST, this);
    }
}
