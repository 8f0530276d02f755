/*
 * Pairs the global build settings with one personalized setting.
 */
using UnityEngine;

public class CurrentBuildSettingsSO : ScriptableObject
{
    public GlobalBuildSettingsSO globalSetting;
    public PersonalizedBuildSettingSO personalizedSetting;
}
