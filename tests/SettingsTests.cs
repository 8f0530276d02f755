/*
 * Tests the pause scene. BuildSettings is registered with SceneManager as the builder of the
 * "Settings" scene, so when the level's pause button loads that scene, the sliding panel, sliders,
 * toggles and back and replay buttons exist. PlayAndPause starts level play, registers the builder
 * and makes the pause button. Pause clicks that button and checks that the panel slides in from
 * below, time stops and the damp sound state is set. AssertResumed checks the reverse once the
 * settings scene unloads. The static pauseButton is shared, so Pause can be called again after a
 * resume.
 */
using System.Linq;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The pause: the "Settings" scene as its scene file would hold it (a canvas with the sliding panel,
/// the settings panel, back and replay buttons), opened over a level being played.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// Creates a child with a RectTransform, parented with worldPositionStays false so it keeps its
    /// local layout, and adds the requested component to it.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// One object carries both PauseAnimation and SettingsPanel, which is why the tests reach the
    /// panel through pause.GetComponent. Its hideY of -2000 is the starting point that Pause checks
    /// as below -1000.
    /// </summary>
    static void BuildSettings()
    {
        var inScene = Scenes.Add<InSceneSettings>("InSceneSettings");
        inScene.canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var pause = UI<PauseAnimation>("Panel", inScene.canvas.transform);
        (pause.hideY, pause.animateInDuration, pause.animateOutDuration) = (-2000, 0.2f, 0.2f);
        var panel = pause.gameObject.AddComponent<SettingsPanel>();
        panel.musicSlider = UI<Slider>("Music", pause.transform);
        panel.effectsSlider = UI<Slider>("Effects", pause.transform);
        // Both sliders get a maximum of 100, so the values 25, 40 and 60 used later are in range.
        panel.musicSlider.maxValue = panel.effectsSlider.maxValue = 100;
        panel.musicButton = UI<Button>("MusicButton", pause.transform);
        panel.effectsButton = UI<Button>("EffectsButton", pause.transform);
        panel.invertToggle = UI<Toggle>("Invert", pause.transform);
        panel.hapticToggle = UI<Toggle>("Haptics", pause.transform);
        panel.timerToggle = UI<Toggle>("Timer", pause.transform);
        panel.backButton = UI<Button>("Back", pause.transform);
        // The Resume and Replay buttons both need the panel's PauseAnimation to close it.
        UI<PauseBackButton>("Resume", pause.transform).pauseAnimation = pause;
        UI<ReplayButton>("Replay", pause.transform).pauseAnimation = pause;
    }

    /// <summary>
    /// Kept between calls so Pause can click the same button again after a resume.
    /// </summary>
    static SceneButton pauseButton;

    /// <summary>Level 1-0 played, then paused by its pause button.</summary>
    static PauseAnimation PlayAndPause()
    {
        LevelScenes.Play();
        // Registered before the button exists, so the builder is in place when a click loads
        // "Settings".
        SceneManager.Register("Settings", BuildSettings);
        pauseButton = NavigationTests.Make<SceneButton>("PauseButton", b =>
        {
            b.triggerAudioEvent = b.triggerOnButton = b.triggerOnButton2 = "";
            b.gotoScene = Scenes.settings;
            // With pauseOnTrigger set, Pause expects Time.timeScale to be 0 once the settings
            // scene is shown.
            b.pauseOnTrigger = true;
        });
        return Pause();
    }

    static PauseAnimation Pause()
    {
        pauseButton.Click();
        // Waits up to 3 for the panel to exist; the next check confirms it starts hidden below,
        // near hideY, before sliding in.
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<PauseAnimation>(), 3));
        var pause = Object.FindObjectOfType<PauseAnimation>();
        Assert.True(((RectTransform)pause.transform).anchoredPosition.y < -1000);
        Assert.True(Host.RunUntil(() => !SceneLoader.instance.isWorking, 3));
        // A wait of 0.3 covers the 0.2 animate-in duration after loading ends, so the panel should
        // sit at y 0 to 3 decimals.
        Host.Run(0.3f);
        Assert.Equal(0f, ((RectTransform)pause.transform).anchoredPosition.y, 3);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("true", SoundEngine.states["state_damp"]);
        return pause;
    }

    static void AssertResumed()
    {
        // Resume is complete only when the current scene is no longer the settings scene and the
        // loader is idle. After that, the settings scene must be unloaded, time must run at 1 and
        // damp must be "false".
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO != Scenes.settings && !SceneLoader.instance.isWorking, 3));
        Assert.False(SceneManager.GetSceneByName("Settings").isLoaded);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("false", SoundEngine.states["state_damp"]);
    }

    /// <summary>
    /// Calls the pointer-click handler directly with a fresh event, so a button or toggle reacts as
    /// to a click without any raycast.
    /// </summary>
    static void Click(Selectable s) => ((IPointerClickHandler)s).OnPointerClick(new PointerEventData(EventSystem.current));

    [Fact]
    public void PauseSettingsAreSavedAndSentAndBackResumes()
    {
        GameHost.Fresh();
        // Seeds a saved music volume of 40 before the scene opens. The panel should load it into
        // the slider and send it as the music RTPC, while effects, never saved, reads 100.
        PlayerPrefs.SetFloat("music", 40);
        var pause = PlayAndPause();
        var panel = pause.GetComponent<SettingsPanel>();
        Assert.Equal(40f, SoundEngine.rtpcs["rtpc_options_vol_music"]);
        Assert.Equal(100f, SoundEngine.rtpcs["rtpc_options_vol_sfx"]);
        Assert.Equal(40f, panel.musicSlider.value);
        Assert.False(panel.backButton.interactable);

        panel.musicSlider.value = 25;
        panel.effectsSlider.value = 60;
        Assert.Equal((25f, 60f), (PlayerPrefs.GetFloat("music"), PlayerPrefs.GetFloat("effects")));
        Assert.Equal((25f, 60f), (SoundEngine.rtpcs["rtpc_options_vol_music"], SoundEngine.rtpcs["rtpc_options_vol_sfx"]));
        // The first click mutes music, setting both the pref and the RTPC to 0. The second click
        // restores 25, so the panel must keep the value it had before muting.
        Click(panel.musicButton);
        Assert.Equal((0f, 0f), (PlayerPrefs.GetFloat("music"), SoundEngine.rtpcs["rtpc_options_vol_music"]));
        Click(panel.musicButton);
        Assert.Equal((25f, 25f), (PlayerPrefs.GetFloat("music"), SoundEngine.rtpcs["rtpc_options_vol_music"]));

        // One click on each toggle turns it on. The tests expect 1 saved for invert, haptics and
        // timer, the value pushed to ShotManager, HapticsManager and TimerManager, and a Selection
        // haptic played.
        Click(panel.invertToggle);
        Click(panel.hapticToggle);
        Click(panel.timerToggle);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "invert", "haptics", "timer" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal(1, ShotManager.instance.invert);
        Assert.Equal(1, HapticsManager.instance.enableHaptics);
        Assert.Equal(HapticTypes.Selection, MMVibrationManager.lastHaptic);
        Assert.True(TimerManager.enableTimer);

        // UnlockAll leaves two completed levels in total progress. ResetProgress brings that to 0
        // and also drops the saved music pref, as the -1 default read back shows.
        panel.UnlockAll();
        Assert.Equal(2, ProgressLoaderSaver.GetTotalProgress().totalLevelsCompleted);
        panel.ResetProgress();
        Assert.Equal(0, ProgressLoaderSaver.GetTotalProgress().totalLevelsCompleted);
        Assert.Equal(-1f, PlayerPrefs.GetFloat("music", -1));

        Object.FindObjectOfType<PauseBackButton>().Click();
        AssertResumed();
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ReplayRespawnsTheBubbleAndADragUpClosesThePause()
    {
        GameHost.Fresh();
        PlayAndPause();
        // Counts "bub_spawn" events; the first level start accounts for 1.
        int Spawns() => SoundEngine.events.Count(e => e == "bub_spawn");
        Assert.Equal(1, Spawns());

        // Replay closes the pause and restarts the level, so a second spawn follows the resume.
        Object.FindObjectOfType<ReplayButton>().Click();
        AssertResumed();
        Assert.True(Host.RunUntil(() => Spawns() == 2, 3));

        var pause = Pause();
        var drag = new PointerEventData(EventSystem.current);
        pause.OnBeginDrag(drag);
        // Three frames, each dragging up by 40, then the end of the drag dismiss the panel. The
        // spawn count staying at 2 shows this resume does not restart the level.
        for (int i = 0; i < 3; i++)
        {
            drag.delta = new Vector2(0, 40);
            pause.OnDrag(drag);
            Host.Frame();
        }
        pause.OnEndDrag(drag);
        AssertResumed();
        Assert.Equal(2, Spawns());
        Assert.Empty(Host.exceptions);
    }
}
