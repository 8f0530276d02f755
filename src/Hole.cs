/*
 * Animates a hole that frames the start and end of a level. ZoomIn centres the hole on the current
 * spawn point and tweens it from zoomOutScale to zoomInScale, then raises OnEndZoomIn and hides
 * it. ZoomOut raises OnStartZoomOut, centres on the current WinZone and tweens the other way,
 * leaving the hole shown for three real-time seconds. Both are coroutines the caller yields on,
 * and both tweens run on unscaled time.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hole : MonoBehaviour
{
    [Header("Zoom In")]
    public float zoomInScale;
    public AnimationCurve zoomInCurve;
    public float zoomInTime;

    [Header("Zoom Out")]
    public float zoomOutScale;
    public AnimationCurve zoomOutCurve;
    public float zoomOutTime;

    [Header("References")]
    public GameObject holeGameObject;
    public GameObject overlayGameObject;

    public static event System.Action OnStartZoomOut;
    public static event System.Action OnEndZoomIn;

    private void Awake()
    {
        holeGameObject.transform.localScale = Vector3.one * zoomInScale;
    }

    /// <summary>
    /// True sets the zoomed-in scale with the hole and overlay hidden. False sets the zoomed-out
    /// scale with both shown.
    /// </summary>
    public void SetZoom(bool setIn)
    {
        if (setIn)
        {
            holeGameObject.transform.localScale = new Vector3(zoomInScale, zoomInScale, zoomInScale);
        }
        else
        {
            holeGameObject.transform.localScale = new Vector3(zoomOutScale, zoomOutScale, zoomOutScale);
        }
        holeGameObject.SetActive(!setIn);
        overlayGameObject.SetActive(!setIn);
    }

    public IEnumerator ZoomIn()
    {
        transform.position = BubbleSpawnController.instance.currentStartPosition.transform.position;
        holeGameObject.SetActive(true);
        overlayGameObject.SetActive(true);
        holeGameObject.transform.localScale = new Vector3(zoomOutScale, zoomOutScale, zoomOutScale);
        yield return holeGameObject.transform.DOScale(zoomInScale, zoomInTime).SetEase(zoomInCurve).SetUpdate(true).WaitForCompletion();
        if (OnEndZoomIn != null)
        {
            OnEndZoomIn();
        }
        holeGameObject.SetActive(false);
        overlayGameObject.SetActive(false);
    }

    public IEnumerator ZoomOut()
    {
        if (OnStartZoomOut != null)
        {
            OnStartZoomOut();
        }

        transform.position = WinZone.current.transform.position;
        holeGameObject.SetActive(true);
        overlayGameObject.SetActive(true);
        Audio.Event("lvl_complete_fade");
        holeGameObject.transform.localScale = new Vector3(zoomInScale, zoomInScale, zoomInScale);
        yield return holeGameObject.transform.DOScale(zoomOutScale, zoomOutTime).SetEase(zoomOutCurve).SetUpdate(true).WaitForCompletion();
        // Started separately so the caller resumes as soon as the tween finishes, while the hide
        // happens later.
        StartCoroutine(HideAfterSomeTimeCr());
    }

    private IEnumerator HideAfterSomeTimeCr()
    {
        yield return new WaitForSecondsRealtime(3);
        holeGameObject.SetActive(false);
        overlayGameObject.SetActive(false);
    }
}
