/*
 * Links scenes into a chain where each SceneBehaviour knows the scene that loaded it and the
 * sub-scene it loaded, all registered by build name. LoadSubScene hides this scene according to
 * its strategy and starts the child's additive async load. Unloading runs upward: a scene hides or
 * unloads itself, lets its parent become active again, and continues up until a target scene is
 * reached. Visibility transitions come from the first InScene component found on a scene's root
 * objects, and completion is reported through OnLoadComplete and OnUnloadComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// SetVisibility returns a coroutine that SceneBehaviour yields on to wait for the transition; null
/// means no wait beyond a frame.
/// </summary>
public abstract class InScene : MonoBehaviour
{
    public abstract Coroutine SetVisibility(bool setVisible);
}

public class InSceneDummy : InScene
{
    public override Coroutine SetVisibility(bool setVisible)
    {
        return null;
    }
}

public class SceneBehaviour : MonoBehaviour
{
    private static readonly bool DEBUG = false;
    /// <summary>
    /// Filled by Initialize and emptied by OnDisable; Dictionary.Add throws if two behaviours share
    /// a build name.
    /// </summary>
    public static Dictionary<string, SceneBehaviour> sceneBehaviours = new Dictionary<string, SceneBehaviour>();
    public static SceneBehaviour current;

    public static event Action<SceneSO> OnLoadComplete;
    public static event Action<SceneSO> OnUnloadComplete;

    public bool isLoaded { get; private set; }
    public SceneSO mySceneSO { get; private set; }
    public Scene myScene { get; private set; }

    public InScene inScene { get; private set; }

    SceneBehaviour _subSceneBehaviour;
    SceneBehaviour _superSceneBehaviour;

    bool _isLoading = false;
    bool _isActive = false;
    
    /// <summary>
    /// Must run before Load or LoadSubScene. An unloaded scene yields an invalid myScene whose
    /// isLoaded is false, which makes LoadCr load it.
    /// </summary>
    public void Initialize(SceneSO sceneSO)
    {
        mySceneSO = sceneSO;

        sceneBehaviours.Add(mySceneSO.buildName, this);

        myScene = SceneManager.GetSceneByName(mySceneSO.buildName);

        if (mySceneSO.isRootScene)
        {
            current = this;
        }
    }

    void OnDisable()
    {
        sceneBehaviours.Remove(mySceneSO.buildName);
    }

    public void Load(SceneBehaviour superSceneBehaviour)
    {
        StartCoroutine(LoadCr(superSceneBehaviour));
    }

    IEnumerator LoadCr(SceneBehaviour superSceneBehaviour)
    {
        yield return null;
        _isLoading = true;
        _superSceneBehaviour = superSceneBehaviour;
        if (!myScene.isLoaded)
        {
            yield return SceneManager.LoadSceneAsync(mySceneSO.buildName, LoadSceneMode.Additive);
            // Fetched again so myScene refers to the scene that has just finished loading.
            myScene = SceneManager.GetSceneByName(mySceneSO.buildName);
        }

        SceneManager.SetActiveScene(myScene);
        current = this;

        yield return SetVisibility(true);
        isLoaded = true;

        _isLoading = false;

        if (OnLoadComplete != null) 
        {
            OnLoadComplete(mySceneSO);
        }
    }

    public Coroutine Unload()
    {
        if (mySceneSO.isRootScene)
        {
            Debug.LogError("Cannot unload root scene");
            return null;
        }
        return StartCoroutine(UnloadCr(null));
    }

    /// <summary>
    /// Without a target, the parent is the target and only this scene unloads. Example: in Root, A,
    /// B, C, calling C's UnloadCr with A unloads C, reactivates B, then B's UnloadUntil unloads B
    /// and reactivates A, where OnUnloadComplete fires with B's SceneSO.
    /// </summary>
    public IEnumerator UnloadCr(SceneSO unloadTargetSceneSO = null)
    {
        if (unloadTargetSceneSO == null)
        {
            unloadTargetSceneSO = _superSceneBehaviour.mySceneSO;
        }

        yield return null;
        _isLoading = true;
        isLoaded = false;
        // Fade-out waits for the hide and then removes the scene. The hide strategy keeps the
        // scene loaded, so a later LoadCr skips the async load and just shows it again.
        switch (mySceneSO.unloadStrategy)
        {
            case UnloadStrategy.unloadAndFadeOut:
                yield return SetVisibility(false);
                yield return SceneManager.UnloadSceneAsync(myScene);
                break;
            case UnloadStrategy.hide:
                yield return SetVisibility(false);
                break;
            default:
                break;
        }

        _superSceneBehaviour.HandleUnloadSubScene();

        if (unloadTargetSceneSO.buildName != _superSceneBehaviour.mySceneSO.buildName)
        {
            _superSceneBehaviour.UnloadUntil(unloadTargetSceneSO);
        }
        else if (OnUnloadComplete != null)
        {
            _isLoading = false;
            OnUnloadComplete(mySceneSO);
        }
        yield return null;
    }

    /// <summary>
    /// Returns null without doing anything for the root scene or when this scene already is the
    /// target.
    /// </summary>
    public Coroutine UnloadUntil(SceneSO sceneSO)
    {
        if (DEBUG)
        {
            Debug.Log("Unload until scene " + sceneSO.buildName + " from scene " + mySceneSO.buildName);
        }

        if (mySceneSO.isRootScene)
        {
            Debug.LogError("Cannot unload root scene");
            return null;
        }

        if (mySceneSO.buildName == sceneSO.buildName)
        {
            return null;
        }

        return StartCoroutine(UnloadCr(sceneSO));
    }

    /// <summary>
    /// The sub-scene must already be registered. An already-loaded sub-scene means unwinding up to
    /// it instead of loading. The returned coroutine covers this scene's hide, or the unwind; the
    /// child's load (OnLoadComplete) or the unwind (OnUnloadComplete) may be over before it ends.
    /// </summary>
    public Coroutine LoadSubScene(SceneSO subSceneSO)
    {
        _subSceneBehaviour = sceneBehaviours[subSceneSO.buildName];

        // The corresponding scene is loaded already.
        if (_subSceneBehaviour.isLoaded)
        {
            if (DEBUG)
            {
                Debug.Log("Scene " + _subSceneBehaviour.name + " already loaded");
            }
            _subSceneBehaviour = null;
            return UnloadUntil(subSceneSO);
        }

        Coroutine cr = null;

        switch (mySceneSO.subsceneStrategy)
        {
            case SubsceneStrategy.hide:
                cr = SetVisibility(false);
                break;
            default:
                break;
        }

        _subSceneBehaviour.Load(this);

        _isActive = false;

        return cr;
    }

    public void HandleUnloadSubScene()
    {
        switch (mySceneSO.subsceneStrategy)
        {
            case SubsceneStrategy.hide:
                // The show transition is started but not waited on.
                SetVisibility(true);
                break;
            default:
                break;
        }

        SceneManager.SetActiveScene(myScene);
        current = this;


        _isActive = true;
    }

    /// <summary>
    /// Uses the first root object that has an InScene component and caches it in inScene; with none
    /// found it returns null.
    /// </summary>
    private Coroutine SetVisibility(bool setVisible)
    {
        inScene = null;
        foreach (var gameObj in myScene.GetRootGameObjects())
        {
            inScene = gameObj.GetComponent<InScene>();
            if (inScene)
            {
                break;
            }
        }

        if (inScene)
        {
            return inScene.SetVisibility(setVisible);
        }

        return null;
    }

    /// <summary>
    /// Walks level steps up the parent chain; level 0 returns this scene's own SceneSO, and a chain
    /// shorter than level returns null.
    /// </summary>
    public SceneSO GetSuperScene(int level)
    {
        var sb = this;
        for (var i = 0; i < level; ++i)
        {
            if (sb)
            {
                sb = sb._superSceneBehaviour;
            }
            else
            {
                return null;
            }
        }
        if (!sb)
        {
            return null;
        }
        return sb.mySceneSO;
    }
}
