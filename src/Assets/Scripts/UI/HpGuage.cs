using UnityEngine;

// In-game HP gauge (IngameUIManager._hpGuage): the slider runs to the new value over _time; _isComplete when it is there.
public class HpGuage : MonoBehaviour
{
    public UISlider _slider;
    public float _time = 0.3f;

    public bool _isComplete = true;

    private float _from;
    private float _to;
    private float _fs;

    /// <summary>
    /// Starts from the slider's current value, so a call mid-animation continues from where it is.
    /// </summary>
    public void SetValue(float value)
    {
        _from = _slider.value;
        _to = value;
        _fs = 0f;
        _isComplete = false;
    }

    void Update()
    {
        if (_isComplete)
            return;
        _fs += Time.unscaledDeltaTime;
        // Lerp clamps t: with _time 0.3, after 0.15 s the slider is halfway. Unscaled time keeps
        // it moving while paused.
        _slider.value = Mathf.Lerp(_from, _to, _fs / _time);
        _isComplete = _fs >= _time;
    }
}
