// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale): while enabled, a tween moves its factor
// from 0 to 1 (or back) over `duration` seconds of frames and applies it; at the end it disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    float _factor;
    float _direction = 1f;

    public void PlayForward()
    {
        _direction = 1f;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        _factor = _direction < 0f ? 1f : 0f;
        Sample(_factor);
    }

    protected void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        _factor = duration > 0f ? System.Math.Clamp(_factor + _direction * dt / duration, 0f, 1f) : (_direction > 0f ? 1f : 0f);
        Sample(_factor);
        if (_direction > 0f ? _factor >= 1f : _factor <= 0f) enabled = false;
    }

    protected abstract void Sample(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null) rect.alpha = from + (to - from) * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
