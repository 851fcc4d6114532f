/*
 * Trigger area that hands each live wolf or vehicle entering it to the callback set for that kind.
 * The owning weapon switches its collider on and off through SetActive.
 */
using System;
using UnityEngine;

public class CheckRange : MonoBehaviour {
	public Action<CWolf> _action;
	public Action<CVihicle> _vihicleAction;
	CWolf _target;
	CVihicle _vihicleTarget;

	Collider _collider;

	void Awake() {
		_collider = transform.GetComponent<Collider>();
	}

	public void SetActive(bool value) {
		_collider.enabled = value;
	}

	void OnTriggerEnter(Collider col) {
		// Tags are lower-cased first, so only lowercase tag constants can ever match.
		switch (col.tag.ToLower()) {
			case CWeapon.wolfTag:
				_target = col.GetComponent<CWolf>();

				if (!_target._isDeath) {
					if (_action != null) {
						_action(_target);
					}
				}
				break;
			case CWeapon.vihicleTag:
				_vihicleTarget = col.GetComponent<CVihicle>();
				if (!_vihicleTarget._isDeath) {
					if (_vihicleAction != null) {
						_vihicleAction(_vihicleTarget);
					}
				}
				break;
		}
	}
}
