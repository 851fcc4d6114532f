using UnityEngine;

// The legacy Animation on this object, timed on the real-time clock (it plays on while the game is paused, as the
// tutorials need at timeScale 0), with _isPlaying for the tutorials' wait loops.
public class AnimationExtention : MonoBehaviour
{
    private AnimationState _state;
    private float _startTime;

    /// <summary>
    /// True only from Play until the clip's length has passed in real time; false before any Play
    /// and after Stop.
    /// </summary>
    public bool _isPlaying { get { return null != _state && Time.realtimeSinceStartup - _startTime < _state.length; } }

    public void Play(string clipName = null)
    {
        Animation ani = GetComponent<Animation>();
        // A null clipName plays the component's default clip.
        _state = ani[null == clipName ? ani.clip.name : clipName];
        _startTime = Time.realtimeSinceStartup;
        ani.Play(_state.name);
    }

    // The legacy Animation runs on scaled time: sample the clip at the real time played, so it moves at timeScale 0 too.
    void Update()
    {
        if (_isPlaying)
        {
            _state.time = Time.realtimeSinceStartup - _startTime;
            GetComponent<Animation>().Sample();
        }
    }

    public void Stop()
    {
        // Clearing _state makes _isPlaying false and halts the manual sampling in Update.
        _state = null;
        GetComponent<Animation>().Stop();
    }
}
