/*
 * On screens wider than the widescreen aspect, narrows this UI rect to a centred full-height
 * column of that aspect. It then notifies listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WideScreenToggle : MonoBehaviour
{
    public Action OnInit;
    
    private RectTransform _rectTransform;
    private CanvasScaler _canvasScaler;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _canvasScaler = GetComponentInParent<CanvasScaler>();
    }

    private void Start()
    {
        // For example, 2340x1080 gives about 2.17. The layout changes only when this exceeds the
        // widescreen aspect.
        float aspect = (float) Screen.width / Screen.height;
        if (aspect > CameraManager.instance.widescreenAspect)
        {
            _rectTransform.anchorMin = new Vector2(0.5f, 0f);
            _rectTransform.anchorMax = new Vector2(0.5f, 1f);

            // Width is the canvas height times the aspect, so the column keeps that ratio.
            _rectTransform.sizeDelta = new Vector2(
            _canvasScaler.GetComponent<RectTransform>().sizeDelta.y * CameraManager.instance.widescreenAspect, 0);
        }

        // Fires even when nothing changed, so listeners always run after layout is decided.
        OnInit?.Invoke();
    }
}
