/*
 * Shows a fill bar during a screen transition that lasts more than 2 seconds. It is driven by
 * three TransitionCanvas events subscribed in Awake. Activation records the start time in unscaled
 * time. Update reveals the bar after the 2 s wait and fills it by 0.15 per second. For example, 4
 * s after activation the fill is (4 - 2) * 0.15 = 0.3. Deactivation hides the bar and empties it
 * again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicator : MonoBehaviour {
    public TransitionCanvas transitionCanvas;

    public GameObject gameObjectToControl;

    public Image filledImage;
    public Image frameImage;

    private Sequence _sequence;
    private float _startTime;
    private bool _isTransitionActive;


    private void Awake() {
        transitionCanvas.OnActivate += HandleTransitionActivate;
        transitionCanvas.OnDeactivate += HandleTransitionDeactivate;
        transitionCanvas.OnStartFade += HandleTransitionStartFade;
        gameObjectToControl.SetActive(false);
    }

    private void HandleTransitionStartFade(bool isActivate) {
        // When the fade that closes the transition starts, Update stops driving the bar and it
        // snaps to full.
        if (!isActivate) {
            _isTransitionActive = false;
            filledImage.fillAmount = 1f;
        } else {
            // At the start of an activating fade, the frame and fill take the current theme's
            // "backup" color.
            frameImage.color = ColorManager.instance.GetCurrentColor("backup");
            filledImage.color = ColorManager.instance.GetCurrentColor("backup");
        }
    }

    private void HandleTransitionActivate() {
        _startTime = Time.unscaledTime;
        _isTransitionActive = true;
    }

    private void HandleTransitionDeactivate() {
        gameObjectToControl.SetActive(false);
        filledImage.fillAmount = 0f;
    }

    private void Update() {
        if (_isTransitionActive && _startTime + 2f < Time.unscaledTime) {
            gameObjectToControl.SetActive(true);
            filledImage.fillAmount = (Time.unscaledTime - (_startTime + 2f)) * 0.15f;
        }
    }
}
