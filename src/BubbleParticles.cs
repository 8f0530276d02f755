/*
 * Bubble particle emitter with two modes: a full 360-degree burst, or a 90-degree cone turned by a
 * given rotation with an optional speed range. Both modes reconfigure the shared shape and main
 * modules before handing off to ParticleManager.Emit, so those settings stay in place until the
 * next call.
 */
using DG.Tweening;
using UnityEngine;

public class BubbleParticles : ParticleManager
{
    public static BubbleParticles instance;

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

    public void Emit(int count, Vector2 position, Vector3 rotation, float speed = -1f, float speedSpread = 0.5f)
    {
        if (speed < 0)
        {
            _main.startSpeed = new ParticleSystem.MinMaxCurve(_orgSpeedCurve.constantMin, _orgSpeedCurve.constantMax);
        }
        else
        {
            // The spread is a fraction of speed: speed 4 with spread 0.5 gives starting speeds
            // from 2 to 6. A negative speed restores the range read in Start.
            _main.startSpeed = new ParticleSystem.MinMaxCurve(speed - (speed * speedSpread), speed + (speed * speedSpread));
        }
        

        _shape.rotation = rotation;
        _shape.arc = 90;

        base.Emit(count, position);
    }
}
