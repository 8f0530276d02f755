/*
 * Shows a touch joystick base at the point where a shot input began, and hides it by moving it far
 * off screen when the last active controller is a joystick. When shooting starts it flashes white
 * and fades to its original alpha over 0.2 s of unscaled time; when not shooting it turns
 * transparent and either hides or eases back to its starting position.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class Stick : MonoBehaviour
{
    public float lerpSpeed = 0.2f;
    public bool hideWhenNotShooting;
    private Vector3 _originalPos;
    private Color _defaultColor;
    private bool _isActive;
    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
        _defaultColor = _image.color;
        _originalPos = transform.position;
    }

    private void Update()
    {
        if (ReInput.controllers.GetLastActiveControllerType() == ControllerType.Joystick)
        {
            transform.position = Vector2.one * -9999;
            return;
        }

        if (ShotManager.instance.isShooting)
        {
            if (!_isActive)
            {
                _isActive = true;
                _image.color = Color.white;
                _image.DOFade(_defaultColor.a, 0.2f).SetUpdate(true);
            }

            transform.position = ShotManager.instance.inputStartPosition;
        }
        else
        {
            if (_isActive)
                _isActive = false;
            _image.color = Color.clear;
            if (hideWhenNotShooting)
                transform.position = Vector2.one * -9999;
            else
                transform.position = Vector2.Lerp(transform.position, _originalPos, lerpSpeed);
        }
    }
}
