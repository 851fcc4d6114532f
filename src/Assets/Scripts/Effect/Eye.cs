/*
 * Drives a pooled eye pickup that spins, bounces three times, flies with growing speed to a fixed
 * end point, plays a sound and then returns to its pool. SetPosition and ObjectOff raise and lower
 * StageManager._remainEyeProc, so the counter tracks eyes still in flight. ObjectOn starts two
 * coroutines: RotProc spins the eye while _isRot is true, and FlyingProc runs the whole flight and
 * ends by calling ObjectOff.
 */
using UnityEngine;
using System.Collections;

using DarkTonic.MasterAudio;

public class Eye : CObject
{
    private bool _isRot;

    /// <summary>
    /// Each bounce takes about 1 / 2 = 0.5 seconds.
    /// </summary>
    private float _springSpeed = 2;
    private float _speed = 8;
    private float _addSpeed = 5;

    private Vector3 _endPos;

    private Vector3 _springStartPos;
    private Vector3 _springMidPos;
    private Vector3 _springEndPos;
    private Vector3 _temp;
    private Vector3 _direction;

    private float _x;
    private float _z;
    private float _deltaTime;

    private AudioSource    _audioSource;

    private WaitForSeconds _wait = new WaitForSeconds(0.2f);
    private WaitForSeconds _waitTrail = new WaitForSeconds(0.5f);

    public Renderer _renderer;
    public TrailRenderer _trail;

    public Eye()
    {

    }

    public override void Awake()
    {
        base.Awake();

        // The end point is read once here, so a later change to _eyeEndPos is not picked up by
        // this instance.
        _endPos = SingletonMonoBehaviour<StageManager>.Instance._eyeEndPos;
        _audioSource = _transform.GetComponent<AudioSource>();
    }

    public override void SetPosition(Vector3 Position , float length = 0)
    {
        SingletonMonoBehaviour<StageManager>.Instance._remainEyeProc++;
        // Speeds are reset on each spawn; the field initial values apply only before the first
        // SetPosition.
        _speed = 5;
        _addSpeed = 5;
        _transform.rotation = Quaternion.identity;
        Position.y = 0.5f;
        _transform.position = Position;

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _renderer.enabled = true;
        _gameobject.SetActive(true);

        _isRot = true;

        StartCoroutine("RotProc");
        StartCoroutine("FlyingProc");
    }

    IEnumerator RotProc()
    {

        while (_isRot)
        {
            // Spins at 180 degrees per second around the eye's own up axis.
            _transform.Rotate(_transform.up * 180 * Time.deltaTime, Space.World);
            yield return null;
        }
    }

    IEnumerator FlyingProc()
    {
        float fs = 0;

        float value = 1;
        float yValue = 6;

        // Random.Range with int bounds excludes the maximum, so this is a coin flip; x gets a
        // random sign and a size between 0.5 and 1.
        if (Random.Range(0, 2) % 2 == 0)
        {
            _x = Random.Range(-value, -value * 0.5f);
        }
        else
        {
            _x = Random.Range(+value * 0.5f, +value);
        }

        if (Random.Range(0, 2) % 2 == 0)
        {
            _z = Random.Range(-value, -value * 0.5f);
        }
        else
        {
            _z = Random.Range(+value * 0.5f, +value);
        }

        // Three hops, each starting from the current position. With _x = 0.8 the horizontal travel
        // per hop is 1.6, 0.64 and 0.256, and the peak height limit falls from 6 to 3 to 1.5.
        for (int i = 0; i < 3; i++)
        {
            fs = 0;

            _springMidPos = _springEndPos = _springStartPos = _transform.localPosition;

            _springMidPos.x += _x;
            _springMidPos.z += _z;
            _springEndPos.x += (_x * 2);
            _springEndPos.z += (_z * 2);

            _springMidPos.y += Random.Range(yValue * 0.5f, yValue);

            _x *= 0.4f;
            _z *= 0.4f;

            while (fs < 1f)
            {
                fs += Time.deltaTime * _springSpeed;
                _temp = Vector3.Lerp(_springStartPos, _springMidPos, fs);
                // Lerping between two lerps traces a quadratic Bezier curve through the raised
                // middle point.
                _transform.localPosition = Vector3.Lerp(_temp, _springEndPos, fs);

                yield return null;
            }

            // Snaps to the end point, since fs can pass 1 on the last frame.
            _transform.localPosition = _springEndPos;

            yValue *= 0.5f;
        }

        // The direction is taken once, so the flight is a straight line, not homing.
        _direction = (_endPos - _transform.position).normalized;

        yield return _wait;
        // Clearing the trail before enabling it stops a streak from appearing along the bounce
        // path.
        _trail.Clear();
        _trail.enabled = true;

        bool isCheck = true;

        // The loop stops within about 2.24 units of the end point (squared distance 5), or after
        // the frame in which the eye passes below the end point's z.
        while (isCheck && (_endPos - _transform.position).sqrMagnitude > 5f)
        {
            if (_transform.position.z < _endPos.z)
            {
                isCheck = false;
            }

            _deltaTime = Time.deltaTime;

            _transform.Translate(_direction * _speed * _deltaTime, Space.World);
            // Each moving frame multiplies the acceleration by 1.1 and adds it to the speed until
            // the speed reaches 50. With a frame time of 0.02 the first frame gives 5.5 and 5.11.
            // Frames with zero delta time are skipped.
            if (_speed < 50 && _deltaTime > 0)
            {
                _addSpeed *= 1.1f;
                _speed += (_deltaTime * _addSpeed);
            }

            yield return null;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.GET_EYE);
        // Clearing the flag ends RotProc on its next frame.
        _isRot = false;
        _renderer.enabled = false;
        SingletonMonoBehaviour<StageManager>.Instance.SetCombo(false);

        // The trail stays on for half a second after the eye is hidden, so its tail can fade.
        yield return _waitTrail;

        _trail.enabled = false;

        // The eye stays out of the pool until the pickup sound on its own AudioSource ends.
        while (_audioSource.isPlaying)
        {
            yield return null;
        }
        ObjectOff();
    }

    public override void ObjectOff()
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.EYE, this);
        SingletonMonoBehaviour<StageManager>.Instance._remainEyeProc--;
    }
}
