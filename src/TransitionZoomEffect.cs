using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Zooms its object in from nothing while the transition canvas fades in; the transition waits on
/// the returned coroutine before it fades out again.
/// </summary>
public class TransitionZoomEffect : MonoBehaviour
{
    public float zoomTime = 0.5f;
    public Ease zoomEase = Ease.OutBack;

    public Coroutine StartZoomEffect()
    {
        return StartCoroutine(ZoomEffectCr());
    }

    private IEnumerator ZoomEffectCr()
    {
        transform.DOKill();
        transform.localScale = Vector3.zero;
        yield return transform.DOScale(1f, zoomTime).SetEase(zoomEase).SetUpdate(true).WaitForCompletion();
    }
}
