/*
 * Draws a screen-space frame over the selected background element and relays toggle and flip
 * actions to it. The level editor sets or clears the element. Each frame, the frame is resized to
 * the sprite's on-screen size and moved to the element's screen position. When nothing is
 * selected, it is parked off-screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgHighlighter : MonoBehaviour
{
    public Image highlightImage;
    public Image enabledImage;
    
    private BackgroundElement _currentBackgroundElement;

    private RectTransform _rectTransform;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void SetElement (BackgroundElement backgroundElement)
    {
        _currentBackgroundElement = backgroundElement;

        // A null element clears the selection, and the enabled image keeps its previous state.
        if (_currentBackgroundElement)
        {
            enabledImage.enabled = _currentBackgroundElement.GetActive();
        }
    }

    void Update()
    {
        if (!_currentBackgroundElement)
        {
            // Moved far off-screen rather than deactivated, so Update keeps running and can show
            // it again.
            transform.position = Vector2.one * 999999;
            return;
        }
        
        // Converts sprite pixels to screen pixels. The world height is orthographicSize*2, so size
        // 5 with 100 PPU on a 1000-pixel-tall screen gives 1/(100*10/1000) = 1. The element's own
        // scale and rotation are not included.
        var scale = 1f / (_currentBackgroundElement.spriteRenderer.sprite.pixelsPerUnit 
                          * (CameraManager.instance.cam.orthographicSize * 2f) / Screen.height);

        float width = scale * _currentBackgroundElement.spriteRenderer.sprite.rect.width;
        float height = scale * _currentBackgroundElement.spriteRenderer.sprite.rect.height;

        _rectTransform.sizeDelta = new Vector2(width, height);
        _rectTransform.position = CameraManager.instance.cam.WorldToScreenPoint(_currentBackgroundElement.transform.position);
    }

    public void ToggleVisible()
    {
        if (_currentBackgroundElement)
        {
            // Shows the active state returned by the toggle.
            enabledImage.enabled = _currentBackgroundElement.ToggleActive();
        }
    }

    public void FlipX()
    {
        if (_currentBackgroundElement)
        {
            _currentBackgroundElement.FlipX();
        }
    }

    public void FlipY()
    {
        if (_currentBackgroundElement)
        {
            _currentBackgroundElement.FlipY();
        }
    }
}
