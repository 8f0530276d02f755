/*
 * Splash scene that, once shown, waits splashTime seconds of scaled time in Update and then
 * replaces itself with sceneToLoad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InSceneSplash : InScene {
    public float splashTime;
    public SceneSO sceneToLoad;

    private float _startTime;

    private bool _ready;

    public override Coroutine SetVisibility(bool setVisible) {
        if (setVisible) {
            _startTime = Time.time;
            _ready = true;
        }

        return null;
    }

    private void Update() {
        if (_ready && (Time.time - _startTime) > splashTime) {
            SceneLoader.instance.ReplaceScene(sceneToLoad);
            // Clearing the flag makes the replacement fire only once per show.
            _ready = false;
        }
    }
}
