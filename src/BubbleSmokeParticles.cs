/*
 * Particle emitter with no behaviour beyond ParticleManager, published through its own static
 * instance.
 */
using DG.Tweening;
using UnityEngine;

public class BubbleSmokeParticles : ParticleManager
{
    public static BubbleSmokeParticles instance;

    private void Awake()
    {
        instance = this;
    }
}
