/*
 * Asset listing personalized build settings, each with an active flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PersonalizedBuildSettings", menuName = "SO/PersonalBuildSettings")]
public class PersonalizedBuildSettingsSO : ScriptableObject
{
    public PersonalizedBuildListItem[] entries;
}
