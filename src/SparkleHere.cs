/*
 * Emits a sparkle at a random point within sparkleRadius every sparkleTime seconds. The first
 * sparkle is delayed by up to one extra sparkleTime, so separate instances fall out of step.
 */
using UnityEngine;

public class SparkleHere : MonoBehaviour
{
    public float sparkleRadius;
    public float sparkleTime;
    private float _lastSparkleTime;

    private void OnEnable()
    {
        _lastSparkleTime = Time.time + Random.value * sparkleTime;
    }

    private void Update()
    {
        if (Time.time - _lastSparkleTime > sparkleTime)
        {
            SparkleParticles.instance.Emit(1, transform.position + (Vector3)Random.insideUnitCircle * sparkleRadius);
            _lastSparkleTime = Time.time;
        }
    }
}
