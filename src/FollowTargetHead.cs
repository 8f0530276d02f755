/*
 * Each frame, in edit mode too, puts the object back at its local start point and then shifts it
 * toward the target by a fraction of the parent-to-target offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowTargetHead : MonoBehaviour {
    public Transform followTarget;
    public float followAmount = .1f;
    public float maxFollow = 1;
    
    public Vector2 localStartPosition;

    private void Update()
    {
        Vector2 deltaPos = transform.parent.position - followTarget.position; 
        deltaPos = -deltaPos * followAmount;
        // For example, a target 20 units right of the parent with followAmount 0.1 gives a 2 unit
        // shift, which the default maxFollow cuts to 1.
        deltaPos = Vector2.ClampMagnitude(deltaPos, maxFollow);
        transform.localPosition = localStartPosition;
        transform.position = (Vector2)transform.position + deltaPos;
    }
}
