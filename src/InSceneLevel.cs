/*
 * Runs a level scene's lifecycle. Showing it loads the base scene, sets the world music state,
 * builds the level section, plays any story comic, fades in and zooms the hole in, then schedules
 * the bubble's spawn. Hiding it unsubscribes, hides the bubble and removes the section. While the
 * scene is visible, a story win runs GotoNextLevelCr, which removes the old section, picks the
 * next level or an end, menu or level-select scene, and repeats the build, comic and zoom steps.
 * Static events report each stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InSceneLevel : InScene
{
    public static InSceneLevel instance;

    [Header("References")]
    public LevelGenerator levelGenerator;

    public TutorialManager tutorialManager;
    public GameObject[] objectsToControl;
    public ComicLoader comicLoader;
    public Hole hole;
    public StatsRecorder statsRecorder;
    public LoadingEmojisController lodingEmojisController;

    [Header("Assets")]
    public SceneSO baseScene;

    public SceneSO levelSelectScene;
    public SceneSO comicScene;
    public SceneSO completeLevelScene;
    public SceneSO endScene;
    public SceneSO menuScene;

    [Header("Single scene tools")]
    public PlayType playType;
    public LevelInfo levelInfo;

    public LevelInfo levelCapInfo;
    public bool screenShotAllLevels = false;

    private bool _isDoingComic = false;
    private bool _isWinning = false;

    public static event System.Action OnSceneVisible;

    public static event System.Action OnSceneInvisible;

    public static event System.Action OnStartLevelTransition;

    public static event System.Action OnStartNewLevel;

    public static event System.Action OnStartComic;

    public static event System.Action OnEndComic;

    /// <summary>
    /// Stopping all coroutines first cancels any running sequence on this component, including a
    /// level transition or a screenshot pass, so a show and a hide never interleave.
    /// </summary>
    public override Coroutine SetVisibility(bool setVisible)
    {
        StopAllCoroutines();
        return StartCoroutine(SetVisibilityCr(setVisible));
    }

    /// <summary>
    /// Indexed by world number and clamped to the last entry, so world number 15 uses index 10. The
    /// same clamp is repeated wherever the world state is set.
    /// </summary>
    private string[] _worldStrings = new string[] { "day_dream", "microbe_in_love", "falling_in_love", "look_my_way", "day_dream", "microbe_in_love", "microbe_in_love", "microbe_in_love", "microbe_in_love", "microbe_in_love", "look_my_way" };
    private IEnumerator SetVisibilityCr(bool setVisible)
    {
        // Defers the work by one frame after the request.
        yield return null;

        if (setVisible)
        {
            WinZone.OnWinLevel += HandleWin;
            Bubble.OnDie += HandleDie;

            // With exactly two scenes loaded, the inspector's playType and levelInfo become the
            // current level.
            if (SceneManager.sceneCount == 2)
            {
                CurrentLevel.playType = playType;
                CurrentLevel.SetLevel(levelInfo);
            }

            // The base scene is loaded before the hole is reset and before any event fires.
            yield return SceneLoader.instance.LoadScene(baseScene, false);
            yield return null;

            // Shows the hole and overlay at zoomOutScale until ZoomIn runs later in this sequence.
            hole.SetZoom(false);
            Audio.SetMusic(false);

            // Determine the world theme
            Audio.State("state_world", _worldStrings[(CurrentLevel.levelInfo.worldNum > (_worldStrings.Length - 1) ? (_worldStrings.Length - 1) : CurrentLevel.levelInfo.worldNum)]);
            Audio.SetMusic(true);
            Audio.Event("i_drag_loop_start");

            if (OnSceneVisible != null)
            {
                OnSceneVisible();
            }
            // instance is set only after OnSceneVisible fires and cleared after OnSceneInvisible,
            // so handlers of those events see its previous value.
            instance = this;
        }
        else
        {
            WinZone.OnWinLevel -= HandleWin;
            Bubble.OnDie -= HandleDie;

            // Teardown hides the bubble and ends the tutorial before the section is removed.
            Bubble.instance.HideAway();
            tutorialManager.EndTutorial();
            yield return levelGenerator.RemoveCurrentSection();

            Audio.SetMusic(false);
            Audio.Event("i_drag_loop_stop");

            if (OnSceneInvisible != null)
            {
                OnSceneInvisible();
            }
            instance = null;
        }

        foreach (var objectToControl in objectsToControl)
        {
            // Null entries are skipped.
            if (objectToControl)
            {
                objectToControl.SetActive(setVisible);
            }
        }

        if (setVisible)
        {
            // Order matters here: first the section, then any comic, the fade and the zoom, and
            // only after all of these the respawn.
            yield return levelGenerator.BuildCurrentSection();
            yield return CheckForComic();
            yield return TransitionCanvas.instance.ActivateTransition(false, false);
            yield return hole.ZoomIn();
            BubbleSpawnController.instance.ScheduleRespawn();
            if (CurrentLevel.playType == PlayType.story)
            {
                tutorialManager.StartTutorial(CurrentLevel.levelInfo);
            }

            if (OnStartNewLevel != null)
            {
                OnStartNewLevel();
            }
            Audio.Event("lvl_begin");

            // With three scenes loaded and the flag set, every level is cycled for screenshots.
            if (SceneManager.sceneCount == 3 && screenShotAllLevels)
            {
                StartCoroutine(ScreenshotAllLevelsCr());
            }
        }
    }

    private void HandleDie()
    {
        BubbleSpawnController.instance.ScheduleRespawn();
    }

    private void HandleWin()
    {
        // The flag makes further wins ignored while one is being handled. HandleWinCr clears it
        // when it finishes.
        if (!_isWinning)
        {
            StartCoroutine(HandleWinCr());
        }
    }

    private IEnumerator HandleWinCr()
    {
        _isWinning = true;
        Audio.Event("lvl_complete");
        if (CurrentLevel.playType != PlayType.story)
        {
            // Outside story play, a win only starts loading the complete-level scene, without
            // waiting for it.
            SceneLoader.instance.LoadScene(completeLevelScene, false);

            _isWinning = false;
            yield break;
        }

        yield return GotoNextLevelCr();
        _isWinning = false;
    }

    public void GotoNextLevel()
    {
        StartCoroutine(GotoNextLevelCr());
    }

    private IEnumerator GotoNextLevelCr()
    {
        LevelInfo lastLevel = CurrentLevel.levelInfo;

        // NextLevel advances the current level and reports whether one existed. lastLevel keeps
        // the finished level for the checks below.
        bool isNextLevel = CurrentLevel.NextLevel();

        // Finishing (6, 0) loads the end scene and finishing (6, 1) loads the menu, each after 1.5
        // seconds of scaled time. In story play with no next level, (5, 15) jumps to (6, 0), and
        // any other level loads the end scene.
        if (lastLevel.Equals(new LevelInfo(6, 0)))
        {
            yield return new WaitForSeconds(1.5f);
            SceneLoader.instance.LoadScene(endScene, true);
            yield break;
        }
        else if (lastLevel.Equals(new LevelInfo(6, 1)))
        {
            yield return new WaitForSeconds(1.5f);
            SceneLoader.instance.LoadScene(menuScene, true);
            yield break;
        }
        else if (!isNextLevel && lastLevel.Equals(new LevelInfo(5, 15)) && CurrentLevel.playType == PlayType.story)
        {
            CurrentLevel.SetLevel(new LevelInfo(6, 0));
            isNextLevel = true;
        }
        else if (!isNextLevel && CurrentLevel.playType == PlayType.story)
        {
            SceneLoader.instance.LoadScene(endScene, true);
            yield break;
        }

        // An uncompleted next level in a world with a story switches play back to story mode,
        // which the comic check and tutorial then depend on.
        if (isNextLevel && !CurrentLevel.progress.levelStats.isCompleted)
        {
            if (CurrentLevel.worldInfo.hasStory)
            {
                CurrentLevel.playType = PlayType.story;
            }
        }

        // Check if we are loading a comic
        bool isComic = (comicLoader.TrySetCurrentComic(CurrentLevel.levelInfo) && (CurrentLevel.playType == PlayType.story));

        // The hole zooms out on the old level before anything is removed.
        yield return hole.ZoomOut();

        if (OnStartLevelTransition != null)
        {
            OnStartLevelTransition();
        }

        // The loading indicator stays up through the removal and rebuild and is deactivated after
        // a short real-time wait.
        lodingEmojisController.Activate(lastLevel);
        tutorialManager.EndTutorial();
        yield return levelGenerator.RemoveCurrentSection();

        // if not a next level load level select
        if (!isNextLevel)
        {
            // With no next level, level select loads behind a fade in and out, and the sequence
            // stops there.
            yield return TransitionCanvas.instance.ActivateTransition(true, false);
            yield return SceneLoader.instance.LoadScene(levelSelectScene, false);
            yield return TransitionCanvas.instance.ActivateTransition(false, false);
            yield break;
        }
        else
        {
            yield return levelGenerator.BuildCurrentSection();
        }

        yield return new WaitForSecondsRealtime(0.01f);
        lodingEmojisController.Deactivate();

        // The world music state changes only when the world number differs, using the same clamp
        // as SetVisibilityCr.
        if (lastLevel.worldNum != CurrentLevel.levelInfo.worldNum)
        {
            // Determine the world theme
            Audio.State("state_world", _worldStrings[(CurrentLevel.levelInfo.worldNum > (_worldStrings.Length - 1) ? (_worldStrings.Length - 1) : CurrentLevel.levelInfo.worldNum)]);
        }

        yield return CheckForComic();

        yield return new WaitForSecondsRealtime(0.01f);
        Audio.Event("lvl_begin");

        // For a comic level, the fade-out is started without yielding, and the zoom waits until
        // TransitionCanvas reports that it is fading.
        if (isComic)
        {
            TransitionCanvas.instance.ActivateTransition(false, false);
            yield return new WaitUntil(() => TransitionCanvas.instance.isFading);
        }

        yield return hole.ZoomIn();
        BubbleSpawnController.instance.ScheduleRespawn();
        if (CurrentLevel.playType == PlayType.story)
        {
            tutorialManager.StartTutorial(CurrentLevel.levelInfo);
        }
        if (OnStartNewLevel != null)
        {
            OnStartNewLevel();
        }
    }

    /// <summary>
    /// Unlocks all levels, switches to challenge play and rebuilds each loaded level in turn. For
    /// each one it orders a full-screen screenshot named by zero-padded world and level numbers,
    /// such as 002_007.png for world 2 level 7.
    /// </summary>
    private IEnumerator ScreenshotAllLevelsCr()
    {
        CurrentLevel.playType = PlayType.challenge;

        ProgressLoaderSaver.UnlockAll();

        yield return null;

        foreach (var levelInfo in BlueprintHolder.loadedLevels)
        {
            CurrentLevel.SetLevel(levelInfo);

            tutorialManager.EndTutorial();
            yield return levelGenerator.RemoveCurrentSection();
            yield return new WaitForSeconds(0.05f);
            yield return levelGenerator.BuildCurrentSection();
            yield return new WaitForSeconds(0.05f);

            CameraManager.instance.OrderScreenshot(@"C:/Spitkiss/" + levelInfo.worldNum.ToString("000") + "_" + levelInfo.levelNum.ToString("000") + ".png",
                new Rect(0, 0, Screen.width, Screen.height));


            // A gem count other than 3 or an enemy count other than 1 is logged as a warning.
            Gem[] gems = FindObjectsOfType<Gem>();
            if (gems.Length != 3)
            {
                Debug.LogWarning("Gems, there are " + gems.Length + " in level " + levelInfo.levelNum + " chapter " + levelInfo.worldNum);
            }
            Enemy[] enemies = FindObjectsOfType<Enemy>();
            if (enemies.Length != 1)
            {
                Debug.LogWarning("Enemies, there are " + enemies.Length + " in level " + levelInfo.levelNum + " chapter " + levelInfo.worldNum);
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Runs only in story play, and only when comicLoader finds a comic for the current level. It
    /// fades out, loads the comic scene, fades back in, and waits for the comic scene to be
    /// unloaded before raising OnEndComic.
    /// </summary>
    private IEnumerator CheckForComic()
    {
        if (CurrentLevel.playType != PlayType.story)
        {
            yield break;
        }

        if (comicLoader.TrySetCurrentComic(CurrentLevel.levelInfo))
        {
            Audio.Event("lvl_audio_damp");
            _isDoingComic = true;
            yield return TransitionCanvas.instance.ActivateTransition(true, false);

            if (OnStartComic != null)
            {
                OnStartComic();
            }

            yield return SceneLoader.instance.LoadScene(comicScene, false);
            yield return TransitionCanvas.instance.ActivateTransition(false, false);

            // This coroutine never unloads the comic scene itself. It resumes only once the scene
            // is no longer loaded.
            yield return new WaitUntil(() => !SceneLoader.instance.IsLoaded(comicScene));

            _isDoingComic = false;

            if (OnEndComic != null)
            {
                OnEndComic();
            }
        }
    }
}
