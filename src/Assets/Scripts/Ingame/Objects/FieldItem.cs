/*
 * A pooled pickup that a FIREBALL-tagged collider can collect. InitFieldItem stores position,
 * kind, value, time and pool, then ObjectOn restores the colours and starts AppearProc, which
 * plays the "in" animation, enables the idle particles and starts DelayOff. If it is left alone,
 * DelayOff waits 5 s, blinks for about 5 s and returns the item to its pool. On collection it
 * applies its effect through StageManager, plays a sound, spawns a FieldHit tinted by kind and
 * runs OffAniProc, which plays "out", fades to transparent and waits for the sound to end before
 * pooling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FieldItem : CObject {
    // 날먹아이템
    private static int _colorId = -1;

    public Renderer[] _renderer;
    private Material[] _material;
    private Color[] _color;

    private FILED_ITEM_KIND _kind;
    private Animation _animation;
    /// <summary>
    /// One cached 5 s wait reused by each DelayOff run.
    /// </summary>
    private WaitForSeconds _wait = new WaitForSeconds(5);
    /// <summary>
    /// Fade target: white with zero alpha.
    /// </summary>
    private Color _destColor = new Color(1, 1, 1, 0);
    private POOL_NAME _pool;
    private bool _canTouch;
    /// <summary>
    /// Index 0 plays on appear, index 1 on collection.
    /// </summary>
    private string[] _aniname = new string[] { "in", "out" };
    private float _value;
    private float _time;
    private IEnumerator _delayOffProc;
    private AudioSource _audioSource;
    public GameObject[] _offParticles;

    /// <summary>
    /// Hit-effect colours indexed by _kind.ToInt(), so each kind in use needs an entry here.
    /// </summary>
    private static Color[] _particleColor = new Color[] {
        new Color(0.82f, 0.38f, 1.0f, 1.0f),
        new Color(0.066f, 0.831f, 1f, 1f),
        new Color(0f, 0.415f, 1f, 1f),
        new Color(1f, 0.812f, 0f, 1f)
    };

    public override void Awake() {
        base.Awake();
        if (_colorId == -1) {
            _colorId = Shader.PropertyToID("_Color");
        }

        _animation = _gameobject.GetComponent<Animation>();

        // Per-renderer material instances and their starting colours, kept so every fade can be
        // undone.
        _material = new Material[_renderer.Length];
        _color = new Color[_renderer.Length];
        for (int i = 0; i < _renderer.Length; i++) {
            _material[i] = _renderer[i].material;
            _color[i] = _material[i].GetColor(_colorId);
        }
        _audioSource = _transform.GetComponent<AudioSource>();
    }

    private IEnumerator _appearProc;
    public override void InitFieldItem(Vector3 position, float value, float time, FILED_ITEM_KIND kind, POOL_NAME pool) {
        _transform.position = position;
        _kind = kind;
        _pool = pool;
        _value = value;
        _time = time;
        // Stays false until AppearProc runs, so a trigger before ObjectOn does nothing.
        _canTouch = false;
        ObjectOn();
    }

    public override void ObjectOn() {
        _gameobject.SetActive(true);
        for (int i = 0; i < _material.Length; i++) {
            // Restores colours that a previous fade left transparent.
            _material[i].SetColor(_colorId, _color[i]);
        }
        _appearProc = AppearProc();
        StartCoroutine(_appearProc);
    }
    private IEnumerator AppearProc() {
        // The item is collectable from the start of the appear animation, not only after it.
        _canTouch = true;
        _animation.Play(_aniname[0]);
        while (_animation.isPlaying) {
            yield return null;
        }
        for (int i = 0; i < _offParticles.Length; i++) {
            _offParticles[i].SetActive(true);
        }
        _delayOffProc = DelayOff();
        StartCoroutine(_delayOffProc);

        _appearProc = null;
    }

    IEnumerator DelayOff() {
        yield return _wait;
        float fs = 0;
        float twinkleFs = 0;
        float speed = 3;
       
        bool switchAlpha = true;
        // Blinks for about 5 s: twinkleFs rises 3 per second, so each fade leg lasts about 1/3 s
        // (20 frames at 60 fps) before switchAlpha flips between fading out and fading in.
        while (fs <= 5) {
            float deltaTime = Time.deltaTime;
            fs += deltaTime;
            if (switchAlpha) {
                for (int i = 0; i < _material.Length; i++) {
                    _material[i].SetColor(_colorId, Color.Lerp(_color[i], _destColor, twinkleFs));
                }
            }
            else {
                for (int i = 0; i < _material.Length; i++) {
                    _material[i].SetColor(_colorId, Color.Lerp(_destColor, _color[i], twinkleFs));
                }
            }

            twinkleFs += deltaTime * speed;
            if (twinkleFs >= 1) {
                twinkleFs = 0;
                switchAlpha = !switchAlpha;
            }
            yield return null;
        }
        _delayOffProc = null;
        _canTouch = false;
        // Timed out without being collected, so the item returns to the pool.
        ObjectOff();
    }

    private void OnTriggerEnter(Collider col) {
        if (!_canTouch) {
            return;
        }
        if(col.CompareTag("FIREBALL")) {
            // If the appear routine is stopped early, its idle particles and DelayOff never start
            // for this use.
            if (_appearProc != null) {
                StopCoroutine(_appearProc);
                _appearProc = null;
            }
            // Cleared first so overlapping fireballs collect the item only once.
            _canTouch = false;
            SingletonMonoBehaviour<StageManager>.Instance.SetFieldItemEffect(_kind, _value, _time);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.FIELDITEM_GET);
			var fieldHit = (FieldHit)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.FIELD_HIT);
			fieldHit.Init(_transform.position, _particleColor[_kind.ToInt()]);
            StartCoroutine("OffAniProc");
        }
    }

    IEnumerator OffAniProc() {
        // Ends any blink in progress so it cannot fight the restored colours or pool the item a
        // second time.
        if (_delayOffProc != null) {
            StopCoroutine(_delayOffProc);
            _delayOffProc = null;
        }

        for (int i = 0; i < _material.Length; i++) {
            _material[i].SetColor(_colorId, _color[i]);
        }

        for (int i = 0; i < _offParticles.Length; i++) {
            _offParticles[i].SetActive(false);
        }

        _animation.Play(_aniname[1]);
        while (_animation.isPlaying) {
            yield return null;
        }
        float fs = 0;
        while (fs < 1) {
            // Fades out over about 0.2 s because fs rises 5 per second.
            fs += Time.deltaTime * 5;
            for (int i = 0; i < _material.Length; i++) {
                _material[i].SetColor(_colorId, Color.Lerp(_color[i], _destColor, fs));
            }
            yield return null;
        }     
        // Waits for the pickup sound, played through this item's AudioSource, to finish before
        // pooling.
        while (_audioSource.isPlaying) {
            yield return null;
        }
        ObjectOff();
    }


    public override void ObjectOff() {
        // Stops a pending blink so a pooled item does not keep changing colour.
        if (_delayOffProc != null) {
            StopCoroutine(_delayOffProc);
            _delayOffProc = null;
        }
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_pool, this);
    }
}
