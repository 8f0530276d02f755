/*
 * Asset holding build-wide numbers: version and buildNumber, with defaults.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalBuildSettings", menuName = "SO/GlobalBuildSettings")]
public class GlobalBuildSettingsSO : ScriptableObject
{
    public int version = 2;
    public int buildNumber = 1;
}
