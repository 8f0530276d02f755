/*
 * Shows a canvas when the last active controller is a mouse and hides it for a joystick. Keyboard
 * and custom controllers leave it unchanged. It listens to Rewired's last-active-controller change
 * and applies the current controller on enable.
 */
using System;
using UnityEngine;
using Rewired;
using UI = UnityEngine.UI;
using Rewired.Data;

public class HideInControllerMode : MonoBehaviour {
    public Canvas canvas;

    
    private void OnEnable() {
        ReInput.controllers.AddLastActiveControllerChangedDelegate(HandleControllerChange);
        // Applies the current controller at once, so the canvas is correct before any change event
        // arrives.
        HandleControllerChange(AppleTvControllerManager.instance.lastActiveController);
    }

    private void OnDisable() {
        // Removal is skipped once ReInput is no longer ready.
        if (ReInput.isReady) {
            ReInput.controllers.RemoveLastActiveControllerChangedDelegate(HandleControllerChange);
        }
    }

    private void HandleControllerChange(Controller controller) {
        switch (controller.type) {
            case ControllerType.Keyboard:
                break;
            case ControllerType.Mouse:
                canvas.enabled = true;
                break;
            case ControllerType.Joystick:
                canvas.enabled = false;
                break;
            case ControllerType.Custom:
                break;
            default:
                // Any other controller type throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
