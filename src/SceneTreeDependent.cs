/*
 * Shows or hides a target object according to whether a given scene is loaded, or the opposite
 * when inverselyDependent is set. The check runs on enable and after every scene load or unload
 * completes, reading the loaded flag from SceneBehaviour's table keyed by the scene's build name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTreeDependent : MonoBehaviour
{
    public GameObject sceneDependentGameObject;
    public SceneSO dependOnSceneSO;
    public bool inverselyDependent;

    private void OnEnable()
    {
        SceneBehaviour.OnLoadComplete += HandleSceneChange;
        SceneBehaviour.OnUnloadComplete += HandleSceneChange;
        UpdateState();
    }

    private void OnDisable()
    {
        SceneBehaviour.OnLoadComplete -= HandleSceneChange;
        SceneBehaviour.OnUnloadComplete -= HandleSceneChange;
    }

    private void HandleSceneChange(SceneSO sceneSo)
    {
        UpdateState();
    }

    private void UpdateState()
    {
        var isLoaded = SceneBehaviour.sceneBehaviours[dependOnSceneSO.buildName].isLoaded;
        var shouldBeActive = inverselyDependent ? !isLoaded : isLoaded;
        sceneDependentGameObject.SetActive(shouldBeActive);
    }
}
