using UnityEngine;

// The legacy Animation on this object, with _isPlaying for the tutorials' wait loops.
public class AnimationExtention : MonoBehaviour
{
    public bool _isPlaying { get { return GetComponent<Animation>().isPlaying; } }

    public void Play(string clipName = null)
    {
        if (null == clipName)
            GetComponent<Animation>().Play();
        else
            GetComponent<Animation>().Play(clipName);
    }

    public void Stop()
    {
        GetComponent<Animation>().Stop();
    }
}
