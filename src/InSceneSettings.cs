/*
 * Settings overlay that toggles its canvas, starts or stops shot time when a ShotTimeManager
 * exists, and damps audio while shown.
 */
using UnityEngine;

public class InSceneSettings : InScene {
    public GameObject canvas;

    public override Coroutine SetVisibility(bool setVisible) {
        canvas.SetActive(setVisible);
        if (ShotTimeManager.instance) {
            if (setVisible) {
                ShotTimeManager.instance.StartStopTime(true);
            }
            else {
                ShotTimeManager.instance.StartStopTime(false);
            }
        }
        if (setVisible) {
            Audio.Event("ui_pause_options");
            Audio.State("state_damp", "true");
        }
        else {
            Audio.State("state_damp", "false");
        }
        // Everything runs synchronously, so no coroutine is returned.
        return null;
    }
}
