/*
 * Tilts this object's forward axis along the offset between a target and itself. The target is the
 * visible bubble, defaultTarget when bubble tracking is off, or nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAfterBubble : MonoBehaviour
{
    public float lookAfterAmount;
    public float lookAfterMax;
    public Transform defaultTarget;
    public bool lookAfterBubble;
    Vector2 _target;

    void Update()
    {
        if (Bubble.instance && lookAfterBubble && !Bubble.instance.isHidden)
        {
            _target = Bubble.instance.transform.position;
        }
        else if (!lookAfterBubble)
        {
            _target = defaultTarget.position;
        }
        else
        {
            // Using its own position gives a zero direction, so the object eases back to facing
            // straight forward.
            _target = transform.position;
        }
        Vector2 direction = -_target + (Vector2)transform.position;
        float distance = direction.magnitude;
        // Tilt grows with distance times lookAfterAmount, capped at lookAfterMax. The rotation
        // then eases 10% per frame toward it.
        Vector3 targetRotation = Vector3.Lerp(Vector3.forward, direction.normalized, Mathf.Clamp(distance * lookAfterAmount, 0f, lookAfterMax));
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(targetRotation, transform.parent.up), 0.1f);
    }
}
