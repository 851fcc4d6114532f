/*
 * Plays the ParticleSystem on this GameObject, turning the object on before playing and off again
 * once play ends. All play goes through one coroutine kept in _playProc, so each Play call stops
 * the previous run before starting a new one. Without time scale, the coroutine advances the
 * system by hand each frame using unscaled delta time. With time scale, it calls the normal Play
 * and waits. Stop only clears _isPlaying; the coroutine sees this on its next frame and does the
 * cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleExtention : MonoBehaviour
{
    private GameObject _gameobject;
    private ParticleSystem _particle;

    private bool _withChildren = true;
    public bool _isPlaying { get; private set; }
    private float _length;

    private IEnumerator _playProc;

    private bool _isLoop;

    public bool _isUseTimeScale;
    public bool _playAutomaticaly;

    #region Methods

    void Awake()
    {
        _gameobject = gameObject;
        _particle = _gameobject.GetComponent<ParticleSystem>();

        // With no ParticleSystem, _length and _isLoop keep their defaults and automatic play is
        // skipped.
        if (null == _particle)
            return;

        // Estimated run time is duration plus start lifetime, e.g. 2 + 1.5 = 3.5 seconds; only the
        // constant part of start lifetime is read.
        _length = _particle.main.duration + _particle.main.startLifetime.constant;
        _isLoop = _particle.main.loop;

        if (_playAutomaticaly)
        {
            _playProc = PlayParticle();
            StartCoroutine(_playProc);
        }
    }

    public void Play()
    {
        _gameobject.SetActive(true);
        _withChildren = true;

        if (null != _playProc)
            StopCoroutine(_playProc);
        _playProc = PlayParticle();
        StartCoroutine(_playProc);
    }

    public void Play(bool withChildren)
    {
        _gameobject.SetActive(true);
        _withChildren = withChildren;

        if (null != _playProc)
            StopCoroutine(_playProc);
        _playProc = PlayParticle();

        StartCoroutine(_playProc);
    }

    public void Stop()
    {
        _isPlaying = false;
    }

    /// <summary>
    /// fs counts unscaled seconds since play began and is compared with _length.
    /// </summary>
    IEnumerator PlayParticle()
    {
        float fs = 0;

        _isPlaying = true;
        if (!_isUseTimeScale)
        {
            if (_isLoop)
            {
                // The first Simulate passes restart true so the system starts from zero; the calls
                // inside the loop pass false to advance from where it is.
                _particle.Simulate(Time.unscaledDeltaTime, _withChildren, true);

                while (_isPlaying)
                {
                    _particle.Simulate(Time.unscaledDeltaTime, _withChildren, false);
                    fs += Time.unscaledDeltaTime;

                    // Wrapping fs never ends a looping run; only Stop ends it.
                    if (fs >= _length)
                        fs = 0;

                    yield return null;
                }
            }
            else
            {
                _particle.Simulate(Time.unscaledDeltaTime, _withChildren, true);

                // A non-looping run ends after about _length unscaled seconds or on Stop, e.g. 3.5
                // s at 60 fps is about 210 frames.
                while (_isPlaying && fs <= _length)
                {
                    _particle.Simulate(Time.unscaledDeltaTime, _withChildren, false);
                    fs += Time.unscaledDeltaTime;

                    yield return null;
                }
            }
        }
        else
        {
            _particle.Play(_withChildren);

            // Ends when the system finishes by itself or when Stop clears the flag.
            while (_isPlaying && _particle.isPlaying)
                yield return null;
        }
        // Cleanup shared by every branch: clear the handle, stop the system and hide the object.
        _playProc = null;
        _isPlaying = false;
        _particle.Stop();
        _gameobject.SetActive(false);
    }
    #endregion
}
