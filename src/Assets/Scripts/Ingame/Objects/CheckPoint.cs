/*
 * A trigger component that caches its transform and handles no entries.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour {
    private Transform _transform;

    private void Awake() {
        _transform = transform;
    }

    private void OnTriggerEnter(Collider col) {
    }
}
