/*
 * Flashes the highlight sprite opaque white, then fades it out over 0.2 seconds and disables it.
 */
using DG.Tweening;
using UnityEngine;

public class SuperBounce : MonoBehaviour
{
    public SpriteRenderer highlightRenderer;
    
    public void Trigger()
    {
        highlightRenderer.enabled = true;
        highlightRenderer.color = Color.white;
        highlightRenderer.DOFade(0, 0.2f).OnComplete(()=> highlightRenderer.enabled = false);
    }
}
