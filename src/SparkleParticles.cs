/*
 * Particle emitter adding only its own static instance field.
 */
using UnityEngine;

public class SparkleParticles : ParticleManager
{
    public static SparkleParticles instance;

    private void Awake()
    {
        instance = this;
    }
}
