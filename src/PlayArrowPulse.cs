/*
 * Each frame, scales the object by a sine of game time, swinging between 1 - pulseAmp and 1 +
 * pulseAmp.
 */
using UnityEngine;

public class PlayArrowPulse : MonoBehaviour
{
    public float pulseFreq = .8f;
    public float pulseAmp = .1f;
    void Update()
    {
        transform.localScale = Vector3.one * (1 + Mathf.Sin(pulseFreq * Time.time) * pulseAmp);
    }
}
