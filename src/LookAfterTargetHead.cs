/*
 * Each frame, in edit mode too, tilts the object's forward axis away from the target. The tilt
 * grows with distance times lookAfterAmount, is capped at lookAfterMax, and uses the parent's up
 * vector.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LookAfterTargetHead : MonoBehaviour
{
    public float lookAfterAmount;
    public float lookAfterMax;
    public Transform defaultTarget;

    private Vector2 _target;

    void Update()
    {
        _target = defaultTarget.position;

        Vector2 dir = _target - (Vector2) transform.position;
        float dist = dir.magnitude;
        dir = -dir;

        Vector3 targetDir = Vector3.Lerp(Vector3.forward, dir.normalized, Mathf.Clamp(dist * lookAfterAmount, 0, lookAfterMax) );
        transform.rotation = Quaternion.LookRotation(targetDir, transform.parent.up);

    }
}
