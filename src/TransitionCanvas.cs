/*
 * Singleton full-screen fade used between scenes. ActivateTransition starts a coroutine that does
 * nothing when the requested state already equals isActive. Otherwise it enables the canvas, picks
 * the background color and fades the CanvasGroup to 1 or 0 on unscaled time. The canvas stays
 * enabled only when activated. With the zoom effect, activation takes its color from ColorManager
 * and starts TransitionZoomEffect, and the later deactivation waits for that coroutine first.
 * isWorking and isFading let other code poll progress, and the three events report each stage.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransitionCanvas : MonoBehaviour
{
    public static TransitionCanvas instance;

    public event Action OnActivate;
    public event Action OnDeactivate;
    public event Action<bool> OnStartFade;

    static readonly bool DEBUG = false;

    public bool isActive { get; private set; }

    [Header("Properties")]
    public float transitionInTime;
    public float transitionOutTime;
    public string outsideColorKey;
    public Color insideColor;

    [Header("References")]
    public CanvasGroup fadeCanvas;
    public Image bg;
    public TransitionZoomEffect transitionZoomEffect;
    Canvas _canvas;

    public Coroutine latestZoomEffectCoroutine { get; private set; }

    public bool isFading { get; private set; }

    public bool isWorking { get; private set; }

    void Awake()
    {
        instance = this;
        _canvas = GetComponent<Canvas>();
        // The canvas is hidden until a transition starts.
        _canvas.enabled = false;
    }

    public Coroutine ActivateTransition(bool isActivate, bool doZoomEffect = false)
    {
        return StartCoroutine(ActivateTransitionCr(isActivate, doZoomEffect));
    }

    IEnumerator ActivateTransitionCr(bool isActivate, bool doZoomEffect = false)
    {
        // Example: calling with true twice fades in only once; the second call finishes with no
        // effect.
        if (isActive != isActivate)
        {
            isWorking = true;
            isActive = isActivate;
            _canvas.enabled = true;
        
            if (isActivate && doZoomEffect)
            {
                // The outside color is looked up by outsideColorKey so the background matches the
                // current color scheme.
                var currentColor = ColorManager.instance.GetCurrentColor(outsideColorKey);

                if (DEBUG)
                {
                    Debug.Log("Activate transition with zoom effect. Color: " + currentColor);
                }
                bg.color = currentColor;
                latestZoomEffectCoroutine = transitionZoomEffect.StartZoomEffect();
            }
            else if(isActivate && !doZoomEffect)
            {
                if (DEBUG)
                {
                    Debug.Log("Activate transition without zoom effect. Color: " + insideColor);
                }
                bg.color = insideColor;
            }
            else if (!isActivate)
            {
                if (DEBUG)
                {
                    Debug.Log("Deactivate transition");
                }
                bg.color = insideColor;
                // Deactivation waits for the last zoom effect to finish. If none was ever started,
                // yielding null waits one frame.
                yield return latestZoomEffectCoroutine;
            }

            OnStartFade?.Invoke(isActivate);
            isFading = true;
            // isActive already equals isActivate here, so fading in takes transitionInTime and
            // fading out takes transitionOutTime. SetUpdate(true) ignores Time.timeScale.
            yield return fadeCanvas.DOFade(isActivate ? 1 : 0,
                    isActive ? transitionInTime : transitionOutTime)
                .SetUpdate(true)
                .WaitForCompletion();
            isFading = false;

            _canvas.enabled = isActivate;
            if (isActivate)
            {
                if (!doZoomEffect)
                {
                    // Runs only while the screen is fully covered and no zoom effect is playing;
                    // it forces a garbage collection and releases unused assets.
                    Debug.Log("Garbage collect and unloading unused assets between scenes.");
                    GC.Collect();
                    Resources.UnloadUnusedAssets();
                }
                OnActivate?.Invoke();
            }
            else
            {
                OnDeactivate?.Invoke();
            }

            isWorking = false;
        }
    }
}
