/*
 * Drives an on-screen thumb image that tracks the aim while ShotManager reports a shot in
 * progress, and otherwise rests with a gentle pulse. Update checks isShooting each frame and uses
 * _isActive to act once on each change: entering a shot makes the image transparent, and leaving
 * it fades the alpha back. A wrong tap from ShotManager makes the image blink.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Thumb : MonoBehaviour
{
    public float blinkTime;
    public bool hideWhenNotShooting;
    public float touchScale;
    private Image _image;
    private Color _defaultColor;
    private Color _clearColor;
    private bool _isActive;
    public float followAmount = 1;
    public float lerpSpeedGrow = .1f;
    public float lerpSpeedShrink = .1f;
    public float lerpSpeedBackToCentre = .2f;
    public float fadeSpeedColor = .1f;
    
    void Awake()
    {
        _image = GetComponent<Image>();
        // Both colors start as the image's color; the clear copy keeps its RGB with alpha zeroed.
        _defaultColor = _clearColor = _image.color;
        _clearColor.a = 0;
    }

    private void OnEnable()
    {
        ShotManager.OnWrongTap += Animate;
    }

    private void OnDisable()
    {
        ShotManager.OnWrongTap -= Animate;
    }

    void Update()
    {
        if (ShotManager.instance.isShooting)
        {
            if (!_isActive)
            {
                _image.DOKill();
                _image.color = _clearColor;
                _isActive = true;
            }
            transform.localPosition = ShotManager.instance.currentDirection * followAmount * (ShotManager.instance.invert == 1 ? -1 : 1);
        }
        else
        {
            if (_isActive)
            {
                _image.DOKill();
                _image.DOFade(_defaultColor.a, fadeSpeedColor);
                _isActive = false;
            }

            
            //grow lot
            Vector3 newScale = Vector3.one * ( 1 + Mathf.Sin(Time.time *2) *.05f);
            transform.localScale = newScale;
            
            if (hideWhenNotShooting)
            {
                transform.localPosition = Vector2.one * -9999;
            }
            else
            {
                // Moves a fixed fraction of the remaining distance each frame, so the return speed
                // depends on frame rate.
                transform.localPosition = Vector2.Lerp(transform.localPosition, Vector2.zero, lerpSpeedBackToCentre);
            }
        }
    }
    
    private void Animate()
    {
        StartCoroutine(AnimateCr());
    }

    /// <summary>
    /// Three off-on cycles, each state held for blinkTime seconds, so a blink lasts six blinkTimes
    /// and ends visible.
    /// </summary>
    private IEnumerator AnimateCr()
    {
        _image.enabled = false;

        yield return new WaitForSeconds(blinkTime);

        _image.enabled = true;

        yield return new WaitForSeconds(blinkTime);

        _image.enabled = false;

        yield return new WaitForSeconds(blinkTime);

        _image.enabled = true;

        yield return new WaitForSeconds(blinkTime);

        _image.enabled = false;

        yield return new WaitForSeconds(blinkTime);

        _image.enabled = true;

        yield return new WaitForSeconds(blinkTime);
    }
}
