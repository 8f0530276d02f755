using UnityEngine;
using DG.Tweening;

/// <summary>
/// Particle manager for lock particles, reached through the static instance that the last Awake
/// assigns.
/// </summary>
public class LockParticles : ParticleManager
{
    public static LockParticles instance;
    void Awake()
    {
        instance = this;
    }

}
