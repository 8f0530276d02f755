/*
 * Particle emitter adding only its own static instance.
 */
using UnityEngine;

public class LonelynessParticles : ParticleManager
{
    public static LonelynessParticles instance;

    private void Awake()
    {
        instance = this;
    }
}
