/*
 * End scene that, when shown, sets the world audio state and runs the transition. On HitBottom it
 * picks a current level and loads the main menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InSceneEnd : InScene {
    public SceneSO mainMenuScene;
    private bool _isFadingOut;

    public override Coroutine SetVisibility(bool setVisible) {
        return StartCoroutine(SetVisibilityCr(setVisible));
    }

    private IEnumerator SetVisibilityCr(bool setVisible) {
        if (setVisible) {
            Audio.State("state_world", "falling_in_love");
            yield return TransitionCanvas.instance.ActivateTransition(false, false);
        }

        yield return null;
    }

    public void HitBottom() {
        // The flag makes HitBottom act once; it is never reset, so later calls are ignored.
        if (_isFadingOut) {
            return;
        }

        _isFadingOut = true;
        StartCoroutine(FadeOutCr());
    }

    private IEnumerator FadeOutCr() {
        yield return null;
        // The feature flag picks LevelInfo(10, 0) when Valentines levels are on, otherwise
        // LevelInfo(1, 0).
        if (FeaturesManager.instance.enableValentinesLevels) {
            CurrentLevel.SetLevel(new LevelInfo(10, 0));
        }
        else {
            CurrentLevel.SetLevel(new LevelInfo(1, 0));
        }

        SceneLoader.instance.LoadScene(mainMenuScene, true);
    }
}
