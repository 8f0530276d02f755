/*
 * Tracks the level being played, its saved progress and the slice of worlds the player may move
 * through, and raises OnChangeCurrentLevel whenever the level is set. Level counts come from
 * BlueprintHolder.levelCount and progress from ProgressLoaderSaver. Switching save file reloads
 * the current level from the new save.
 */
using System;

public static class CurrentLevel 
{
    public static LevelInfo levelInfo { get; private set; }
    public static WorldInfo worldInfo { get { return BlueprintHolder.GetWorldInfo(levelInfo.worldNum); } }
    public static LevelProgress progress { get; private set; }
    public static LevelSlice levelSlice { get; private set; }
    /// <summary>
    /// Story and challenge play keep separate stats within the same progress record.
    /// </summary>
    public static LevelStats currentStats { get { return playType == PlayType.challenge ? progress.levelStatsChallenge : progress.levelStats; } }

    public static Action OnChangeCurrentLevel;

    public static PlayType playType;

    static Action ct;

    static CurrentLevel()
    {
        InitCurrentLevel();

        // Each save-file change re-reads the current level and resets playType to story.
        ProgressLoaderSaver.OnChangeSaveFile += HandleChangeSaveFile;
    }

    private static void InitCurrentLevel()
    {
        levelInfo = ProgressLoaderSaver.GetCurrentLevel();
        progress = ProgressLoaderSaver.GetLevelProgress(levelInfo);
        playType = PlayType.story;

        if(OnChangeCurrentLevel != null) OnChangeCurrentLevel();
    }

    public static void SetLevel(LevelInfo level)
    {
        levelInfo = level;
        ProgressLoaderSaver.SetCurrentLevel(level);
        progress = ProgressLoaderSaver.GetLevelProgress(levelInfo);

        if(OnChangeCurrentLevel != null) OnChangeCurrentLevel();
    }

    public static void SetLevelSlice(LevelSlice newLevelSlice)
    {
        levelSlice = newLevelSlice;

        if(!levelSlice.IsWithinSlice(levelInfo))
        {
            // Leaving the slice jumps to the first level of the slice's first world.
            SetLevel(new LevelInfo(levelSlice.worlds[0], 0));
        }
    }

    public static bool NextLevel()
    {
        LevelInfo nextLevelInfo;

        if(CheckNextLevel(out nextLevelInfo))
        {
            SetLevel(nextLevelInfo);
            return true;
        }

        return false;
    }

    public static bool CheckNextLevel()
    {
        LevelInfo nextLevelInfo;
        return CheckNextLevel(out nextLevelInfo);
    }

    /// <summary>
    /// Example: at 2/4 with world 2 holding 5 levels, the next level is 3/0, which is refused if
    /// world 3 lies past the slice's last world. The out value is set even when false is returned.
    /// </summary>
    public static bool CheckNextLevel(out LevelInfo nextLevelInfo)
    {
        nextLevelInfo = new LevelInfo(levelInfo.worldNum, levelInfo.levelNum + 1);

        if(nextLevelInfo.levelNum >= BlueprintHolder.levelCount[nextLevelInfo.worldNum])
        {
            nextLevelInfo = new LevelInfo(nextLevelInfo.worldNum + 1, 0); 

            if(nextLevelInfo.worldNum > levelSlice.worlds[levelSlice.worlds.Length - 1])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Steps back only within the current world. At level 0 it returns false rather than crossing
    /// into the previous world.
    /// </summary>
    public static bool PreviousLevel()
    {
        if(levelInfo.levelNum - 1 < 0)
        {
            return false;
        }

        SetLevel(new LevelInfo(levelInfo.worldNum, levelInfo.levelNum - 1));
        return true;
    }

    private static void HandleChangeSaveFile()
    {
        InitCurrentLevel();
    }
}
