/*
 * Spins the object about Z at angularVelocity. The delta time comes from ShotTimeManager for the
 * chosen timeScaleResponse, so the spin speeds up or slows down with that time scale.
 */
using DG.Tweening;
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float angularVelocity;
    public TimeScaleResponse timeScaleResponse;

    void Update()
    {
        transform.Rotate(
            0f,
            0f,
            angularVelocity * ShotTimeManager.instance.GetDeltaTime(timeScaleResponse));
    }

    void HandleStartLevel()
    {
        transform.localRotation = Quaternion.identity;
    }
}
