/*
 * Tests the speed-run timer. Hud is passed as the level scene's extra set-up, so the timer canvas
 * exists when the level wakes, and Panel builds a settings panel directly over the level. The test
 * switches the timer on with the panel's toggle. It then checks that the level timer counts from
 * the bubble spawn, freezes once the level is completed, and that the global timer adds up each
 * level's time. The static hud field links the builder to the assertions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The speed-run timer: the level scene's timer HUD, switched by the settings panel's toggle.</summary>
public class TimerTests
{
    static Timer hud;

    static void Hud(InSceneLevel level)
    {
        var canvas = new GameObject("TimerCanvas", typeof(RectTransform), typeof(Canvas));
        hud = canvas.AddComponent<Timer>();
        hud.canvas = canvas.GetComponent<Canvas>();
        hud.globalTimerText = LevelScenes.Child(canvas, "Global", typeof(RectTransform)).AddComponent<Text>();
        hud.levelTimerText = LevelScenes.Child(canvas, "Level", typeof(RectTransform)).AddComponent<Text>();
    }

    /// <summary>A settings panel (as the pause scene holds it), made over the level.</summary>
    static SettingsPanel Panel()
    {
        var go = new GameObject("SettingsPanel", typeof(RectTransform));
        // Kept inactive while children and fields are wired, then activated, so the panel's Awake
        // and OnEnable run only after every field is set.
        go.SetActive(false);
        var p = go.AddComponent<SettingsPanel>();
        T UI<T>(string name) where T : Component => LevelScenes.Child(go, name, typeof(RectTransform)).AddComponent<T>();
        (p.musicSlider, p.effectsSlider, p.musicButton, p.effectsButton) = (UI<Slider>("Music"), UI<Slider>("Effects"), UI<Button>("MusicButton"), UI<Button>("EffectsButton"));
        (p.invertToggle, p.hapticToggle, p.timerToggle) = (UI<Toggle>("Invert"), UI<Toggle>("Haptics"), UI<Toggle>("Timer"));
        go.SetActive(true);
        return p;
    }

    /// <summary>
    /// The HUD must show the level timer in short form and the global timer in long form.
    /// </summary>
    static void AssertShown()
    {
        Assert.Equal(TimerManager.TimeToStringShort(TimerManager.levelTimer), hud.levelTimerText.text);
        Assert.Equal(TimerManager.TimeToStringLong(TimerManager.globalTimer), hud.globalTimerText.text);
    }

    [Fact]
    public void WithTheTimerOnLevelAndGlobalTimeRunWhilePlayingAndShowInTheHud()
    {
        GameHost.Fresh();
        float spawned = -1;
        // Records unscaled time at each spawn, which is the point the level timer is measured
        // from.
        Bubble.OnSpawn += () => spawned = Time.unscaledTime;
        TutorialTests.Play(PlayType.story, 0, Hud);
        // The timer starts switched off, so its canvas is disabled.
        Assert.False(hud.canvas.enabled);

        var toggle = Panel().timerToggle;
        ((IPointerClickHandler)toggle).OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.True(hud.canvas.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("timer"));
        Host.Run(0.5f);
        // After 0.5 of play, the level timer equals the time since spawn to 3 decimals, and on the
        // first level the global timer matches it.
        Assert.Equal(Time.unscaledTime - spawned, TimerManager.levelTimer, 3); // from the spawn
        Assert.Equal(TimerManager.levelTimer, TimerManager.globalTimer);
        AssertShown();

        LevelScenes.Shoot(new Vector2(150, 150)); // wins level 1-0, then 1-1 is played
        Assert.True(Host.RunUntil(() => StatsRecorder.currentStats.isCompleted, 3));
        var first = TimerManager.levelTimer;
        // Completion stops the level timer no more than 0.02 before the moment it is detected.
        Assert.InRange(first, Time.unscaledTime - spawned - 0.02f, Time.unscaledTime - spawned);
        Host.Run(0.5f);
        // While the win plays out, neither timer moves.
        Assert.Equal((first, first), (TimerManager.levelTimer, TimerManager.globalTimer));
        AssertShown();

        var won = spawned;
        // Waits for the next spawn on level 1-1. The level timer then restarts from that spawn,
        // while the global timer becomes the first level's time plus this one.
        Assert.True(Host.RunUntil(() => spawned != won, 6));
        Host.Run(0.5f);
        Assert.Equal(Time.unscaledTime - spawned, TimerManager.levelTimer, 3); // from the spawn
        Assert.Equal(first + TimerManager.levelTimer, TimerManager.globalTimer, 3);
        AssertShown();

        ((IPointerClickHandler)toggle).OnPointerClick(new PointerEventData(EventSystem.current));
        // A second click on the same toggle hides the HUD again.
        Assert.False(hud.canvas.enabled);
        Assert.Empty(Host.exceptions);
    }
}
