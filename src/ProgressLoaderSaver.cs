/*
 * Keeps one ProgressInfo in memory for the selected save slot and writes it back to storage after
 * every change. The static constructor reads the slot index and loads it, and SetSaveFile saves
 * the old slot before loading the new one. CompleteLevel and GetLevelProgress find or add a
 * per-level entry by LevelInfo equality, then save. World and overall totals are rebuilt from that
 * list only while a dirty flag is set, and loading or completing a level sets it.
 * FeaturesManager.instance.saveProgressToPlayerPrefs picks PlayerPrefs JSON or a disk file on
 * every load and save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ProgressLoaderSaver
{
    /// <summary>
    /// Raised after the active slot changes or a slot is cleared, once in-memory progress has been
    /// reloaded where needed.
    /// </summary>
    public static Action OnChangeSaveFile;

    /// <summary>
    /// Index into PROGRESS_PLAYERPREFS, 0 to 2, persisted under the "SaveFile" key.
    /// </summary>
    public static int currentSaveFile { get; private set; }

    private static readonly string[] PROGRESS_PLAYERPREFS = new[] { "Progress", "Progress2", "Progress3" };

    private static readonly bool DEBUG = false;

    /// <summary>
    /// Runs before the first member access, so _progress is loaded before any public method uses
    /// it; a missing "SaveFile" key selects slot 0.
    /// </summary>
    static ProgressLoaderSaver()
    {
        currentSaveFile = PlayerPrefs.GetInt("SaveFile", 0);
        LoadProgress();
    }

    public static void SetSaveFile(int saveFile)
    {
        if (saveFile < 0 || saveFile > 2)
        {
            Debug.LogError("Unknown save file " + saveFile);
            return;
        }

        // Saving before currentSaveFile changes writes pending progress to the old slot; reversing
        // the order would copy it into the new slot.
        SaveProgress();
        PlayerPrefs.SetInt("SaveFile", saveFile);
        currentSaveFile = saveFile;

        LoadProgress();

        if (OnChangeSaveFile != null)
        {
            OnChangeSaveFile();
        }
    }

    /// <summary>
    /// Removes the slot's PlayerPrefs key and its disk file.
    /// </summary>
    public static void ClearSaveFile(int saveFile)
    {
        PlayerPrefs.DeleteKey(PROGRESS_PLAYERPREFS[saveFile]);
        File.Delete(GetProgressPath(saveFile));

        // When the cleared slot is active, reload so the in-memory progress reflects the deletion.
        if (saveFile == currentSaveFile)
        {
            LoadProgress();
        }

        if (OnChangeSaveFile != null)
        {
            OnChangeSaveFile();
        }
    }

    public static Action<LevelInfo, LevelStats, bool> OnCompleteLevel;
    /// <summary>
    /// Merges newStats into the level's entry through LevelProgress.Complete and returns the stats
    /// it reports, creating the entry first on a miss; every call marks totals dirty and saves.
    /// </summary>
    public static LevelStats CompleteLevel(LevelInfo levelInfo, LevelStats newStats, bool isChallenge)
    {
        var stats = new LevelStats(true);

        bool foundLevel = false;
        foreach (var p in _progress.progresses)
        {
            if (p.levelInfo.Equals(levelInfo))
            {
                stats = p.Complete(newStats, isChallenge);
                foundLevel = true;
                break;
            }
        }

        if (!foundLevel)
        {
            var newLevel = new LevelProgress
            {
                levelInfo = levelInfo
            };
            stats = newLevel.Complete(newStats, isChallenge);
            _progress.progresses.Add(newLevel);
        }
        _totalProgressDirtyFlag = true;

        SaveProgress();

        if (OnCompleteLevel != null)
        {
            OnCompleteLevel(levelInfo, newStats, isChallenge);
        }

        return stats;
    }

    /// <summary>
    /// A miss adds an empty entry and saves, so later lookups and GetTotalProgress see it and equal
    /// LevelInfo values never get two entries through these methods.
    /// </summary>
    public static LevelProgress GetLevelProgress(LevelInfo levelInfo)
    {
        foreach (var p in _progress.progresses)
        {
            if (p.levelInfo.Equals(levelInfo))
            {
                return p;
            }
        }

        var newLevel = new LevelProgress
        {
            levelInfo = levelInfo
        };
        _progress.progresses.Add(newLevel);

        SaveProgress();

        return newLevel;
    }

    public struct WorldProgress
    {
        public int worldNum;
        public int levelsCompleted;
        public int levelsInWorld;
        public float totalTime;
        public float totalRealtime;
        public int totalJumps;
        public int challengesCompleted;
        public int gems;
        public int superGems;
    };
    public struct TotalProgress
    {
        public int totalLevelsCompleted;
        public int totalChallengesCompleted;
        public int totalGemsCollected;
        public int totalSuperGemsCollected;
        public float totalPercentage;
    };

    /// <summary>
    /// True when the cached totals no longer match _progress; starts true so the first query builds
    /// them.
    /// </summary>
    private static bool _totalProgressDirtyFlag = true;
    private static TotalProgress _totalProgress;
    private static ProgressInfo _progress;

    /// <summary>
    /// Holds only worlds with at least one completed level and is rebuilt from scratch on each
    /// recompute.
    /// </summary>
    private static Dictionary<int, WorldProgress> _worldProgresses = new Dictionary<int, WorldProgress>();

    /// <summary>
    /// A world with no completed level gets a zeroed WorldProgress carrying only worldNum.
    /// </summary>
    public static WorldProgress GetWorldProgress(int world)
    {
        if (_totalProgressDirtyFlag)
        {
            GetTotalProgress();
        }

        if (!_worldProgresses.ContainsKey(world))
        {
            return new WorldProgress
            {
                worldNum = world
            };
        }

        return _worldProgresses[world];
    }

    public static TotalProgress GetTotalProgress()
    {
        if (!_totalProgressDirtyFlag)
        {
            return _totalProgress;
        }

        _totalProgress = new TotalProgress();

        _worldProgresses.Clear();
        foreach (var levelProgress in _progress.progresses)
        {
            // Entries whose normal stats are not completed contribute nothing, challenge stats
            // included.
            if (!levelProgress.levelStats.isCompleted)
            {
                continue;
            }

            if (!_worldProgresses.ContainsKey(levelProgress.levelInfo.worldNum))
            {
                _worldProgresses.Add(levelProgress.levelInfo.worldNum, new WorldProgress
                {
                    worldNum = levelProgress.levelInfo.worldNum
                });
            }
            var wp = _worldProgresses[levelProgress.levelInfo.worldNum];
            wp.levelsInWorld++;

            wp.levelsCompleted += levelProgress.levelStats.isCompleted ? 1 : 0;
            wp.challengesCompleted += levelProgress.levelStatsChallenge.isCompleted ? 1 : 0;

            foreach (var g in levelProgress.levelStats.gems)
            {
                wp.gems += g ? 1 : 0;
            }
            foreach (var g in levelProgress.levelStatsChallenge.gems)
            {
                wp.gems += g ? 1 : 0;
            }

            wp.totalJumps += levelProgress.levelStats.jumps;

            wp.totalTime += levelProgress.levelStats.time;

            wp.totalRealtime += levelProgress.levelStats.realtime;
            wp.superGems += levelProgress.levelStats.superGem ? 1 : 0;
            wp.superGems += levelProgress.levelStatsChallenge.superGem ? 1 : 0;

            // WorldProgress is a struct, so the modified copy must be written back or the sums are
            // lost.
            _worldProgresses[levelProgress.levelInfo.worldNum] = wp;
            _totalProgress.totalLevelsCompleted += levelProgress.levelStats.isCompleted ? 1 : 0;
            _totalProgress.totalChallengesCompleted += levelProgress.levelStatsChallenge.isCompleted ? 1 : 0;

            _totalProgress.totalSuperGemsCollected += levelProgress.levelStats.superGem ? 1 : 0;
            _totalProgress.totalSuperGemsCollected += levelProgress.levelStatsChallenge.superGem ? 1 : 0;

            foreach (var g in levelProgress.levelStats.gems)
            {
                _totalProgress.totalGemsCollected += g ? 1 : 0;
            }
            foreach (var g in levelProgress.levelStatsChallenge.gems)
            {
                _totalProgress.totalGemsCollected += g ? 1 : 0;
            }
        }

        // Weighted sum of four ratios whose weights add up to 1. Example: 40 levels, 20 challenges,
        // 240 gems and 80 super gems give 40/80*0.5 + 20/80*0.2 + 240/480*0.2 + 80/160*0.1 =
        // 0.25 + 0.05 + 0.1 + 0.05 = 0.45.
        var maxLevels = 80f;
        _totalProgress.totalPercentage =
                _totalProgress.totalLevelsCompleted / maxLevels * 0.5f +
                _totalProgress.totalChallengesCompleted / maxLevels * 0.2f +
                _totalProgress.totalGemsCollected / (maxLevels * 6) * 0.2f +
                (_totalProgress.totalSuperGemsCollected / (maxLevels * 2)) * 0.1f;

        _totalProgressDirtyFlag = false;
        return _totalProgress;
    }

    /// <summary>
    /// With PlayerPrefs storage on, a missing slot key falls back to the disk file; otherwise only
    /// the disk file is read.
    /// </summary>
    private static void LoadProgress()
    {
        _totalProgressDirtyFlag = true;

        if (FeaturesManager.instance.saveProgressToPlayerPrefs)
        {
            if (!LoadProgressPlayerPrefs())
            {
                LoadProgressDisk();
            }
        }
        else
        {
            LoadProgressDisk();
        }

        if (DEBUG)
        {
            foreach (var p in _progress.progresses)
            {
                Debug.Log("Loaded " + p.levelInfo.worldNum + " - " + p.levelInfo.levelNum + "\nJumps: " + p.levelStats.jumps);
            }
        }

        // One-time migration guarded by a PlayerPrefs flag per slot (NewChallengeHearts,
        // NewChallengeHearts2, NewChallengeHearts3): the first load of a slot with its flag unset
        // runs InjectChallengeHearts on every entry of the slot, saves, then sets the flag.
        var heartsFlag = PROGRESS_PLAYERPREFS[currentSaveFile].Replace("Progress", "NewChallengeHearts");
        if (PlayerPrefs.GetInt(heartsFlag, 0) == 0)
        {
            Debug.Log("updating old challenge hearts!");
            foreach (var p in _progress.progresses)
            {
                p.InjectChallengeHearts();
            }
            SaveProgress();

            PlayerPrefs.SetInt(heartsFlag, 1);
        }
    }

    /// <summary>
    /// An absent or empty string yields fresh empty progress and false, so the caller tries disk.
    /// </summary>
    private static bool LoadProgressPlayerPrefs()
    {
        var progressString = PlayerPrefs.GetString(PROGRESS_PLAYERPREFS[currentSaveFile], string.Empty);
        if (progressString == string.Empty)
        {
            if (DEBUG)
            {
                Debug.Log("Failed to load progress from PlayerPrefs");
            }
            _progress = new ProgressInfo();
            _totalProgressDirtyFlag = true;
            return false;
        }

        if (DEBUG)
        {
            Debug.Log(progressString);
        }

        _progress = JsonUtility.FromJson<ProgressInfo>(progressString);
        return true;
    }

    /// <summary>
    /// Returns false with fresh empty progress when the file is absent or reading or parsing
    /// throws, and true otherwise; an empty file also gives fresh empty progress.
    /// </summary>
    private static bool LoadProgressDisk()
    {
        var progressFilePath = GetProgressPath(currentSaveFile);

        try
        {
            if (!File.Exists(progressFilePath))
            {
                if (DEBUG)
                {
                    Debug.LogWarning("Failed to load progress from: " + progressFilePath);
                }
                _progress = new ProgressInfo();
                return false;
            }

            using (FileStream fs = new FileStream(progressFilePath, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    var s = sr.ReadToEnd();
                    if (DEBUG)
                    {
                        Debug.Log(s);
                    }

                    _progress = JsonUtility.FromJson<ProgressInfo>(s) ?? new ProgressInfo();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to read progress from " + progressFilePath + ": " + e.Message);
            _progress = new ProgressInfo();
            return false;
        }

        return true;
    }

    private static void SaveProgress()
    {
        if (FeaturesManager.instance.saveProgressToPlayerPrefs)
        {
            SaveProgressPlayerPrefs();
        }
        else
        {
            SaveProgressDisk();
        }
    }

    private static void SaveProgressPlayerPrefs()
    {
        PlayerPrefs.SetString(PROGRESS_PLAYERPREFS[currentSaveFile], JsonUtility.ToJson(_progress));
    }

    private static void SaveProgressDisk()
    {
        var progressFilePath = GetProgressPath(currentSaveFile);

        // FileMode.Create truncates an existing file, so each save fully replaces the previous
        // contents.
        using (FileStream fs = new FileStream(progressFilePath, FileMode.Create))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(JsonUtility.ToJson(_progress));
            }
        }
    }

    public static void SetCurrentLevel(LevelInfo currentLevel)
    {
        _progress.currentLevel = currentLevel;

        SaveProgress();
    }

    public static LevelInfo GetCurrentLevel()
    {
        return _progress.currentLevel;
    }

    /// <summary>
    /// Uncompleted levels in the slice are compared with a sentinel of the last slice world at
    /// level 99, keeping the smallest ToInt. Completed ones keep the largest. Any uncompleted level
    /// wins over completed ones. With no loaded level in the slice, level 0 of the first world is
    /// returned. GetLevelProgress here adds and saves entries for levels not seen before.
    /// </summary>
    public static LevelInfo GetCurrentLevelInSlice(LevelSlice levelSlice)
    {
        var ret = new LevelInfo(levelSlice.worlds[levelSlice.worlds.Length - 1], 99);
        var foundUncompletedLevel = false;

        var lastCompletedLevel = new LevelInfo(levelSlice.worlds[0], 0);

        foreach (var l in BlueprintHolder.loadedLevels)
        {
            if (levelSlice.IsWithinSlice(l))
            {
                var lp = GetLevelProgress(l);

                if (!lp.levelStats.isCompleted)
                {
                    //firstUncompletedLevel
                    if (lp.levelInfo.ToInt() < ret.ToInt())
                    {
                        ret = lp.levelInfo;
                        foundUncompletedLevel = true;
                    }
                }
                else if (lp.levelInfo.ToInt() > lastCompletedLevel.ToInt())
                {
                    lastCompletedLevel = lp.levelInfo;
                }
            }
        }

        if (foundUncompletedLevel)
        {
            return ret;
        }
        return lastCompletedLevel;
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll removes every key, including all slots, the slot index and the
    /// NewChallengeHearts flags; the slots' disk files are deleted too.
    /// </summary>
    public static void ResetProgress()
    {
        _progress = new ProgressInfo();
        _totalProgressDirtyFlag = true;
        for (var i = 0; i < PROGRESS_PLAYERPREFS.Length; i++)
        {
            File.Delete(GetProgressPath(i));
        }
        SaveProgress();
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Each CompleteLevel call saves and raises OnCompleteLevel, so every loaded level costs two
    /// saves here.
    /// </summary>
    public static void UnlockAll()
    {
        var myLevelStats = new LevelStats(true)
        {
            isCompleted = true,
            time = 10,
            jumps = 10,
            realtime = 10,
            gems = new[] { true, true, true },
            superGem = true
        };

        foreach (var l in BlueprintHolder.loadedLevels)
        {
            CompleteLevel(l, myLevelStats, false);
            CompleteLevel(l, myLevelStats, true);
        }
    }

    public static void UnlockSlice(LevelSlice levelSlice)
    {
        var myLevelStats = new LevelStats(true)
        {
            isCompleted = true,
            time = 10,
            jumps = 10,
            realtime = 10,
            gems = new[] { true, true, true },
            superGem = true
        };

        foreach (var l in BlueprintHolder.loadedLevels)
        {
            if (levelSlice.IsWithinSlice(l))
            {
                CompleteLevel(l, myLevelStats, false);
                CompleteLevel(l, myLevelStats, true);
            }
        }
    }

    /// <summary>
    /// One file per save slot under Application.persistentDataPath, named after the slot's
    /// PlayerPrefs key: progress.json, progress2.json, progress3.json.
    /// </summary>
    private static string GetProgressPath(int saveFile)
    {
        return GetRootDirectory() + "/" + PROGRESS_PLAYERPREFS[saveFile].ToLowerInvariant() + ".json";
    }

    private static string GetRootDirectory()
    {
        return Application.persistentDataPath;
    }
}
