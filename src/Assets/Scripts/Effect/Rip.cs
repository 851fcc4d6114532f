/*
 * Shows a grave marker at a world position: it plays a sound and the "ripOn" animation, and on
 * ObjectOff plays "ripDown" before returning to the RIP pool. The animation is on a child named
 * "obj", and the sound plays through this object's AudioSource.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
public class Rip : CObject {

    private Animation _animation;
    private static string[] _aniName = { "ripOn", "ripDown" };

    private AudioSource    _audioSource;

    public Rip()
    {

    }

    public override void Awake() {
        base.Awake();
        _animation = _transform.FindChild("obj").GetComponent<Animation>();
        _audioSource = _transform.GetComponent<AudioSource>();
    }

    public override void  SetPosition(Vector3 Position, float length = 0)
    {
        _transform.position = Position;

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        // The sound starts each time the marker is shown, before the rising animation.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SOLDIERGRAVE);
        _animation.Play(_aniName[0]);
    }

    public override void ObjectOff()
    {
        // The caller does not wait; pooling is deferred until the lowering clip ends.
        StartCoroutine("ObjectOffProc");
    }

    IEnumerator ObjectOffProc()
    {
        // Starting this clip replaces "ripOn" even if it is still playing.
        _animation.Play(_aniName[1]);

        while (_animation.isPlaying)
        {
            yield return null;
        }

        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.RIP, this);
    }
}
