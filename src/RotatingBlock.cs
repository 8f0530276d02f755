/*
 * Turns the block half a turn about Z over 0.3 s each time the bubble attaches.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class RotatingBlock : MonoBehaviour
{
    public AnimationCurve rotationAnimation;


    void Awake ()
    {
        GetComponent<SBlock>().OnBubbleAttach += HandleAttach;
    }

    void HandleAttach(bool didAttach)
    {
        // Attaches that arrive during a turn are ignored, so turns never stack.
        if (didAttach && !DOTween.IsTweening(transform))
            transform.DORotate(transform.eulerAngles + new Vector3(0f, 0f, 180f), 0.3f);
    }
}
