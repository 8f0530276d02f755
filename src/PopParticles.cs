/*
 * Particle emitter that adds only a static instance set in Awake.
 */
using DG.Tweening;
using UnityEngine;

public class PopParticles : ParticleManager
{
    public static PopParticles instance;

    private void Awake()
    {
        instance = this;
    }
}
