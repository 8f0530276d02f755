/*
 * Loops an endless nudge animation on a UI element: it slides ten units against its own right
 * direction over 0.3 s, then returns over 0.2 s.
 */
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ArrowBouncer : MonoBehaviour {
    private Sequence _sequence;
    private RectTransform _rectTransform;

    private void Awake() {
        _rectTransform = GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    void Start() {
        _sequence = DOTween.Sequence();
        // Both targets come from the anchored position read once at Start, so the bounce stays
        // around wherever the element sat at that moment.
        _sequence.Append(_rectTransform.DOAnchorPos(_rectTransform.anchoredPosition - (Vector2)_rectTransform.right * 10, 0.3f));
        _sequence.Append(_rectTransform.DOAnchorPos(_rectTransform.anchoredPosition, 0.2f));
        _sequence.SetLoops(-1);
        _sequence.Play();

    }
}
