using MoreMountains.NiceVibrations;
using UnityEngine;

/// <summary>
/// Plays haptic feedback while the player has it switched on (PlayerPrefs "haptics", set by
/// SettingsPanel).
/// </summary>
public class HapticsManager : MonoBehaviour
{
    public static HapticsManager instance;

    public int enableHaptics;

    private void Awake()
    {
        instance = this;
        enableHaptics = PlayerPrefs.GetInt("haptics", 0);
    }

    public void Haptic(MyHapticTypes type)
    {
        if (enableHaptics == 1)
        {
            MMVibrationManager.Haptic((HapticTypes)type);
        }
    }
}
