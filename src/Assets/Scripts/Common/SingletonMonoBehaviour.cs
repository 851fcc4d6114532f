using UnityEngine;

// Scene singleton base: the live instance registers itself in Awake and clears itself in OnDestroy.
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // The last instance to wake wins. An older instance's OnDestroy leaves the newer one in
        // place.
        Instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
