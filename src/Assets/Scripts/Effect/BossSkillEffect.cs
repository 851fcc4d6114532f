/*
 * Plays a boss skill particle effect that tracks a target's position every frame. It returns to
 * its pool either when a caller invokes ObjectOff or, if it was created with auto-off, when the
 * particle system stops playing.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class BossSkillEffect : CObject
{

    private Transform _target;
    private ParticleSystem _particle;
    public POOL_NAME _poolName;
    public BossSkillEffect()
    {

    }
    public override void Awake()
    {
        base.Awake();

        _particle = _transform.GetComponent<ParticleSystem>();
    }

    public override void InitBossSkill(Transform target, bool isAutoOff)
    {
        // This must be set before ObjectOn, because ObjectOn reads it to decide whether to start
        // AutoOff.
        _isAutoOff = isAutoOff;
        _target = target;

        ObjectOn();
    }

    bool _isAutoOff;

    /// <summary>
    /// LateUpdate runs after the target has moved this frame, so the effect snaps to the target's
    /// final position. It follows position only, not rotation.
    /// </summary>
    void LateUpdate()
    {
        if(null != _target)
        { 
            _transform.position = _target.position;
        }
    }
    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        _particle.Play();
        if (_isAutoOff)
        {
            StartCoroutine("AutoOff");
        }
    }

    IEnumerator AutoOff()
    {
        // Polls once per frame until every particle has finished.
        while (_particle.isPlaying)
        {
            yield return null;
        }
        ObjectOff();
    }

    public override void ObjectOff()
    {
        // Clearing the target stops LateUpdate from moving the effect while it sits in the pool.
        _target = null;
        _particle.Stop();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }
}
