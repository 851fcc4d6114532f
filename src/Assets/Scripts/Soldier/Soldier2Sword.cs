/*
 * Pooled sword projectile with the same life cycle as the stick: it flies straight at height 1
 * toward the target wolf, then plays the sound, deals damage, stays hidden for half a second and
 * goes back to the pool.
 */
using UnityEngine;
using System.Collections;

public class Soldier2Sword : CObject
{
    CWolf _target;
    float _atk;
    Vector3 _forward;
	AudioSource _audioSource;
	public Renderer _renderer;

	public Soldier2Sword(){}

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
        // The target point is read once, so the sword flies to where the wolf stood at launch, but
        // the damage still goes to that wolf.
        Vector3 end = _target._transform.position;
        end.y = 1f;
		while (fs < 1f) {
            fs += Time.deltaTime * 1.5f;
            _transform.position = Vector3.Lerp(start, end, fs);

			// Spins about world Y at 1250 degrees per second, whatever the frame rate.
			_transform.Rotate (0, 1250f * Time.deltaTime, 0, Space.World);

            yield return null;
        }

		//사운드 재생.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SOLDIERATK);

		// Damage is _atk times two StageManager multipliers; for example, 20 × 0.5 × 1.2 = 12.
		_target.SetDamage(_atk * SingletonMonoBehaviour<StageManager>.Instance._soldierAttackPercent * SingletonMonoBehaviour<StageManager>.Instance._attackIncrease, false, false);

        _renderer.enabled = false;
        fs = 0f;
        while (fs < 0.5f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

		ObjectOff ();
    }

	public override void ObjectOff ()
	{
		SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.SOLDIER02_SWORD, this);
    }
}
