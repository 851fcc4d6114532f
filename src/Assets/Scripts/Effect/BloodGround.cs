/*
 * Plays a pooled ground particle effect at a requested spot and returns itself to the ObjectPool
 * once the effect has finished. SetPosition drives the whole cycle. It drops the point to ground
 * height, applies the inspector rotation and calls ObjectOn to show and play the particle;
 * ObjectOn also picks a random texture for the BLOODGROUND pool. SetPosition then starts OffDelay,
 * which waits and calls ObjectOff to stop the particle and return the object under _poolName.
 */
using UnityEngine;
using System.Collections;

public class BloodGround : CObject
{

    public POOL_NAME _poolName;
    public Vector3 _localRotation;

    private ParticleSystem _particle = null;
    private Material _particleMatrial = null;

    public override void Awake()
    {
        base.Awake();
        _particle = _transform.GetComponent<ParticleSystem>();
        // Renderer.material gives this renderer its own material instance, so the texture swap in
        // ObjectOn changes only this copy.
        _particleMatrial = _particle.GetComponent<Renderer>().material;
    }

    //=========================================================================================
    // 객체 활성화
    /// <summary>
    /// 객체 활성화
    /// </summary>
    //=========================================================================================
    public override void ObjectOn()
    {
        // 바닥 피 텍스처 무작위 선택
        if (_poolName == POOL_NAME.BLOODGROUND)
        {
            Texture[] textures = SingletonMonoBehaviour<ObjectPool>.Instance._bloodGroundTextures;
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length-1 can be picked; an empty array makes the indexing throw.
            _particleMatrial.mainTexture = textures[Random.Range(0, textures.Length)];
        }

        _gameobject.SetActive(true);
        _particle.Play();
    }

    public override void SetPosition(Transform _parent) { SetPosition(_parent.position); }

    //=========================================================================================
    // 포지션 설정
    /// <summary>
    /// 포지션 설정
    /// </summary>
    //=========================================================================================
    public override void SetPosition(Vector3 position, float length = 0.0f)
    {
        position.y = 0.0f;
        _transform.position = position;
        _transform.localRotation = Quaternion.Euler(_localRotation);
        ObjectOn();
        // Lifetime is the constant start delay plus the system duration; a 0.5 s delay and a 2 s
        // duration return the object after 2.5 s.
        StartCoroutine(OffDelay(_particle.main.startDelay.constant + _particle.main.duration));
    }

    //=========================================================================================
    // 비활성화 처리 지연
    /// <summary>
    /// 비활성화 처리 지연
    /// </summary>
    //=========================================================================================
    private IEnumerator OffDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ObjectOff();
    }

    //=========================================================================================
    // 하나의 객체 비활성화 처리
    /// <summary>
    /// 하나의 객체 비활성화 처리
    /// </summary>
    //=========================================================================================
    public override void ObjectOff()
    {
        _particle.Stop();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }
}
