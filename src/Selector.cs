/*
 * Makes a highlight frame glide onto whatever UI element the EventSystem has selected, or onto
 * that element's SelectedArea rectangle when it has one. Each frame the position, pivot, size and
 * rotation move lerpSpeed of the way to the target, so with 0.1 about a tenth of the gap closes
 * per frame; with nothing selected it stays where it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Selector : MonoBehaviour
{
    public float lerpSpeed = 0.1f;
    private RectTransform _rectTransform;
    
    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (!EventSystem.current)
            return;

        var currentSelectedObject = EventSystem.current.currentSelectedGameObject;
        if (!currentSelectedObject)
            return;

        var selectedArea = currentSelectedObject.GetComponent<SelectedArea>();
        RectTransform target;
        if (!selectedArea)
            target = currentSelectedObject.GetComponent<RectTransform>();
        else
            target = selectedArea.area;
        _rectTransform.position = Vector3.Lerp(_rectTransform.position, target.position, lerpSpeed);
        _rectTransform.pivot = Vector2.Lerp(_rectTransform.pivot, target.pivot, lerpSpeed);
        _rectTransform.sizeDelta = Vector2.Lerp(_rectTransform.sizeDelta, target.rect.size, lerpSpeed);
        _rectTransform.rotation = Quaternion.Lerp(_rectTransform.rotation, target.rotation, lerpSpeed);
    }
}
