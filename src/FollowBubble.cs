/*
 * Shifts this object from its rest local position toward the bubble, or toward otherFollowTarget
 * when stopFollowBubble is set. The shift is scaled and capped, and it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowBubble : MonoBehaviour
{
    public bool stopFollowBubble;
    public Transform otherFollowTarget;
    public float followAmount = 0.1f;
    public float maxFollow = 1f;
    public Vector2 localStartPosition;

    void Update()
    {
        // While the bubble is dead, the last offset is left in place.
        if (Bubble.instance && Bubble.instance.isDead)
        {
            return;
        }
        Vector2 follow;
        if (stopFollowBubble)
        {
            follow = transform.parent.position - otherFollowTarget.position;
        }
        else if (Bubble.instance && !Bubble.instance.isHidden)
        {
            follow = transform.parent.position - Bubble.instance.transform.position;
        }
        else
        {
            follow = Vector2.zero;
        }
        // Negating the parent-minus-target vector points toward the target. For example, a target
        // 5 units right with followAmount 0.1 gives a 0.5 shift, capped at maxFollow.
        follow = -follow * followAmount;
        follow = Vector2.ClampMagnitude(follow, maxFollow);
        transform.localPosition = localStartPosition;
        transform.position = (Vector2)transform.position + follow;
    }
}
