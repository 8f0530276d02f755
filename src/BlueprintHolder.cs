/*
 * Keeps an in-memory cache of level blueprints keyed by LevelInfo, along with the list of known
 * worlds and how many levels each holds. The static constructor fills this cache in one of two
 * ways, depending on a feature flag. Normally it copies bundled levels from Resources into local
 * storage when no pack info file exists or the bundled pack is newer, then loads from local
 * storage. Otherwise it reads directly from Resources and writes nothing to disk. Swap, move,
 * delete and duplicate re-key blueprints in the dictionary and write them back through
 * LevelLoaderSaver, and each save can raise the stored world pack modified stamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class BlueprintHolder 
{
    /// <summary>
    /// Upper bound on the world numbers probed: worlds 0 through 19 are checked, both in local
    /// storage and in Resources.
    /// </summary>
    public static readonly int WORLDS_TO_LOAD = 20;

    /// <summary>
    /// Every LevelInfo that has passed through AddToHolder.
    /// </summary>
    public static List<LevelInfo> loadedLevels { get; private set; }
    public static List<WorldInfo> loadedWorlds { get; private set; }
    /// <summary>
    /// World number to number of levels. Level numbers in a world are expected to run 0..count-1
    /// with no gaps.
    /// </summary>
    public static Dictionary<int, int> levelCount { get; private set; }

    /// <summary>
    /// Keyed by each blueprint's current LevelInfo. Whenever a blueprint's levelInfo changes, its
    /// entry must be removed and re-added under the new key.
    /// </summary>
    private static Dictionary<LevelInfo, Blueprint> _blueprints = new Dictionary<LevelInfo, Blueprint>();
    /// <summary>
    /// Pack info as last read from disk, whose modified stamp is compared against the bundled pack
    /// and against blueprint edits.
    /// </summary>
    private static WorldPackInfo _worldPackInfo;

    static BlueprintHolder()
    {
        levelCount = new Dictionary<int, int>();
        loadedLevels = new List<LevelInfo>();
        loadedWorlds = new List<WorldInfo>();

        if(!FeaturesManager.instance.disableCopyLevelsToLocalStorage)
        {
            // With no pack info file yet, bundled levels are copied to local storage first.
            // UpdateAllWorlds writes the pack info file at its end.
            if(!LevelLoaderSaver.WorldPackInfoExistsInFile())
            {
                UpdateWorldsFromResources();
            }

            _worldPackInfo = LevelLoaderSaver.LoadWorldPackInfoFromFile();

            // When the bundled pack's stamp is newer than the local one, local files are refreshed
            // from Resources and the bundled stamp is adopted.
            WorldPackInfo resourcePackInfo = LevelLoaderSaver.LoadWorldPackInfoFromResources();
            if(resourcePackInfo.modified > _worldPackInfo.modified)
            {
                UpdateWorldsFromResources();
                _worldPackInfo = resourcePackInfo;
            }

            // A world counts as present only if its level 0 file exists. Gaps are skipped, so
            // worlds 0, 1 and 3 can load while 2 is absent.
            for(int i = 0; i < WORLDS_TO_LOAD; i++)
            {
                if(LevelLoaderSaver.LevelExistsInFile(i, 0))
                {
                    loadedWorlds.Add(LevelLoaderSaver.LoadWorldFromFile(i));
                }
            }

            foreach(var world in loadedWorlds)
            {
                // Counts consecutive level files from 0. For example, files 000, 001, 002 and 004
                // give a count of 3, and 004 is not loaded by LoadAllBlueprints.
                int i = 0;
                while(LevelLoaderSaver.LevelExistsInFile(world.worldNum, i)) i++;

                levelCount.Add(world.worldNum, i);
            }

            LoadAllBlueprints();
        }
        else
        {
            // Each world's level count here is the number of blueprint assets found, and
            // blueprints are cached under the LevelInfo stored in their JSON.
            WorldPack worldPack = LevelLoaderSaver.LoadAllWorldsFromResources(WORLDS_TO_LOAD);

            foreach(World world in worldPack.worlds)
            {
                loadedWorlds.Add(world.worldInfo);
                levelCount.Add(world.worldInfo.worldNum, world.blueprints.Count);
            }

            foreach(World world in worldPack.worlds)
            {
                foreach(Blueprint blueprint in world.blueprints)
                {
                    AddToHolder(blueprint);
                }
            }
        }
    }

    /// <summary>
    /// Loads levels 0..count-1 of every loaded world into the cache. It must run after levelCount
    /// is filled.
    /// </summary>
    private static void LoadAllBlueprints()
    {
        foreach(var world in loadedWorlds)
        {
            for(int i = 0; i < levelCount[world.worldNum]; i++)
            {
                LoadBlueprintFromFile(new LevelInfo(world.worldNum, i));
            }
        }
    }

    /// <summary>
    /// Returns the cached blueprint, or on a miss reads it from disk and caches it.
    /// </summary>
    public static Blueprint GetBlueprint(LevelInfo levelInfo)
    {
        if(_blueprints.TryGetValue(levelInfo, out Blueprint blueprint))
        {
            return blueprint;
        }
        else
        {
            return LoadBlueprintFromFile(levelInfo);
        }
    }

    private static Blueprint LoadBlueprintFromFile(LevelInfo levelInfo)
    {
        Blueprint blueprint = LevelLoaderSaver.LoadLevelFromFile(levelInfo.worldNum, levelInfo.levelNum);

        if(blueprint == null)
        {
            Debug.LogError($"Blueprint doesn't exist");
            return null;
        }

        // The file location is treated as authoritative. A mismatching stored LevelInfo is
        // overwritten in memory only, not on disk, before caching.
        if(!blueprint.levelInfo.Equals(levelInfo))
        {
            Debug.LogWarningFormat("blueprint levelinfo doesn't match filename and folder for {0}/{1}", levelInfo.worldNum, levelInfo.levelNum);
            blueprint.levelInfo = levelInfo;
        }

        AddToHolder(blueprint);

        return blueprint;
    }

    /// <summary>
    /// Adds the blueprint to both the dictionary and loadedLevels. The duplicate check only logs,
    /// and Dictionary.Add then throws ArgumentException for a key already present.
    /// </summary>
    private static void AddToHolder(Blueprint blueprint)
    {
        if(IsHoldingBlueprint(blueprint.levelInfo))
        {
            Debug.LogError("Already holding this blueprint");
        }

        _blueprints.Add(blueprint.levelInfo, blueprint);
        loadedLevels.Add(blueprint.levelInfo);
    }

    private static bool IsHoldingBlueprint(LevelInfo levelInfo)
    {
        return _blueprints.ContainsKey(levelInfo);
    }

    /// <summary>
    /// True when the level is cached or its file exists on disk.
    /// </summary>
    public static bool DoesLevelExist(LevelInfo levelInfo)
    {
        return IsHoldingBlueprint(levelInfo) || LevelLoaderSaver.LevelExistsInFile(levelInfo.worldNum, levelInfo.levelNum);
    }

    /// <summary>
    /// Swaps the positions of two cached levels by exchanging their LevelInfo values and saving
    /// both.
    /// </summary>
    public static void SwapBlueprints(LevelInfo li1, LevelInfo li2)
    {
        if(!_blueprints.TryGetValue(li1, out Blueprint bp1))
        {
            Debug.LogError("Blueprint " + li1.worldNum + "/" + li1.levelNum + " did not exist");
        }

        if(!_blueprints.TryGetValue(li2, out Blueprint bp2))
        {
            Debug.LogError("Blueprint " + li2.worldNum + "/" + li2.levelNum + " did not exist");
        }

        SwapBlueprints(bp1, bp2);
    }

    private static void SwapBlueprints(Blueprint bp1, Blueprint bp2)
    {
        if(!IsHoldingBlueprint(bp1.levelInfo) || !IsHoldingBlueprint(bp2.levelInfo))
        {
            Debug.LogError("Can't swap two levels that are not loaded");
        }

        // Example: bp1 at 0/2 and bp2 at 0/5 end up as bp1 at 0/5 and bp2 at 0/2.
        var temp = bp1.levelInfo;
        bp1.levelInfo = bp2.levelInfo;
        bp2.levelInfo = temp;

        // Both keys are removed before either is re-added. Adding first would collide with the
        // other blueprint's key, which is still present.
        _blueprints.Remove(bp1.levelInfo);
        _blueprints.Remove(bp2.levelInfo);

        _blueprints.Add(bp1.levelInfo, bp1);
        _blueprints.Add(bp2.levelInfo, bp2);

        // Each save overwrites the file at the blueprint's new position, so the two level files
        // exchange contents.
        SaveChangesToBlueprint(bp1);
        SaveChangesToBlueprint(bp2);
    }

    /// <summary>
    /// Writes the blueprint only if no file exists at its position or its lastModified is later
    /// than the file's, and returns whether it wrote.
    /// </summary>
    public static bool UpdateBlueprintFile(Blueprint blueprint)
    {
        if(!LevelLoaderSaver.LevelExistsInFile(blueprint.levelInfo.worldNum, blueprint.levelInfo.levelNum))
        {
            SaveChangesToBlueprint(blueprint);
            return true;
        }

        var bpInFile = LevelLoaderSaver.LoadLevelFromFile(blueprint.levelInfo.worldNum, blueprint.levelInfo.levelNum);

        if(blueprint.blueprintInfo.lastModified > bpInFile.blueprintInfo.lastModified)
        {
            SaveChangesToBlueprint(blueprint);
            return true;
        }

        return false;
    }

    /// <summary>
    /// A created value of 0 means unset, and it is filled with the current UTC time in ticks on
    /// first save.
    /// </summary>
    public static void SaveChangesToBlueprint(Blueprint blueprint)
    {
        if(blueprint.blueprintInfo.created == 0)
        {
            blueprint.blueprintInfo.created = System.DateTime.UtcNow.Ticks;
        }

        // Raising the stored pack stamp keeps a later startup from treating the bundled pack as
        // newer than this edit, unless the bundled stamp is greater still.
        if(blueprint.blueprintInfo.lastModified > _worldPackInfo.modified)
        {
            _worldPackInfo.modified = blueprint.blueprintInfo.lastModified;
            LevelLoaderSaver.SaveWorldPackInfoToFile(_worldPackInfo);
        }

        LevelLoaderSaver.SaveLevelToFile(blueprint);
    }

    /// <summary>
    /// Appends a copy to the end of the target world, then deletes the source, which shifts the
    /// later levels of the source world down by one.
    /// </summary>
    public static void MoveBlueprintToWorld(LevelInfo levelInfo, int worldNum)
    {
        if(!_blueprints.TryGetValue(levelInfo, out Blueprint blueprint))
        {
            Debug.LogError("Blueprint doesn't exist.");
        }

        CopyToWorld(blueprint, worldNum);

        DeleteBlueprint(levelInfo);
    }

    /// <summary>
    /// Example: for world 1 with 5 levels, deleting 1/2 moves 1/3 to 1/2 and 1/4 to 1/3, re-saving
    /// each over the old file. Blueprint004 is then deleted and the count drops to 4.
    /// </summary>
    public static void DeleteBlueprint(LevelInfo levelInfo)
    {
        if(!IsHoldingBlueprint(levelInfo))
        {
            Debug.LogError("Oops");
        }

        _blueprints.Remove(levelInfo);

        // Ascending order matters: slot i-1 is already free, either removed above or vacated by
        // the previous step, when blueprint i moves into it.
        for(int i = levelInfo.levelNum + 1; i < levelCount[levelInfo.worldNum]; i++)
        {
            LevelInfo newInfo = new LevelInfo(levelInfo.worldNum, i);
            Blueprint blueprint = _blueprints[newInfo];
            newInfo.levelNum--;
            SetNewPositionForBlueprint(blueprint, newInfo);
        }

        // After shifting, the last slot's file is a stale duplicate. When the deleted level was
        // itself the last one, this is its own file.
        LevelInfo infoToDelete = new LevelInfo(levelInfo.worldNum, levelCount[levelInfo.worldNum] - 1);

        LevelLoaderSaver.DeleteLevelFile(infoToDelete.worldNum, infoToDelete.levelNum);
        // The last slot's entry is dropped rather than the deleted one's, since the shifted
        // blueprints now fill the lower slots.
        loadedLevels.Remove(infoToDelete);
        levelCount[levelInfo.worldNum]--;
    }

    /// <summary>
    /// Re-keys a cached blueprint and saves it to the file for its new position. The file at its
    /// old position is left as is.
    /// </summary>
    private static void SetNewPositionForBlueprint(Blueprint blueprint, LevelInfo newInfo)
    {
        _blueprints.Remove(blueprint.levelInfo);
        blueprint.levelInfo = newInfo;
        _blueprints.Add(blueprint.levelInfo, blueprint);
        SaveChangesToBlueprint(blueprint);
    }

    /// <summary>
    /// Saves the blueprint as a new level appended to the given world, creating the world first if
    /// needed, then loads that file back as a separate cached object.
    /// </summary>
    private static Blueprint CopyToWorld(Blueprint blueprint, int worldNum)
    {
        if(worldNum < 0)
        {
            Debug.LogError("World " + worldNum + " is negative. Can't copy to it.");
        }
        else if(!DoesWorldExist(worldNum))
        {
            CreateNewWorld(worldNum);
        }

        // The LevelInfo is changed only for the save and then restored, so the source keeps its
        // key. For example, copying 0/3 into world 2, which holds 4 levels, writes
        // World002/Blueprint004 and raises the count to 5.
        LevelInfo temp = blueprint.levelInfo;
        LevelInfo newInfo = new LevelInfo(worldNum, levelCount[worldNum]);
        blueprint.levelInfo = newInfo;
        SaveChangesToBlueprint(blueprint);
        levelCount[worldNum]++;
        blueprint.levelInfo = temp;

        // Reading back from disk gives an independent object for the new slot.
        Blueprint newBlueprint = LoadBlueprintFromFile(newInfo);

        return newBlueprint;
    }

    private static Blueprint CreateNewBlueprint(int worldNum)
    {
        return null;
    }

    /// <summary>
    /// Appends a copy of the level to the end of its own world.
    /// </summary>
    public static void DuplicateBlueprint(LevelInfo levelInfo)
    {
        if(!_blueprints.TryGetValue(levelInfo, out Blueprint blueprint))
        {
            Debug.LogError("Blueprint doesn't exist.");
        }

        CopyToWorld(blueprint, levelInfo.worldNum);
    }

    public static bool DoesWorldExist(int worldNum)
    {
        foreach(var world in loadedWorlds)
        {
            if(world.worldNum == worldNum) return true;
        }

        return false;
    }

    /// <summary>
    /// Registers an empty world with zero levels and rewrites every world's info file, which also
    /// creates the new world's folder.
    /// </summary>
    private static void CreateNewWorld(int worldNum)
    {
        if(DoesWorldExist(worldNum))
        {
            Debug.LogError($"Cannot create world {worldNum} as it already exists.");
            return;
        }

        levelCount.Add(worldNum, 0);
        loadedWorlds.Add(new WorldInfo(worldNum, false, false, false));

        LevelLoaderSaver.SaveAllWorlds(loadedWorlds);
    }

    /// <summary>
    /// Returns the first loaded world with this number, or a default WorldInfo after logging an
    /// error.
    /// </summary>
    public static WorldInfo GetWorldInfo(int worldNum)
   	{
   		foreach(var world in loadedWorlds)
   		{
   			if(world.worldNum == worldNum) return world;
   		}

   		Debug.LogError("World does not exist");

   		return new WorldInfo();
   	}

    // Updates files on disk if resources is newer
    public static void UpdateWorldsFromResources()
    {
        WorldPack resourceWorldPack = LevelLoaderSaver.LoadAllWorldsFromResources(WORLDS_TO_LOAD);

        UpdateAllWorlds(resourceWorldPack);
    }

    // Updates all worlds if update is newer
    public static void UpdateAllWorlds(WorldPack worldPack)
    {
        // Nothing is written unless the incoming pack stamp is strictly newer than the held one.
        if (worldPack.worldPackInfo.modified <= _worldPackInfo.modified)
        {
            Debug.LogFormat("Did not update world pack. Source was not newer");
            return;
        }
        int updated = 0;
        foreach (var world in worldPack.worlds)
        {
            // Custom worlds already on disk are kept as they are. Every other world has its folder
            // wiped and rebuilt from the pack.
            if(world.worldInfo.isCustomWorld && LevelLoaderSaver.WorldFolderExists(world.worldInfo.worldNum))
            {
                continue;
            }

            if(LevelLoaderSaver.WorldFolderExists(world.worldInfo.worldNum))
            {
                LevelLoaderSaver.DeleteWorldFolder(world.worldInfo.worldNum);
            }

            LevelLoaderSaver.CreateWorldFolder(world.worldInfo.worldNum);
            LevelLoaderSaver.SaveWorldToFile(world.worldInfo);
            LevelLoaderSaver.SaveWorldToFile(world.worldInfo);

            foreach(var blueprint in world.blueprints)
            {
                // Because the folder was just emptied, the existence check fails and the blueprint
                // is written, unless an earlier blueprint in this world already took that slot.
                if(UpdateBlueprintFile(blueprint)) updated++;
            }
        }

        // Only the file is updated here. _worldPackInfo in memory keeps its old value.
        LevelLoaderSaver.SaveWorldPackInfoToFile(worldPack.worldPackInfo);
        Debug.LogFormat("Updated {0} blueprint files", updated);
    }
}
