/*
 * Each frame, drives one property of this transform from animationCurve evaluated at Time.time:
 * uniform scale, local x or y position, or local z rotation, chosen by pulseType. Time.time keeps
 * growing, so whether the motion repeats depends on the curve's wrap mode.
 */
using UnityEngine;

public class Pulse : MonoBehaviour
{
    public enum PulseType
    {
        scale,
        localY,
        localX,
        rot
    }

    public AnimationCurve animationCurve;
    public float amplitude;
    public float frequency;
    public float phaseShift;
    public PulseType pulseType;

    // Update is called once per frame
    void Update()
    {
        switch (pulseType)
        {
            case PulseType.scale:
                // Example: a curve value of 1.2 gives a scale of (1.2, 1.2, 1.2).
                transform.localScale = Vector3.one * animationCurve.Evaluate(Time.time);
                break;
            case PulseType.localY:
                // Only y is replaced; x and z keep their current values.
                transform.localPosition = new Vector3(transform.localPosition.x, animationCurve.Evaluate(Time.time),
                    transform.localPosition.z);
                break;
            case PulseType.localX:
                transform.localPosition = new Vector3(animationCurve.Evaluate(Time.time), transform.localPosition.y,
                    transform.localPosition.z);
                break;
            case PulseType.rot:
                // Only the z angle comes from the curve; x and y are kept.
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y,
                    animationCurve.Evaluate(Time.time));
                break;
        }
    }
}
