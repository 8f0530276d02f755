/*
 * Tints a dot by its distance from the broadcast progress: the same value gives activeColor, one
 * or more away gives hideColor, and 0.5 away gives an even mix.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionDot : MonoBehaviour
{
    public Color hideColor;
    public Color activeColor;
    [Header("References")]
    public Image innerDot;
    private float _placement;

    public void Init(float placement)
    {
        _placement = placement;
        Progress.OnProgress += HandleProgress;
    }

    private void OnDisable()
    {
        Progress.OnProgress -= HandleProgress;
    }

    private void HandleProgress(float progress)
    {
        innerDot.color = Color.Lerp(activeColor, hideColor, Math.Abs(progress - _placement));
    }
}
