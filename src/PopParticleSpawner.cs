/*
 * Emits one pop particle once more than cooldown seconds have passed since _lastTime. Pushing
 * _lastTime ahead by a random amount makes each gap cooldown plus up to cooldownRandomness, so
 * values 2 and 1 give 2 to 3 seconds.
 */
using UnityEngine;

public class PopParticleSpawner : MonoBehaviour
{
    public float cooldown;
    public float cooldownRandomness;
    private float _lastTime;

    private void OnEnable()
    {
        _lastTime = Time.time + Random.value * cooldown;
    }

    private void Update()
    {
        if (Time.time - _lastTime > cooldown)
        {
            PopParticles.instance.Emit(1, transform.position);
            _lastTime = Time.time + Random.value * cooldownRandomness;
        }
    }
}
