using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The engine's part for the tests: a fresh engine and persistent folder per test, and the root
/// scene's objects as the scene file would hold them. Each test runs in its own process (tests/run),
/// because the game keeps static state.
/// </summary>
public static class GameHost
{
    public static string Fresh()
    {
        Host.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        Resources.rootFolder = Path.Combine(Path.GetDirectoryName(Here()), "..", "Resources");
        return dir;
    }

    static string Here([CallerFilePath] string path = null) => path;

    public static FeaturesManager Features(bool copyLevels = true, bool prefs = false)
    {
        var go = new GameObject("FeaturesManager");
        go.SetActive(false);
        var features = go.AddComponent<FeaturesManager>();
        features.disableCopyLevelsToLocalStorage = !copyLevels;
        features.saveProgressToPlayerPrefs = prefs;
        features.enableChallengeMode = true;
        features.mainLevelSlice = new LevelSlice { worlds = new[] { 1 }, numLevelsInWorld = 20 };
        features.valentinesLevelSlice = new LevelSlice { worlds = new[] { 1 }, numLevelsInWorld = 20 };
        go.SetActive(true);
        return features;
    }
}
