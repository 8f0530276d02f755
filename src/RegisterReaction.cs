/*
 * Fades a sprite in when a RegisterTrajectory registers and out when it deregisters, using fades
 * on unscaled time. Awake records the sprite's authored alpha and makes it transparent. The
 * handlers are attached only while enabled.
 */
using DG.Tweening;
using UnityEngine;

public class RegisterReaction : MonoBehaviour
{
    [Header("References")]
    public RegisterTrajectory registerTrajectory;
    public SpriteRenderer spriteRenderer;

    public float fadeTime = 0.03f;

    private float _startAlpha;
    private Color _clearColor;

    private void Awake()
    {
        _clearColor = spriteRenderer.color;
        _startAlpha = _clearColor.a;
        _clearColor.a = 0f;
        spriteRenderer.color = _clearColor;

    }

    private void OnEnable()
    {
        spriteRenderer.enabled = false;
        registerTrajectory.OnRegister += HandleRegister;
        registerTrajectory.OnDeregister += HandleDeregister;
    }

    private void OnDisable()
    {
        registerTrajectory.OnRegister -= HandleRegister;
        registerTrajectory.OnDeregister -= HandleDeregister;
    }

    private void HandleRegister()
    {
        // Killing running tweens first stops an earlier fade-out's completion from disabling the
        // sprite after it was shown again.
        spriteRenderer.DOKill();
        spriteRenderer.enabled = true;
        spriteRenderer.DOFade(_startAlpha, fadeTime).SetUpdate(true);
    }

    private void HandleDeregister()
    {
        spriteRenderer.DOKill();
        spriteRenderer.DOFade(0f, fadeTime).SetUpdate(true).OnComplete(() =>
        {
            spriteRenderer.enabled = false;
        });
    }
}
