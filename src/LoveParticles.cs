/*
 * Particle emitter whose only addition is a static instance set in Awake.
 */
using UnityEngine;

public class LoveParticles : ParticleManager
{
    public static LoveParticles instance;

    private void Awake()
    {
        instance = this;
    }
}
