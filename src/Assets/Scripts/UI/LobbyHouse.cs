/*
 * Applies one constant start size to every particle system in _particles. The MainModule struct
 * copied into _module still writes through to its particle system.
 */
using UnityEngine;

public class LobbyHouse : MonoBehaviour
{
    public ParticleSystem[] _particles;
    private ParticleSystem.MainModule _module;

    public void SetParticleSize(float size)
    {
        for (int i = 0; i < _particles.Length; i++)
        {
            _module = _particles[i].main;
            _module.startSize = new ParticleSystem.MinMaxCurve(size);
        }
    }
}
