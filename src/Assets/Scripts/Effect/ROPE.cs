/*
 * Shows a rope at a world position with a "down" animation, and on ObjectOff plays an "up"
 * animation before returning it to the ROPE pool. The Animation lives on a child named "rope".
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
public class ROPE : CObject {

    private Animation _animation;
    private static string[] _aniName = { "down", "up" };

    public ROPE()
    {

    }

    public override void Awake()
    {
        base.Awake();
        _animation = _transform.FindChild("rope").GetComponent<Animation>();
    }

    public override void  SetPosition(Vector3 Position, float length = 0)
    {
        _transform.position = Position;

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        _animation.Play(_aniName[0]);


    }

    public override void ObjectOff()
    {
        // ObjectOff returns at once; the rope stays visible and reaches the pool only when OffProc
        // finishes.
        StartCoroutine("OffProc");
    }

    IEnumerator OffProc()
    {
        if (_animation.isPlaying)
        {
            // Stops any "down" animation that is still running, so the "up" clip starts cleanly.
            _animation.Stop();
        }

        // Waits one frame after stopping before starting the next clip.
        yield return null;

        _animation.Play(_aniName[1]);

        // Returns to the pool only after the "up" clip has finished.
        while (_animation.isPlaying)
        {
            yield return null;
        }

        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.ROPE, this);
    }
}
