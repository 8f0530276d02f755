/*
 * Particle emitter whose shape is set per call. The plain Emit uses a full 360-degree arc with no
 * rotation, while the rotated overload only turns the shape and keeps whatever arc the previous
 * call left. Start caches the modules after ParticleManager's OnEnable has found the system.
 */
using DG.Tweening;
using UnityEngine;

public class WaterParticles : ParticleManager
{
    public static WaterParticles instance;

    private ParticleSystem.ShapeModule _shape;
    private ParticleSystem.MinMaxCurve _orgSpeedCurve;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        _shape = _particleSystem.shape;
        _main = _particleSystem.main;
        _orgSpeedCurve = _main.startSpeed;
    }

    public void Emit(int count, Vector2 position)
    {
        _shape.arc = 360;
        _shape.rotation = Vector3.zero;

        base.Emit(count, position);
    }

    public void Emit(int count, Vector2 position, Vector3 rotation)
    {
        _shape.rotation = rotation;

        base.Emit(count, position);
    }
}
