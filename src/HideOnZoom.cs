/*
 * Fades a CanvasGroup, and an optional button, in when a Bubble spawns and out just before a level
 * is won; it starts hidden and non-interactive. While the DeveloperMode hide flag is set, every
 * fade method returns early.
 */
using DG.Tweening;
using UnityEngine;
using UI = UnityEngine.UI;

public class HideOnZoom : MonoBehaviour {
    public UI.Button button;
    private CanvasGroup _canvasGroup;

    private bool _isDevDisabled;

    void Awake() {
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        if (button) {
            button.interactable = false;
        }

        // Added in Awake and removed in OnDestroy, so the developer flag keeps updating while the
        // object is disabled.
        DeveloperMode.OnHideUI += HandleHideUi;
    }

    void OnEnable() {
        WinZone.OnPreWinLevel += FadeOut;
        Bubble.OnSpawn += FadeIn;
    }

    void OnDisable() {
        WinZone.OnPreWinLevel -= FadeOut;
        Bubble.OnSpawn -= FadeIn;
        // Disabling snaps alpha to 0 but leaves interactable as it was.
        _canvasGroup.alpha = 0;
    }

    void OnDestroy() {
        DeveloperMode.OnHideUI -= HandleHideUi;
    }

    private void FadeIn() {
        if (_isDevDisabled) {
            return;
        }

        // Interactable is set before the 0.2 s tween starts, so the UI can be clicked while still
        // fading in.
        _canvasGroup.interactable = true;
        if (button) {
            button.interactable = true;
        }

        _canvasGroup.DOFade(1, 0.2f);
    }

    private void FadeInInstant() {
        if (_isDevDisabled) {
            return;
        }

        _canvasGroup.interactable = true;
        if (button) {
            button.interactable = true;
        }

        _canvasGroup.alpha = 1;
    }

    private void FadeOut() {
        if (_isDevDisabled) {
            return;
        }

        _canvasGroup.interactable = false;
        if (button) {
            button.interactable = false;
        }

        _canvasGroup.DOFade(0, 0.2f);
    }


    private void FadeOutInstant() {
        if (_isDevDisabled) {
            return;
        }

        _canvasGroup.interactable = false;
        if (button) {
            button.interactable = false;
        }

        _canvasGroup.alpha = 0;
    }

    private void HandleHideUi(bool doHide) {
        _isDevDisabled = doHide;

        // Sets alpha directly but leaves interactable alone. Un-hiding gives alpha 1 even if the
        // group had faded out.
        _canvasGroup.alpha = doHide ? 0 : 1;
    }
}
