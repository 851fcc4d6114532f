/*
 * Plays the arrow-volley skill: thirty arrows leave one start point in six volleys of five, each
 * flying a raised arc to a point scattered around its target, after which every wolf the stage
 * holds takes the skill's damage. Awake caches the targets, the start point and the animations
 * once, and Init then rolls new landing points and starts ShotProc. ShotProc launches Line1 to
 * Line6 0.1 s apart with one sound each; every LineN moves only arrows 5(N−1) to 5N−1 and writes
 * only its own _slow slot, so the six can run side by side. When ShotProc ends it hides the
 * arrows, clears _isUsing and reports SKILL_TYPE.ARROW through _endEvent to SkillManager.
 */
using UnityEngine;
using System.Collections;

public class Arrow : MonoBehaviour
{
    GameObject _arrowObject;
    WaitForSeconds _wait;
    
    /// <summary>
    /// True from Init until ShotProc has finished and the arrows are hidden.
    /// </summary>
    public bool _isUsing { get; private set; }
    Animation[] _ani;
    public Transform[] _arrow;
    public Transform[] _target;
    Vector3 _start;
    /// <summary>
    /// Per target: the arc's control point, the rolled landing point, and the landing point cached
    /// in Awake.
    /// </summary>
    Vector3[] _mid;
    Vector3[] _end;
    Vector3[] _originalEnd;
    Vector3 _zeroVector = Vector3.zero;
    private Vector3 _randomVector;
    /// <summary>
    /// Per-arrow spin multiplier, rolled in Init between 5 and 20.
    /// </summary>
    private float[] _randomSpeed;
    private Vector3 _tempPos;
    /// <summary>
    /// Current speed factor of each of the six volleys, one slot per LineN.
    /// </summary>
    private float[] _slow;
    public float _speed = 2.0f;
    public float _timeSpeed = 1.0f;
    public float _rotSpeed = 150f;
    public float _randomX = 3.0f;
    public float _randomZ = 3.0f;
    public float _midY = 20.0f;
    /// <summary>
    /// Share of flight progress at which a volley switches from easing down to _slowSpeed to easing
    /// up to _fastSpeed.
    /// </summary>
    public float _changeDirection = 0.5f;
    public float _slowSpeed = 0.5f;
    public float _fastSpeed = 1.5f;

    private float _atk;

    private AudioSource _audioSource;

    private event EndEvent _endEvent;

