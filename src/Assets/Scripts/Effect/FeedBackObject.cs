/*
 * A pooled hit-feedback effect. SetPosition places and parents it, and ObjectOn restarts its scale
 * and alpha tweens from the start and shows it. After 0.2 seconds of unscaled time it detaches and
 * returns itself to the FEEDBACK pool.
 */
using UnityEngine;
using System.Collections;

public class FeedBackObject : CObject
{
    public TweenAlpha _tweenAlpha;
    public TweenScale _tweenScale;

    public override void Awake()
    {
        base.Awake();
    }

    public override void ObjectOn()
    {
        // The tweens are rewound before the object is activated, so a reused instance starts from
        // its first frame instead of its last state.
        _tweenScale.ResetToBeginning();
        _tweenAlpha.ResetToBeginning();
        _gameobject.SetActive(true);
        _tweenScale.PlayForward();
        _tweenAlpha.PlayForward();
        // Started by name. The wait uses unscaled time, so the effect still ends while
        // Time.timeScale is 0.
        StartCoroutine("DealyOff");
    }

    private IEnumerator DealyOff()
    {
        float fs = 0;
        while (fs < 0.2f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        ObjectOff();
    }

    public override void ObjectOff()
    {
        // Detached before it goes back to the pool, so the pooled object no longer follows, or is
        // destroyed with, its last parent.
        _transform.parent = null;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.FEEDBACK, this);
    }

    public override void SetPosition(Vector3 position, Transform parent)
    {
        _transform.position = position;
        _transform.parent = parent;
        ObjectOn();
    }
}
