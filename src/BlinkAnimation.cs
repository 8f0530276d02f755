/*
 * Plays a one-shot ring effect on a LineRenderer. Awake lays out the ring's points once. Each
 * enable restarts a DOTween scale tween and a width coroutine, and the coroutine returns the
 * object to SimplePool when its timer ends, so a pooled object replays the effect each time it is
 * reused.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkAnimation : MonoBehaviour
{
    public float startWidth;
    public float endWidth;
    public AnimationCurve widthEase;
    public float widthTime;
    public float startScale;
    public float endScale;
    public Ease scaleEase;
    public float scaleTime;

    public int pointCount;
    public float radius;

    private LineRenderer _lineRenderer;

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();

        _lineRenderer.positionCount = pointCount;

        Vector3[] positions = new Vector3[pointCount];
        for (int i = 0; i < pointCount; i++)
        {
            // Spreads points evenly on a unit circle, turned about the Z axis. With pointCount 4,
            // the angles 0, 90, 180 and 270 give (0,1), (-1,0), (0,-1) and (1,0).
            positions[i] = Quaternion.AngleAxis((360f / pointCount) * i, Vector3.forward) * Vector3.up;
        }

        _lineRenderer.SetPositions(positions);
    }

    private void OnEnable()
    {
        transform.localScale = Vector3.one * startScale;
        transform.DOScale(endScale, scaleTime).SetEase(scaleEase);

        StartCoroutine(AnimateWidthCr());
    }

    private IEnumerator AnimateWidthCr()
    {
        _lineRenderer.widthMultiplier = startWidth;
        for (float t = 0; t < widthTime; t += Time.deltaTime)
        {
            // Width is startWidth times the curve sampled at normalized time, so a curve going
            // from 1 to 0 shrinks the line away over widthTime.
            _lineRenderer.widthMultiplier = (startWidth * widthEase.Evaluate(t / widthTime));
            yield return null;
        }
        SimplePool.Despawn(gameObject);
    }
}
