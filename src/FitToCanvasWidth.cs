/*
 * Stretches a RectTransform's width to match a reference rect while keeping its height. The
 * reference is a WideScreenToggle when one is assigned or found among the parents; otherwise it is
 * the nearest Canvas above the parent. Sizing runs at Start and again whenever the toggle raises
 * OnInit.
 */
using DG.Tweening;
using UI = UnityEngine.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class FitToCanvasWidth : MonoBehaviour {
    public WideScreenToggle waitForWideScreenToggle;
    public bool autoFindWideScreenToggle;

    private RectTransform _rectTransform;
    private RectTransform _referenceRectTransform;

    private void Awake() {
        _rectTransform = GetComponent<RectTransform>();
        if (autoFindWideScreenToggle) {
            waitForWideScreenToggle = GetComponentInParent<WideScreenToggle>();
        }

        if (waitForWideScreenToggle) {
            waitForWideScreenToggle.OnInit += HandleWideScreenToggleInit;
        }
    }

    void Start() {
        UpdateSize();
    }

    void HandleWideScreenToggleInit() {
        UpdateSize();
    }

    void UpdateSize() {
        // Starting the search from transform.parent skips any Canvas on this object itself.
        Transform reference = waitForWideScreenToggle ? waitForWideScreenToggle.transform : transform.parent.GetComponentInParent<Canvas>().transform;
        _referenceRectTransform = reference.GetComponent<RectTransform>();
        // Only the x of sizeDelta changes, and y is carried over.
        _rectTransform.sizeDelta = new Vector2(_referenceRectTransform.rect.width, _rectTransform.sizeDelta.y);
    }
}
