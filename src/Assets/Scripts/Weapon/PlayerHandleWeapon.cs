/*
 * Shows or hides a held weapon's renderer together with its particle object, if Init was given
 * one. Init must run before Enable.
 */
using UnityEngine;

public class PlayerHandleWeapon : MonoBehaviour
{
    private Renderer _renderer;
    private ParticleSystem _particle;

	public void Init(Renderer renderer, ParticleSystem particle = null)
    {
        _renderer = renderer;
        _particle = particle;
    }

    public void Enable(bool value)
    {
        _renderer.enabled = value;

        if(null != _particle)
        {
            _particle.gameObject.SetActive(value);
        }
    }
}
