/*
 * ParticleManager subclass that exposes the most recently awakened instance through a static
 * field.
 */
using UnityEngine;

public class BounceParticles : ParticleManager {
    public static BounceParticles instance;

    void Awake() {
        instance = this;
    }
}
