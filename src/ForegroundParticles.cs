/*
 * Particle emitter adding only a static instance set in Awake.
 */
using DG.Tweening;
using UnityEngine;

public class ForegroundParticles : ParticleManager
{
    public static ForegroundParticles instance;

    private void Awake()
    {
        instance = this;
    }
}
