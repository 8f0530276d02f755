/*
 * Exposes a current along its own up axis and emits water particles while that current is strong
 * enough.
 */
using DG.Tweening;
using UnityEngine;

public class Water : MonoBehaviour
{
    public float particleFreq;

    [SerializeField] private float current;

    private float _particleTimer;

    private void OnEnable()
    {
    }

    public Vector2 GetCurrent()
    {
        return current * transform.up;
    }

    private void Update()
    {
        // A current strictly between -1 and 1 emits no particles.
        if (current < 1 && current > -1)
        {
            return;
        }

        _particleTimer += Time.deltaTime;

        if (_particleTimer > particleFreq)
        {
            WaterParticles.instance.Emit(1, transform.position - transform.up, transform.eulerAngles);

            // The timer restarts between 0 and half of `particleFreq`. With a frequency of 1, the
            // next particle comes after 0.5 to 1 s.
            _particleTimer = Random.value * particleFreq * 0.5f;
        }
    }
}
