/*
 * Asset naming the starting scene and a list of all scenes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SceneSettings", menuName = "SO/SceneSettings")]
public class SceneSettingsSO : ScriptableObject
{
    public SceneSO initialScene;
    public SceneSO[] allScenes;
}
