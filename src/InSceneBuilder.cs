/*
 * Runs the in-editor level builder scene. Showing it loads the base scene, builds the current
 * section, prepares the background tools and starts in edit mode. Hiding it removes the section.
 * It also switches between editing and test play, hooking death and win events only during a test.
 * During a test, dying respawns the player and winning returns to editing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InSceneBuilder : InScene
{
    public static InSceneBuilder instance; // null if inscene builder is not in scene
    
    /// <summary>
    /// Raised with true on entering test play and false on returning to editing, including the
    /// initial edit state set on show.
    /// </summary>
    public static event Action<bool> OnChangeTestState;

    public LevelInfo editorLevel;
    public LevelGenerator levelGenerator;
    public GameObject[] objectsToControl;
    public SceneSO baseScene;
    public BgToolsManager bgToolsManager;

    private bool _isTesting;

    public override Coroutine SetVisibility(bool setVisible)
    {
        return StartCoroutine(SetVisibilityCr(setVisible));
    }

    IEnumerator SetVisibilityCr(bool setVisible)
    {
        if (setVisible)
        {
            // The editor's own level is forced only when exactly two scenes are loaded. Otherwise
            // the current level is kept.
            if (SceneManager.sceneCount == 2)
            {
                CurrentLevel.SetLevel(editorLevel);
            }

            // Each step waits for the previous one, since building the section follows loading the
            // base scene.
            yield return SceneLoader.instance.LoadScene(baseScene, false);
            yield return levelGenerator.BuildCurrentSection();
            bgToolsManager.Init();
            // Starts in edit mode, which also resets the section and shows the level editor.
            SetTesting(false);
            
            ShotTimeManager.instance.StartStopTime(true);

            // The instance is set only after showing completes, and it is cleared on hide.
            instance = this;
        }
        else
        {
            Bubble.OnDie -= HandleDie;
            WinZone.OnWinLevel -= ToggleTesting;
            yield return levelGenerator.RemoveCurrentSection();
            ShotTimeManager.instance.StartStopTime(false);
            instance = null;
        }

        // Null entries are skipped, so destroyed objects left in the list do not throw.
        foreach (var controlledObject in objectsToControl)
        {
            if (controlledObject)
            {
                controlledObject.SetActive(setVisible);
            }
        }
        
        // One frame passes before the transition is dismissed on show.
        yield return null;
        if (setVisible)
        {
            yield return TransitionCanvas.instance.ActivateTransition(false, false);
        }
    }

    public void ToggleTesting()
    {
        SetTesting(!_isTesting);
    }

    void HandleDie()
    {
        BubbleSpawnController.instance.ScheduleRespawn();
    }

    void SetTesting(bool doTest)
    {
        // Both modes start from a reset, realigned section, so each test begins from the edited
        // layout.
        levelGenerator.currentSection.ResetSection();
        levelGenerator.currentSection.RealignSection();
        
        if (doTest)
        {
            Bubble.OnDie += HandleDie;
            // Winning calls ToggleTesting, which returns to editing.
            WinZone.OnWinLevel += ToggleTesting;
            BubbleSpawnController.instance.enabled = true;
            BubbleSpawnController.instance.ScheduleRespawn();
            LevelEditor.instance.gameObject.SetActive(false);
            ShotTimeManager.instance.StartStopTime(false);
        }
        else
        {
            // Handlers are removed on leaving a test, so deaths and wins outside test play do
            // nothing here.
            Bubble.OnDie -= HandleDie;
            WinZone.OnWinLevel -= ToggleTesting;
            BubbleSpawnController.instance.enabled = false;
            // The player is killed whenever editing resumes.
            Bubble.instance.Kill();
            LevelEditor.instance.gameObject.SetActive(true);
            ShotTimeManager.instance.StartStopTime(true);
        }

        _isTesting = doTest;
        OnChangeTestState?.Invoke(_isTesting);
    }
}
