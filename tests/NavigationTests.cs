/*
 * Drives scene navigation through the loader as a player would, then checks which scene is
 * current, which scenes stay loaded and which canvases show. Each test starts from StartAtMenu. It
 * resets the host, starts the root scene, registers builders for the Settings and LevelSelect
 * scenes, and waits for the menu to load over the root. Steps go through SceneButton clicks, an
 * Escape press seen by a BackButton, or direct loader calls. After each step the test runs frames
 * until Settled reports both the loader and the transition canvas idle. Each test ends by checking
 * that the host recorded no exceptions.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NavigationTests
{
    /// <summary>Host part: an object made inactive, its serialized fields set, then activated, as a scene file loads it.</summary>
    public static T Make<T>(string name, Action<T> set = null) where T : Component
    {
        // Unity holds back Awake and OnEnable of a component added to an inactive object until the
        // object is activated, so those callbacks see the fields written by set rather than
        // defaults.
        var go = new GameObject(name);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>Root, then the menu loaded over it; Settings and LevelSelect registered with their InScenes.</summary>
    static void StartAtMenu()
    {
        GameHost.Fresh();
        Scenes.StartRoot();
        // The registered builders run when a scene of that name loads; the Settings one also gives
        // its InScene a canvas object, which the first test expects to become active.
        SceneManager.Register("Settings", () => Scenes.Add<InSceneSettings>("InSceneSettings").canvas = new GameObject("Canvas"));
        SceneManager.Register("LevelSelect", () => Scenes.Add<InSceneDummy>("InSceneDummy"));
        SceneLoader.instance.LoadScene(Scenes.menu);
        // RunUntil reports whether the condition held before the limit in its second argument ran
        // out, so a stalled load fails here rather than in later asserts.
        Assert.True(Host.RunUntil(() => !SceneLoader.instance.isWorking, 3));
        Assert.Same(Scenes.menu, SceneBehaviour.current.mySceneSO);
    }

    static SceneButton Button(Action<SceneButton> set) => Make<SceneButton>("SceneButton", b =>
    {
        // The audio event and both trigger names are emptied before set runs, so each test fills
        // in only the navigation fields it needs.
        b.triggerAudioEvent = b.triggerOnButton = b.triggerOnButton2 = "";
        set(b);
    });

    /// <summary>
    /// A step counts as finished only when the loader and the transition canvas both report idle,
    /// since each has its own isWorking flag.
    /// </summary>
    static bool Settled() => !SceneLoader.instance.isWorking && !TransitionCanvas.instance.isWorking;

    [Fact]
    public void SceneButtonOpensAChildSceneAndEscapeGoesBack()
    {
        StartAtMenu();
        var menuCanvas = UnityEngine.Object.FindObjectOfType<InSceneMenu>().canvas;
        var pauseHud = new GameObject("PauseHud");
        // The HUD is tied to the Settings scene: it starts hidden while only root and menu are
        // loaded, shows once Settings is in the chain, and hides again after going back.
        Make<SceneTreeDependent>("SceneTreeDependent", d => { d.sceneDependentGameObject = pauseHud; d.dependOnSceneSO = Scenes.settings; });
        Assert.False(pauseHud.activeSelf);
        var slice = new LevelSlice { worlds = new[] { 1 }, numLevelsInWorld = 2 };

        Button(b =>
        {
            b.gotoScene = Scenes.settings;
            b.doesSetLevel = true; b.levelInfo = new LevelInfo(1, 1);
            b.doesSetPlayType = true; b.playType = PlayType.challenge;
            b.doesSetLevelSlice = true; b.levelSlice = slice;
        }).Click();
        // Click starts the load at once, so the loader is already busy before any frame runs.
        Assert.True(SceneLoader.instance.isWorking);
        Assert.True(Host.RunUntil(Settled, 3));

        Assert.Equal(new LevelInfo(1, 1), CurrentLevel.levelInfo);
        Assert.Equal(PlayType.challenge, CurrentLevel.playType);
        Assert.Same(slice, CurrentLevel.levelSlice);
        Assert.Same(Scenes.settings, SceneBehaviour.current.mySceneSO);
        // GetSuperScene(1) looks one level up the chain, so the menu is kept as the parent of
        // Settings rather than replaced by it.
        Assert.Same(Scenes.menu, SceneBehaviour.current.GetSuperScene(1));
        Assert.True(UnityEngine.Object.FindObjectOfType<InSceneSettings>().canvas.activeSelf);
        Assert.False(menuCanvas.activeSelf);
        Assert.True(pauseHud.activeSelf);

        Make<BackButton>("BackButton", b => b.clickOnButton = b.clickOnButton2 = "");
        // Escape is held for exactly one frame, which is enough for the BackButton to start a back
        // navigation.
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(SceneLoader.instance.isWorking);
        Assert.True(Host.RunUntil(Settled, 3));

        Assert.Same(Scenes.menu, SceneBehaviour.current.mySceneSO);
        // Going back unloads Settings both in the scene manager and in the SceneBehaviour registry
        // keyed by scene name.
        Assert.False(SceneManager.GetSceneByName("Settings").isLoaded);
        Assert.False(SceneBehaviour.sceneBehaviours["Settings"].isLoaded);
        Assert.True(menuCanvas.activeSelf);
        Assert.False(pauseHud.activeSelf);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ReplaceGoUpAndHideKeepTheChainAndReleaseTheLoader()
    {
        StartAtMenu();
        var menu = UnityEngine.Object.FindObjectOfType<InSceneMenu>();

        // ReplaceScene: LevelSelect gives way to Settings, whose parent is still the menu.
        SceneLoader.instance.LoadScene(Scenes.levelSelect);
        Assert.True(Host.RunUntil(Settled, 3));
        SceneLoader.instance.ReplaceScene(Scenes.settings);
        Assert.True(Host.RunUntil(Settled, 3));
        Assert.Same(Scenes.settings, SceneBehaviour.current.mySceneSO);
        Assert.Same(Scenes.menu, SceneBehaviour.current.GetSuperScene(1));
        // The replaced scene is unloaded, not kept hidden.
        Assert.False(SceneManager.GetSceneByName("LevelSelect").isLoaded);

        // A replace back to a scene in the chain unwinds to it and releases the loader for the next press.
        SceneLoader.instance.LoadScene(Scenes.levelSelect);
        Assert.True(Host.RunUntil(Settled, 3));
        SceneLoader.instance.ReplaceScene(Scenes.menu);
        Assert.True(Host.RunUntil(Settled, 3));
        Assert.Same(Scenes.menu, SceneBehaviour.current.mySceneSO);
        Button(b => b.gotoScene = Scenes.settings).Click();
        Assert.True(Host.RunUntil(Settled, 3));
        Assert.Same(Scenes.settings, SceneBehaviour.current.mySceneSO);

        // A button only clickable in another scene does nothing; one going up a level returns to the menu.
        Button(b => { b.goUpSceneHierarchy = 1; b.onlyClickableInThisScene = Scenes.levelSelect; }).Click();
        // The scene guard stops the click before the loader starts, so isWorking is still false
        // with no frame run.
        Assert.False(SceneLoader.instance.isWorking);
        Button(b => b.goUpSceneHierarchy = 1).Click();
        Assert.True(Host.RunUntil(Settled, 3));
        Assert.Same(Scenes.menu, SceneBehaviour.current.mySceneSO);
        Assert.False(SceneManager.GetSceneByName("Settings").isLoaded);
        Assert.True(menu.canvas.activeSelf);

        // Back from the menu hides it (its unload strategy) and keeps its scene; loading it again shows the same objects.
        SceneLoader.instance.Back();
        Assert.True(Host.RunUntil(Settled, 3));
        Assert.Same(Scenes.root, SceneBehaviour.current.mySceneSO);
        // Unlike Settings, the menu scene stays loaded after Back; only its canvas is turned off.
        Assert.True(SceneManager.GetSceneByName("Menu").isLoaded);
        Assert.False(menu.canvas.activeSelf);
        SceneLoader.instance.LoadScene(Scenes.menu, true);
        Assert.True(Host.RunUntil(Settled, 3));
        // The menu && test checks that the Unity object was not destroyed before its canvas is
        // read.
        Assert.True(menu && menu.canvas.activeSelf);
        Assert.Same(Scenes.menu, SceneBehaviour.current.mySceneSO);
        Assert.Empty(Host.exceptions);
    }
}
