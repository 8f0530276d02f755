/*
 * Each frame, disables a level's canvas when it lies far from the visible area. Distance is the
 * horizontal gap between its bottom-left world corner and that of the enclosing WideScreenToggle,
 * measured in toggle widths.
 */
using UnityEngine;
using UI = UnityEngine.UI;

public class HideLevelsOffScreen : MonoBehaviour {
    public Canvas canvas;
    public float hideDistanceInScreenWidths = 0.99f;

    private RectTransform _rectTransform;
    private RectTransform _wideScreenToggle;
    private Canvas _rootCanvas;
    private Vector3[] _corners = new Vector3[4];
    private Vector3[] _refCorners = new Vector3[4];

    private void Awake() {
        _rectTransform = GetComponent<RectTransform>();
        _wideScreenToggle = GetComponentInParent<WideScreenToggle>().GetComponent<RectTransform>();
        _rootCanvas = transform.parent.GetComponentInParent<Canvas>();
    }

    private void Update() {
        _rectTransform.GetWorldCorners(_corners);
        _wideScreenToggle.GetWorldCorners(_refCorners);
        // Example: toggle width 1000 and corners 500 apart give 0.5. With a root canvas x-scale of
        // 1 and a threshold of 0.99, the canvas stays enabled.
        float distance = Mathf.Abs(_corners[0].x - _refCorners[0].x) / _wideScreenToggle.rect.width;
        bool isOnscreen = distance < hideDistanceInScreenWidths * _rootCanvas.transform.localScale.x;
        // Writes only on change instead of setting enabled every frame.
        if (canvas.enabled != isOnscreen) {
            canvas.enabled = isOnscreen;
        }
    }
}
