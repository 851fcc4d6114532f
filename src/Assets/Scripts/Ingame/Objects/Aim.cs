/*
 * A pooled charge-aim indicator for the ingame touch flow. Init parents it, scales the range ring
 * and calls ObjectOn, which shows the gauge at full size and starts the charging loop effect.
 * Callers then pass a 0..1 progress to DecreaseObj to shrink the gauge, and FullCharging swaps the
 * charging visuals for the two completion effects. ReleaseAim hides the gauge and charging loop
 * without pooling, while ObjectOff hides every effect and returns the object to the pool under
 * POOL_NAME.AIM. Awake must run first because it caches the effect GameObjects that all of these
 * toggle.
 */
using UnityEngine;

public class Aim : CObject {
    // 조준점
    public AudioSource _audioSource { get; private set; }
    public ParticleSystem _chargingCompleteOnce;
    public ParticleSystem _chargingCompleteLoop;
    public ParticleSystem _chargingLoop;
    public Transform _guageObj;
    public Transform _rangeObj;
    private static float _loopBaseSize = 3.26f;
    private static float _onceBaseSize = 5.0f;

    private static int _decreaseColor;
    
    private Material _decreaseMaterial;
    private Color _originalColor;
    private Color _descColor;
    /// <summary>
    /// Full gauge scale, set by ObjectOn and used as the Lerp start in DecreaseObj; z stays 1 in
    /// both sizes.
    /// </summary>
    private Vector3 _originalSize = new Vector3(6, 6, 1);
    private Vector3 _destSize = Vector3.one;
    private GameObject _chargingCompleteOnceObj;
    private GameObject _chargingCompleteLoopObj;
    private GameObject _chargingLoopObj;
    
    public override void Awake() {
        base.Awake();
        _audioSource = _transform.GetComponent<AudioSource>();
        _decreaseMaterial = _guageObj.GetComponent<Renderer>().material;
        _chargingCompleteOnceObj = _chargingCompleteOnce.gameObject;
        _chargingCompleteLoopObj = _chargingCompleteLoop.gameObject;
        _chargingLoopObj = _chargingLoop.gameObject;

        // The root effect renders at queue 4000 and each child at 4000 + i + 1, so the third child
        // (i = 2) gets 4003 and children draw after the root in sibling order; the two completion
        // effects below use the same scheme.
        _chargingLoop.GetComponent<Renderer>().material.renderQueue = 4000;
        for (int i = 0, max = _chargingLoop.transform.childCount; i < max; i++) {
            _chargingLoop.transform.GetChild(i).GetComponent<Renderer>().material.renderQueue = 4000 + i + 1;
        }

        _chargingCompleteOnce.GetComponent<Renderer>().material.renderQueue = 4000;
        for (int i = 0, max = _chargingCompleteOnce.transform.childCount; i < max; i++) {
            _chargingCompleteOnce.transform.GetChild(i).GetComponent<Renderer>().material.renderQueue = 4000 + i + 1;
        }

        _chargingCompleteLoopObj.GetComponent<Renderer>().material.renderQueue = 4000;
        for (int i = 0, max = _chargingCompleteLoopObj.transform.childCount; i < max; i++) {
            _chargingCompleteLoopObj.transform.GetChild(i).GetComponent<Renderer>().material.renderQueue = 4000 + i + 1;
        }
    }

    public void Init(Transform parent, float rangeScale) {
        _transform.parent = parent;
        _transform.localPosition = Vector3.zero;
        _transform.localScale = Vector3.one;
        // Only x and y take rangeScale; z stays 1.
        _rangeObj.localScale = new Vector3(rangeScale, rangeScale, 1);
        ObjectOn();
    }

    public void DecreaseObj(float fs) {
        // Vector3.Lerp clamps fs to 0..1, so fs = 0.5 gives (3.5, 3.5, 1) and any fs of 1 or more
        // holds the gauge at (1, 1, 1).
        _guageObj.localScale = Vector3.Lerp(_originalSize, _destSize, fs);
    }

    public void FullCharging() {
		if (!_chargingCompleteOnceObj.activeSelf) {
			_chargingCompleteOnceObj.SetActive(true);
		}
		if (!_chargingCompleteLoopObj.activeSelf) {
			_chargingCompleteLoopObj.SetActive(true);
		}
        
		_chargingCompleteOnce.Play();
		_chargingCompleteLoop.Play();
        
		// Charging visuals are hidden only after the completion effects start, so the completion
		// effects and range ring stay on screen.
		ReleaseAim();
    }

    public void ReleaseAim() {
        // Does nothing while the aim object itself is inactive.
        if (!_gameobject.activeSelf) {
            return;
        }
        
        _chargingLoop.Stop();
        _chargingLoopObj.SetActive(false);
        _guageObj.gameObject.SetActive(false);
    }
    
    public override void ObjectOn() {
        // Completion effects from a previous use are hidden first, so a reused aim starts with
        // only the gauge and charging loop showing.
        if (_chargingCompleteOnceObj.activeSelf) {
            _chargingCompleteOnceObj.SetActive(false);
        }

        if (_chargingCompleteLoopObj.activeSelf) {
            _chargingCompleteLoopObj.SetActive(false);
        }

        _guageObj.gameObject.SetActive(true);
        // Resets the gauge to full size for a new charge.
        _guageObj.localScale = _originalSize;
        _gameobject.SetActive(true);

        if (!_chargingLoopObj.activeSelf) {
            _chargingLoopObj.SetActive(true);
        }
        
        _chargingLoop.Play();
    }

    public override void ObjectOff() {
        if (_chargingCompleteOnceObj.activeSelf) {
            _chargingCompleteOnceObj.SetActive(false);
        }

        if (_chargingCompleteLoopObj.activeSelf) {
            _chargingCompleteLoopObj.SetActive(false);
        }

        if (_chargingLoopObj.activeSelf) {
            _chargingLoopObj.SetActive(false);
        }

        // Effects are switched off before the aim goes back to the pool under POOL_NAME.AIM.
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.AIM, this);
    }
}
