using UnityEngine;

/// <summary>
/// The feature flags of this build and its level slices, set on the root scene's object. Awake sets
/// instance before the first level or progress access reads it.
/// </summary>
public class FeaturesManager : MonoBehaviour
{
    public static FeaturesManager instance;

    [Header("Storage")]
    public bool disableCopyLevelsToLocalStorage;
    public bool saveProgressToPlayerPrefs;

    [Header("Features")]
    public bool allowControllerInput;
    public bool enableChallengeMode;
    public bool enableValentinesLevels;
    public bool showSonyLevel;

    [Header("Level slices")]
    public LevelSlice mainLevelSlice;
    public LevelSlice valentinesLevelSlice;

    private void Awake()
    {
        instance = this;
    }
}
