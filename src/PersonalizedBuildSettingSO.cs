/*
 * Asset pointing one personalized build at its scene settings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PersonalizedBuildSetting", menuName = "SO/PersonalBuildSetting")]
public class PersonalizedBuildSettingSO : ScriptableObject
{
    public SceneSettingsSO sceneSettings;
}
