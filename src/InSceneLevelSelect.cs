/*
 * Level-select scene: when shown, it restarts the timer and decides what to show. If the slice
 * starts at world 1 and level (1, 0) is not completed, it loads the level scene directly.
 * Otherwise it sets the current level from saved progress, redraws the world buttons and then runs
 * the transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InSceneLevelSelect : InScene {
    public GameObject canvas;
    public WorldButtonSpawner worldButtonSpawner;
    public SceneSO levelSceneSo;

    public override Coroutine SetVisibility(bool setVisible) {
        return StartCoroutine(SetVisibilityCr(setVisible));
    }

    private IEnumerator SetVisibilityCr(bool setVisible) {
        // The canvas is toggled before the branch, so it is active even when the shortcut loads
        // another scene.
        canvas.SetActive(setVisible);
        if (setVisible) {
            TimerManager.RestartTimer();
            LevelInfo firstLevel = new LevelInfo(1, 0);
            LevelInfo firstLevelInSlice = new LevelInfo(CurrentLevel.levelSlice.worlds[0], 0);
            
            // Both conditions must hold; for example, a slice whose first world is not 1 never
            // takes the shortcut.
            if (firstLevel.Equals(firstLevelInSlice) && !ProgressLoaderSaver.GetLevelProgress(firstLevel).levelStats.isCompleted) {
                CurrentLevel.SetLevel(firstLevel);
                SceneLoader.instance.LoadScene(levelSceneSo, false);
                yield break;
            }
            else {
                LevelInfo currentLevel = ProgressLoaderSaver.GetCurrentLevel();
                // Saved progress outside the slice falls back to the slice's own current level.
                if (CurrentLevel.levelSlice.IsWithinSlice(currentLevel)) {
                    CurrentLevel.SetLevel(currentLevel);
                }
                else {
                    CurrentLevel.SetLevel(ProgressLoaderSaver.GetCurrentLevelInSlice(CurrentLevel.levelSlice));
                }
            }
        
            Audio.State("state_damp", "false");
            Audio.State("state_world", "ymers_garden");
            Audio.SetMusic(true);
            // Buttons are redrawn before the transition reveals them.
            yield return worldButtonSpawner.Redraw();
            yield return TransitionCanvas.instance.ActivateTransition(false, false);
        }
    }
}