    void Awake()
    {
        _audioSource = this.transform.GetComponent<AudioSource>();

        // Subscribed once here and removed in OnDestroy; ShotProc invokes it when the volley ends.
        _endEvent += new EndEvent(SkillManager.Instance.EndEvent);

        _arrowObject = transform.FindChild("Arrows").gameObject;
        _mid = new Vector3[_target.Length];
        _end = new Vector3[_target.Length];
        _originalEnd = new Vector3[_target.Length];

        _randomSpeed = new float[_target.Length];

        // Target positions are read only here, so later moves of a target do not change where
        // arrows land.
        for (int i = 0; i < _target.Length; ++i)
        {
            _originalEnd[i] = _target[i].position;
        }

        _slow = new float[6];

        // Every arrow's flight begins at the first arrow's world position as it stood in Awake.
        _start = _arrow[0].position;

        _ani = new Animation[_arrow.Length];
        for (int i = 0; i < _arrow.Length; ++i)
        {
            _ani[i] = _arrow[i].GetComponent<Animation>();
        }
        _arrowObject.SetActive(false);
    }
    /// <summary>
    /// Arms one shot; the attack value is read now, so a later change in SkillManager only takes
    /// effect at the next Init.
    /// </summary>
    public void Init()
    {
        _isUsing = true;

        _atk = SkillManager.Instance.GetAtkValue(SKILL_TYPE.ARROW.ToInt());

        _arrowObject.SetActive(true);
        
        for (int i = 0; i < _arrow.Length; ++i)
        {
            // Returns each arrow to its parent's origin before the new flight.
            _arrow[i].localPosition = _zeroVector;
        }
        for (int i = 0; i < _target.Length; ++i)
        {
            // _randomVector.y is never set and stays zero, so the scatter lies only across x and
            // z, within ±_randomX and ±_randomZ.
            _randomVector.x = Random.Range(-_randomX, _randomX);
            _randomVector.z = Random.Range(-_randomZ, _randomZ);
            _randomSpeed[i] = Random.Range(5.0f, 20.0f);
            _end[i] = _originalEnd[i] + _randomVector;
            // The control point sits 40% of the way to the landing point, raised to _midY above
            // the start: start (0,0,0), end (10,0,0) and _midY 20 give mid (4,20,0).
            _mid[i] = _start + (_end[i] - _start) * 0.4f;
            _mid[i].y = _start.y + _midY;
        }
        // Each volley begins at full speed factor 1.
        for (int i = 0; i < _slow.Length; ++i)
        {
            _slow[i] = 1.0f;
        }
        StartCoroutine("ShotProc");
    }
    /// <summary>
    /// Builds the 0.1 s spacing here and launches the volleys in order; only Line6 is waited on
    /// before damage is dealt.
    /// </summary>
    IEnumerator ShotProc()
    {
        _wait = new WaitForSeconds(0.1f);
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_ARROW);
        StartCoroutine("Line1");
        yield return _wait;
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_ARROW);
        StartCoroutine("Line2");
        yield return _wait;
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_ARROW);
        StartCoroutine("Line3");
        yield return _wait;
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_ARROW);
        StartCoroutine("Line4");
        yield return _wait;
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_ARROW);
        StartCoroutine("Line5");
        yield return _wait;
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_ARROW);
        // Resumes once the sixth volley's flight loop has ended and its animations have started.
        yield return StartCoroutine("Line6");

        // Damage goes to every wolf in the stage's current set at this moment, not on arrow
        // contact.
        var it = StageManager.Instance._currentWolf.Values.GetEnumerator();

        while(it.MoveNext())
        {
            it.Current.SetDamage(_atk, true, false, null, 10, false, false);
        }

        // Keeps the arrows visible 2 s more before hiding them and signalling the end.
        _wait = new WaitForSeconds(2.0f);
        yield return _wait;
        _arrowObject.SetActive(false);

        _isUsing = false;
        _endEvent(SKILL_TYPE.ARROW);
    }
    /// <summary>
    /// Flies arrows 0–4 using _slow[0]; fs is flight progress from 0 to 1, advanced by scaled frame
    /// time, and the loop ends once it reaches 1.
    /// </summary>
    IEnumerator Line1()
    {
        Vector3 forward = Vector3.one;
        float deltaTime = 0.0f;
        float fs = 0.0f;
        float lerpFs = 0.0f;
        bool isChange = false;
        float rot = 0f;
        while (fs < 1 )
        {
            deltaTime = Time.deltaTime * _timeSpeed;
            for(int i = 0; i < 5; ++i)
            {
                // Two chained lerps make the arc: position = (1−fs)((1−fs)·start + fs·mid) +
                // fs·end, so with the points in Init's example, fs = 0.5 gives (6,5,0).
                _tempPos = Vector3.Lerp(_start, _mid[i], fs);
                _tempPos = Vector3.Lerp(_tempPos, _end[i], fs);
                // Faces the arrow along this frame's step; a zero step gives no direction, so the
                // facing is then left as it was.
                forward = (_tempPos - _arrow[i].position).normalized;
                if (forward != _zeroVector) _arrow[i].forward = forward;
                _arrow[i].position = _tempPos;
                // Rolls the arrow about its own length by the elapsed spin rot times its own
                // random speed.
                _arrow[i].Rotate(Vector3.forward * rot * _randomSpeed[i], Space.Self);
            }
            // Mathf.Lerp clamps its t, so each ease holds its end value once lerpFs passes 1.
            if(fs < _changeDirection)
            {
                _slow[0] = Mathf.Lerp(1.0f, _slowSpeed, lerpFs);
            }
            else
            {
                if(!isChange)
                {
                    isChange = true;
                    // lerpFs restarts once so that the speed-up ease begins from _slowSpeed.
                    lerpFs = 0.0f;
                }
                _slow[0] = Mathf.Lerp(_slowSpeed, _fastSpeed, lerpFs);
            }
            rot += deltaTime * _rotSpeed;
            // At 60 fps with the defaults (_timeSpeed 1, _speed 2) and factor 1, fs grows about
            // 0.033 per frame; lerpFs grows exactly twice as fast, so each ease reaches its end
            // after fs advances 0.5 within that phase.
            fs += deltaTime * _speed * _slow[0];
            lerpFs += deltaTime * _speed * _slow[0] * 2;
            yield return null;
        }
        // Plays each arrow's own animation once its flight loop ends.
        for (int i = 0; i < 5; ++i)
        {
            _ani[i].Play();
        }
    }
    /// <summary>
    /// Same flight as Line1 for arrows 5–9, using _slow[1].
    /// </summary>
    IEnumerator Line2()
    {
        Vector3 forward = Vector3.one;
        float deltaTime = 0.0f;
        float fs = 0.0f;
        float lerpFs = 0.0f;
        float rot = 0f;

        bool isChange = false;

        while (fs < 1)
        {
            deltaTime = Time.deltaTime * _timeSpeed;
            for (int i = 5; i < 10; ++i)
            {
                _tempPos = Vector3.Lerp(_start, _mid[i], fs);
                _tempPos = Vector3.Lerp(_tempPos, _end[i], fs);
                forward = (_tempPos - _arrow[i].position).normalized;
                if (forward != _zeroVector) _arrow[i].forward = forward;
                _arrow[i].position = _tempPos;
                _arrow[i].Rotate(Vector3.forward * rot * _randomSpeed[i], Space.Self);
            }
            if (fs < _changeDirection)
            {
                _slow[1] = Mathf.Lerp(1.0f, _slowSpeed, lerpFs);
            }
            else
            {
                if (!isChange)
                {
                    isChange = true;
                    lerpFs = 0.0f;
                }
                _slow[1] = Mathf.Lerp(_slowSpeed, _fastSpeed, lerpFs);
            }
            rot += deltaTime * _rotSpeed;
            fs += deltaTime * _speed * _slow[1];
            lerpFs += deltaTime * _speed * _slow[1] * 2;
            yield return null;
        }
        for (int i = 5; i < 10; ++i)
        {
            _ani[i].Play();
        }
    }
    /// <summary>
    /// Same flight as Line1 for arrows 10–14, using _slow[2].
    /// </summary>
    IEnumerator Line3()
    {
        Vector3 forward = Vector3.one;
        float deltaTime = 0.0f;
        float fs = 0.0f;
        float lerpFs = 0.0f;
        float rot = 0f;

        bool isChange = false;

        while (fs < 1)
        {
            deltaTime = Time.deltaTime * _timeSpeed;
            for (int i = 10; i < 15; ++i)
            {
                _tempPos = Vector3.Lerp(_start, _mid[i], fs);
                _tempPos = Vector3.Lerp(_tempPos, _end[i], fs);
                forward = (_tempPos - _arrow[i].position).normalized;
                if (forward != _zeroVector) _arrow[i].forward = forward;
                _arrow[i].position = _tempPos;
                _arrow[i].Rotate(Vector3.forward * rot * _randomSpeed[i], Space.Self);
            }
            if (fs < _changeDirection)
            {
                _slow[2] = Mathf.Lerp(1.0f, _slowSpeed, lerpFs);
            }
            else
            {
                if (!isChange)
                {
                    isChange = true;
                    lerpFs = 0.0f;
                }
                _slow[2] = Mathf.Lerp(_slowSpeed, _fastSpeed, lerpFs);
            }
            rot += deltaTime * _rotSpeed;
            fs += deltaTime * _speed * _slow[2];
            lerpFs += deltaTime * _speed * _slow[2] * 2;
            yield return null;
        }
        for (int i = 10; i < 15; ++i)
        {
            _ani[i].Play();
        }
    }
    /// <summary>
    /// Same flight as Line1 for arrows 15–19, using _slow[3].
    /// </summary>
    IEnumerator Line4()
    {
        Vector3 forward = Vector3.one;
        float deltaTime = 0.0f;
        float fs = 0.0f;
        float lerpFs = 0.0f;
        float rot = 0f;

        bool isChange = false;

        while (fs < 1)
        {
            deltaTime = Time.deltaTime * _timeSpeed;
            for (int i = 15; i < 20; ++i)
            {
                _tempPos = Vector3.Lerp(_start, _mid[i], fs);
                _tempPos = Vector3.Lerp(_tempPos, _end[i], fs);
                forward = (_tempPos - _arrow[i].position).normalized;
                if (forward != _zeroVector) _arrow[i].forward = forward;
                _arrow[i].position = _tempPos;
                _arrow[i].Rotate(Vector3.forward * rot * _randomSpeed[i], Space.Self);
            }
            if (fs < _changeDirection)
            {
                _slow[3] = Mathf.Lerp(1.0f, _slowSpeed, lerpFs);
            }
            else
            {
                if (!isChange)
                {
                    isChange = true;
                    lerpFs = 0.0f;
                }
                _slow[3] = Mathf.Lerp(_slowSpeed, _fastSpeed, lerpFs);
            }
            rot += deltaTime * _rotSpeed;
            fs += deltaTime * _speed * _slow[3];
            lerpFs += deltaTime * _speed * _slow[3] * 2;
            yield return null;
        }
        for (int i = 15; i < 20; ++i)
        {
            _ani[i].Play();
        }
    }
    /// <summary>
    /// Same flight as Line1 for arrows 20–24, using _slow[4].
    /// </summary>
    IEnumerator Line5()
    {
        Vector3 forward = Vector3.one;
        float deltaTime = 0.0f;
        float fs = 0.0f;
        float lerpFs = 0.0f;
        float rot = 0f;

        bool isChange = false;

        while (fs < 1)
        {
            deltaTime = Time.deltaTime * _timeSpeed;
            for (int i = 20; i < 25; ++i)
            {
                _tempPos = Vector3.Lerp(_start, _mid[i], fs);
                _tempPos = Vector3.Lerp(_tempPos, _end[i], fs);
                forward = (_tempPos - _arrow[i].position).normalized;
                if (forward != _zeroVector) _arrow[i].forward = forward;
                _arrow[i].position = _tempPos;
                _arrow[i].Rotate(Vector3.forward * rot * _randomSpeed[i], Space.Self);
            }
            if (fs < _changeDirection)
            {
                _slow[4] = Mathf.Lerp(1.0f, _slowSpeed, lerpFs);
            }
            else
            {
                if (!isChange)
                {
                    isChange = true;
                    lerpFs = 0.0f;
                }
                _slow[4] = Mathf.Lerp(_slowSpeed, _fastSpeed, lerpFs);
            }
            rot += deltaTime * _rotSpeed;
            fs += deltaTime * _speed * _slow[4];
            lerpFs += deltaTime * _speed * _slow[4] * 2;
            yield return null;
        }
        for (int i = 20; i < 25; ++i)
        {
            _ani[i].Play();
        }
    }
    /// <summary>
    /// Same flight as Line1 for arrows 25–29, using _slow[5]; this is the volley ShotProc waits on.
    /// </summary>
    IEnumerator Line6()
    {
        Vector3 forward = Vector3.one;
        float deltaTime = 0.0f;
        float fs = 0.0f;
        float lerpFs = 0.0f;
        float rot = 0f;

        bool isChange = false;

        while (fs < 1)
        {
            deltaTime = Time.deltaTime * _timeSpeed;
            for (int i = 25; i < 30; ++i)
            {
                _tempPos = Vector3.Lerp(_start, _mid[i], fs);
                _tempPos = Vector3.Lerp(_tempPos, _end[i], fs);
                forward = (_tempPos - _arrow[i].position).normalized;
                if (forward != _zeroVector) _arrow[i].forward = forward;
                _arrow[i].position = _tempPos;
                _arrow[i].Rotate(Vector3.forward * rot * _randomSpeed[i], Space.Self);
            }
            if (fs < _changeDirection)
            {
                _slow[5] = Mathf.Lerp(1.0f, _slowSpeed, lerpFs);
            }
            else
            {
                if (!isChange)
                {
                    isChange = true;
                    lerpFs = 0.0f;
                }
                _slow[5] = Mathf.Lerp(_slowSpeed, _fastSpeed, lerpFs);
            }
            rot += deltaTime * _rotSpeed;
            fs += deltaTime * _speed * _slow[5];
            lerpFs += deltaTime * _speed * _slow[5] * 2;
            yield return null;
        }
        for (int i = 25; i < 30; ++i)
        {
            _ani[i].Play();
        }
    }
    void OnDestroy()
    {
        // A new delegate for the same method and target equals the one added in Awake, so this
        // removes that subscription.
        _endEvent -= new EndEvent(SkillManager.Instance.EndEvent);
    }
}
