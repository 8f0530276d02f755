/*
 * Builds in code what the start scenes would hold: CreateSceneSettings makes one SceneSO per scene
 * name and keeps it in all, and StartRoot registers builders so that loading "Root", "Splash" or
 * "Menu" runs BuildRoot, BuildSplash or BuildMenu. The order matters, because BuildRoot copies
 * every entry of all into the scene settings and points the loader at the splash SceneSO, so the
 * settings must exist before Root loads. StartRoot then requests Root and runs one host frame,
 * after which Program already reads the current level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the start: the scene settings (one SceneSO per scene the code loads) and
/// what the root, splash and menu scenes hold, made the way their scene files would hold them.
/// Other scenes are registered by whoever needs them (the tests).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Keyed by build name; Scene overwrites an entry with the same name, and CreateSceneSettings
    /// clears the map first, so a second StartRoot starts from a fresh set of SceneSO instances.
    /// </summary>
    public static readonly Dictionary<string, SceneSO> all = new Dictionary<string, SceneSO>();

    /// <summary>
    /// Each of these is replaced by a new instance on every CreateSceneSettings call; code that
    /// kept an earlier instance still holds the old one, which is no longer in all.
    /// </summary>
    public static SceneSO root, splash, menu, levelSelect, level, levelBase, builder, comic, settings, complete, end, pcReminder;

    /// <summary>
    /// Defaults give a non-root scene that unloads with a fade and hides its subscenes; both name
    /// and buildName get the build name, and the result is also stored in all.
    /// </summary>
    static SceneSO Scene(string buildName, bool isRoot = false, UnloadStrategy unload = UnloadStrategy.unloadAndFadeOut, SubsceneStrategy sub = SubsceneStrategy.hide)
    {
        var so = ScriptableObject.CreateInstance<SceneSO>();
        so.name = so.buildName = buildName;
        so.isRootScene = isRoot;
        so.unloadStrategy = unload;
        so.subsceneStrategy = sub;
        all[buildName] = so;
        return so;
    }

    public static void CreateSceneSettings()
    {
        all.Clear();
        root = Scene("Root", true);
        splash = Scene("Splash");
        menu = Scene("Menu", unload: UnloadStrategy.hide);
        levelSelect = Scene("LevelSelect");
        level = Scene("Level", sub: SubsceneStrategy.none);
        levelBase = Scene("LevelBase", sub: SubsceneStrategy.none);
        builder = Scene("Builder", sub: SubsceneStrategy.none);
        comic = Scene("Comic");
        settings = Scene("Settings", sub: SubsceneStrategy.none);
        complete = Scene("Complete", sub: SubsceneStrategy.none);
        end = Scene("End");
        pcReminder = Scene("PcReminder");
    }

    /// <summary>
    /// Puts a new GameObject with component T under parent; with a null parent it stays at the
    /// scene root, and SetParent with false keeps its local position, rotation and scale as they
    /// are.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>Registers the root, splash and menu scenes and loads the root scene.</summary>
    public static void StartRoot(bool saveProgressToPlayerPrefs = false)
    {
        CreateSceneSettings();
        // The lambda captures the flag, so the value passed to StartRoot is the one BuildRoot
        // applies whenever Root is built.
        SceneManager.Register("Root", () => BuildRoot(saveProgressToPlayerPrefs));
        SceneManager.Register("Splash", BuildSplash);
        SceneManager.Register("Menu", BuildMenu);
        // Host.Frame runs right after the load request, before StartRoot returns to its caller.
        SceneManager.LoadScene("Root");
        Host.Frame();
    }

    static void BuildRoot(bool saveProgressToPlayerPrefs)
    {
        var features = Add<FeaturesManager>("FeaturesManager");
        features.saveProgressToPlayerPrefs = saveProgressToPlayerPrefs;
        features.enableChallengeMode = true;
        features.mainLevelSlice = new LevelSlice { worlds = new[] { 1 }, numLevelsInWorld = 20 };
        features.valentinesLevelSlice = new LevelSlice { worlds = new[] { 1 }, numLevelsInWorld = 20 };

        var cameraManager = Add<CameraManager>("CameraManager");
        cameraManager.cam = Add<Camera>("Main Camera");
        cameraManager.cam.tag = "MainCamera";
        cameraManager.cam.transform.position = new Vector3(0, 0, -10);
        Add<HapticsManager>("HapticsManager");
        Add<AnalyticsManager>("AnalyticsManager");
        Add<AppleTvControllerManager>("AppleTvControllerManager");
        Add<EventSystem>("EventSystem");

        // Passing RectTransform and Canvas to the constructor makes the transition object a UI
        // object from the start; the background and zoom effect are then added as its children.
        var transitionGo = new GameObject("TransitionCanvas", typeof(RectTransform), typeof(Canvas));
        var transition = transitionGo.AddComponent<TransitionCanvas>();
        transition.transitionInTime = 0.3f;
        transition.transitionOutTime = 0.3f;
        transition.outsideColorKey = "transition";
        transition.fadeCanvas = transitionGo.AddComponent<CanvasGroup>();
        transition.bg = Add<Image>("Bg", transitionGo.transform);
        transition.transitionZoomEffect = Add<TransitionZoomEffect>("ZoomEffect", transitionGo.transform);

        var settingsSO = ScriptableObject.CreateInstance<SceneSettingsSO>();
        settingsSO.initialScene = splash;
        // Copies the values of all as they are at this moment, so scenes that other code registers
        // later are not in allScenes.
        settingsSO.allScenes = new List<SceneSO>(all.Values).ToArray();
        var personalized = ScriptableObject.CreateInstance<PersonalizedBuildSettingSO>();
        personalized.sceneSettings = settingsSO;
        var buildSettings = ScriptableObject.CreateInstance<CurrentBuildSettingsSO>();
        buildSettings.personalizedSetting = personalized;
        buildSettings.globalSetting = ScriptableObject.CreateInstance<GlobalBuildSettingsSO>();
        var loaderGo = new GameObject("SceneLoader");
        // The loader object stays inactive while SceneLoader is added, so its Awake and OnEnable
        // wait until SetActive(true), by which time currentBuildSettings and dummySceneSO are
        // already set.
        loaderGo.SetActive(false);
        var loader = loaderGo.AddComponent<SceneLoader>();
        loader.currentBuildSettings = buildSettings;
        loader.dummySceneSO = splash;
        loaderGo.SetActive(true);

        Add<SetInitialCurrentLevel>("SetInitialCurrentLevel");
        Add<MyLocalizationManager>("MyLocalizationManager");
    }

    static void BuildSplash()
    {
        var inScene = Add<InSceneSplash>("InSceneSplash");
        inScene.splashTime = 1f;
        // Points at the menu SceneSO from CreateSceneSettings, the one registered under "Menu" in
        // StartRoot.
        inScene.sceneToLoad = menu;
    }

    static void BuildMenu()
    {
        var inScene = Add<InSceneMenu>("InSceneMenu");
        inScene.canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        inScene.ymerStuff = new GameObject("YmerStuff");
        inScene.pcReminder = Add<PcReminder>("PcReminder");
        // The reminder starts inactive; PcReminder's own summary says InSceneMenu shows it each
        // time the menu appears.
        inScene.pcReminder.gameObject.SetActive(false);
    }
}
