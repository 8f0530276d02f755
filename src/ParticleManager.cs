/*
 * Base for the scene's particle emitters. It caches its ParticleSystem and main module on enable,
 * moves itself to the emit position, and emits either a burst or a trickle spread over time. The
 * colored emits set the start colour, which then persists into later EmitNoColor calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    public static ParticleManager instance;

    protected ParticleSystem _particleSystem;
    protected ParticleSystem.MainModule _main;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // Runs before any Start, so subclasses can read modules from _particleSystem in their
        // Start.
        _particleSystem = GetComponent<ParticleSystem>();
        _main = _particleSystem.main;
    }

    public void EmitNoColor(int count, Vector2 position, float overTime, Quaternion quat = default(Quaternion))
    {
        transform.position = position;
        transform.rotation = quat;
        if (overTime > 0)
        {
            StartCoroutine(EmitOverTime(count, overTime));
        }
        else
        {
            _particleSystem.Emit(count);
        }
    }

    private IEnumerator EmitOverTime(int count, float overTime)
    {
        float interval = 0;
        for (float t = 0; t < overTime; t += Time.deltaTime)
        {
            interval += Time.deltaTime;
            // Emits one particle whenever more than overTime / count seconds have built up. For
            // example, count 10 over 1 second gives roughly one every 0.1 seconds, never more than
            // one per frame.
            if (interval > (overTime / count))
            {
                _particleSystem.Emit(1);
                interval = 0;
            }
            yield return null;
        }
    }

    public void Emit(int count, Vector2 position)
    {
        Emit(count, position, Color.white);
    }

    public void Emit(int count, Vector2 position, Color color)
    {
        _main.startColor = color;
        transform.position = position;

        _particleSystem.Emit(count);
    }

    public void Clear()
    {
        _particleSystem.Clear();
    }
}
