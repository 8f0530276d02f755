/*
 * Singleton front end for loading and unloading sub-scenes through SceneBehaviour. Awake reads the
 * scene list from the build settings asset, creates one child object with a SceneBehaviour for
 * each SceneSO, and subscribes to the static load and unload completion events. Each load, replace
 * or back call runs a coroutine with the same pattern. It sets isWorking, optionally waits for
 * TransitionCanvas, asks SceneBehaviour.current to act, then waits until a completion event clears
 * _waitForCallback. All these coroutines share that one flag, so any completion event releases
 * whichever of them is waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader instance;
    /// <summary>
    /// Receives SceneManager.sceneCount before LoadInitialIfNeeded decides what to load.
    /// </summary>
    public static Action<int> OnBeforeOtherScenesLoaded;
    public bool isWorking { get; private set; }

    public CurrentBuildSettingsSO currentBuildSettings;
    public SceneSO dummySceneSO;

    SceneSO initialSceneSO;
    SceneSO[] allScenes;
    /// <summary>
    /// Set to true before each request and cleared by HandleSceneLoadUnloadComplete.
    /// </summary>
    bool _waitForCallback;

    SceneBehaviour[] _sceneBehaviours;

    void Awake()
    {
        instance = this;

        initialSceneSO = currentBuildSettings.personalizedSetting.sceneSettings.initialScene;
        allScenes = currentBuildSettings.personalizedSetting.sceneSettings.allScenes;

        _sceneBehaviours = new SceneBehaviour[allScenes.Length];
        for (var i = 0; i < allScenes.Length; i++)
        {
            var sceneSO = allScenes[i];
            var obj = new GameObject();
            // Each child object is named after its scene's buildName.
            obj.name = sceneSO.buildName;
            var sb = obj.AddComponent<SceneBehaviour>();
            obj.transform.SetParent(transform);
            sb.Initialize(sceneSO);
            _sceneBehaviours[i] = sb;
        }

        SceneBehaviour.OnLoadComplete += HandleSceneLoadUnloadComplete;
        SceneBehaviour.OnUnloadComplete += HandleSceneLoadUnloadComplete;
    }

    public void LoadInitialIfNeeded()
    {
        OnBeforeOtherScenesLoaded?.Invoke(SceneManager.sceneCount);

        // A count of 1 means only this scene is open, so the initial scene is loaded. For example,
        // with 3 scenes already open, each loaded non-root scene is passed to LoadSubScene
        // instead.
        if (SceneManager.sceneCount > 1)
        {
            foreach (var sceneBehaviour in _sceneBehaviours)
            {
                if (sceneBehaviour.myScene.isLoaded && !sceneBehaviour.mySceneSO.isRootScene)
                {
                    SceneBehaviour.current.LoadSubScene(sceneBehaviour.mySceneSO);
                }
            }
        }
        else
        {
            LoadInitial();
        }
    }

    [ContextMenu("Load Initial")]
    public void LoadInitial()
    {
        // The initial load always runs with the fade transition.
        LoadScene(initialSceneSO, true);
    }

    [ContextMenu("Load Dummy")]
    public void LoadDummy()
    {
        LoadScene(dummySceneSO);
    }

    public Coroutine LoadScene(SceneSO sceneSO, bool doTransition = false)
    {
        return StartCoroutine(LoadSceneCr(sceneSO, doTransition));
    }

    IEnumerator LoadSceneCr(SceneSO sceneSO, bool doTransition = false)
    {
        isWorking = true;
        if (doTransition)
        {
            // The load waits until the screen has fully faded before it starts.
            yield return TransitionCanvas.instance.ActivateTransition(true);
        }

        _waitForCallback = true;
        // The returned value is yielded, but the loop below still waits for the completion event.
        yield return SceneBehaviour.current.LoadSubScene(sceneSO);
        while (_waitForCallback)
            yield return null;

        isWorking = false;
    }

    public void ReplaceScene(SceneSO sceneSO)
    {
        StartCoroutine(ReplaceSceneCr(sceneSO));
    }

    IEnumerator ReplaceSceneCr(SceneSO sceneSO)
    {
        isWorking = true;
        // The current scene finishes unloading before the replacement starts loading.
        yield return SceneBehaviour.current.UnloadCr();
        _waitForCallback = true;
        yield return SceneBehaviour.current.LoadSubScene(sceneSO);
        while (_waitForCallback)
            yield return null;

        isWorking = false;
    }

    [ContextMenu("Back")]
    public void Back(bool doTransition = false)
    {
        StartCoroutine(BackCr(doTransition));
    }

    private IEnumerator BackCr(bool doTransition = false)
    {
        isWorking = true;

        if (doTransition)
        {
            yield return TransitionCanvas.instance.ActivateTransition(true);
        }

        // Unload is not yielded here; the wait relies only on the completion event.
        SceneBehaviour.current.Unload();
        _waitForCallback = true;
        while (_waitForCallback)
            yield return null;

        isWorking = false;
    }

    void HandleSceneLoadUnloadComplete(SceneSO sceneSO)
    {
        _waitForCallback = false;
    }

    public bool IsLoaded(SceneSO sceneSO)
    {
        // Looks up the scene by buildName in the static SceneBehaviour.sceneBehaviours collection.
        var sceneBehaviour = SceneBehaviour.sceneBehaviours[sceneSO.buildName];
        return sceneBehaviour.isLoaded;
    }
}
