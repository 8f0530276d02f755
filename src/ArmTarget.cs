/*
 * Moves this object between two marker transforms: FoldOut plays an audio event and eases it to
 * foldOutTarget, returning a handle a coroutine can yield on, while FoldIn snaps it back
 * instantly.
 */
using DG.Tweening;
using UnityEngine;

[ExecuteInEditMode]
public class ArmTarget : MonoBehaviour
{
    public float foldOutTime;
    public Ease easeMethod;
    public Transform foldInTarget;
    public Transform foldOutTarget;
    
    [ContextMenu("FoldOut")]
    public YieldInstruction FoldOut()
    {
        Audio.Event("ui_ymer_magni");
        return transform.DOMove(foldOutTarget.position, foldOutTime)
            .SetEase(easeMethod)
            .WaitForCompletion();
    }

    [ContextMenu("FoldIn")]
    public void FoldIn()
    {
        transform.position = foldInTarget.position;
    }
}
