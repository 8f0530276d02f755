/*
 * Particle manager for key sparkles, reached through the static instance that the last Awake
 * assigns.
 */
using UnityEngine;
using DG.Tweening;

public class KeyParticles : ParticleManager
{
    public static KeyParticles instance;
    void Awake()
    {
        instance = this;
    }
}
