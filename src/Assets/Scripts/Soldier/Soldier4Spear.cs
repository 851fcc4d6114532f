/*
 * Pooled spear projectile that follows the same raised arc as the arrow and points itself along
 * each frame's step. It then plays the attack sound, damages the wolf captured at launch, hides
 * its renderer, waits half a second and goes back to the pool.
 */
using UnityEngine;
using System.Collections;

public class Soldier4Spear : CObject
{
    CWolf _target;
    float _atk;
    Vector3 _forward;

	AudioSource _audioSource;
	public Renderer _renderer;

	public Soldier4Spear(){}

	public override void Awake ()
	{
		base.Awake ();

		_audioSource = _transform.GetComponent<AudioSource> ();
	}

    public void Init(float atk, CWolf target, Vector3 position)
    {
        _transform.position = position;
        _target = target;
        _atk = atk;
        ObjectOn();
    }

	public override void ObjectOn ()
	{
		_gameobject.SetActive (true);

		StartCoroutine ("MovePorc");
	}

    IEnumerator MovePorc()
    {
		_renderer.enabled = true;

        float fs = 0f;
        Vector3 start = _transform.position;
        start.y = 1f;
        Vector3 end = _target._transform.position;
        end.y = 1f;
        // Halfway point between start and end, raised to y 10 to bend the path upward.
        Vector3 mid = start + (end - start) * 0.5f;
        mid.y = 10f;
		while (fs < 1f) {
            fs += Time.deltaTime * 1.5f;
            Vector3 temp = Vector3.Lerp(start, mid, fs);
            // At fs 0.25 the height is 1 + 9·0.25 − 9·0.0625 ≈ 2.69; at fs 1 it is back to the end
            // height of 1.
            temp = Vector3.Lerp(temp, end, fs);
            _forward = (temp - _transform.position).normalized;
            // A zero step, for example on a frame where the position does not change, leaves the
            // last facing in place.
            if (_forward != Vector3.zero)
            {
                _transform.forward = _forward;
            }
            _transform.position = temp;
            yield return null;
        }

		//사운드 재생.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SOLDIERATK);

        _target.SetDamage(_atk * SingletonMonoBehaviour<StageManager>.Instance._soldierAttackPercent * SingletonMonoBehaviour<StageManager>.Instance._attackIncrease, false, false);

        _renderer.enabled = false;
        fs = 0f;
        while (fs < 0.5f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

		// The object is handed back to the pool only after the damage and the half-second wait are
		// done.
		ObjectOff ();
    }

	public override void ObjectOff ()
	{
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.SOLDIER04_SPEAR, this);
    }
}
