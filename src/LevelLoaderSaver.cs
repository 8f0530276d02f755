/*
 * Reads and writes level data as JSON with Unity's JsonUtility in two places: writable files under
 * Application.persistentDataPath and read-only text assets under a Blueprints folder in Resources.
 * On disk, each world is a folder named World plus a three-digit number holding worldInfo.json and
 * one Blueprint###.json per level, with a single worldPackInfo.json at the root. Resources mirrors
 * this layout without extensions. All checks, loads, saves and deletes build their paths through
 * the same helpers, so those helpers define how level numbers map to files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class LevelLoaderSaver
{
    public static bool LevelExistsInFile(int worldNum, int levelNum)
    {
        string path = GetLevelPath(worldNum, levelNum);
        return File.Exists(path);
    }

    public static bool WorldFolderExists(int worldNum)
    {
        string path = GetWorldDirectory(worldNum);
        return Directory.Exists(path);
    }


	public static bool WorldPackInfoExistsInFile()
	{
		string path = GetWorldPackPath();
        return File.Exists(path);
	}

    /// <summary>
    /// The missing-file check only logs. Opening with FileMode.Open below then throws for an absent
    /// file.
    /// </summary>
    public static Blueprint LoadLevelFromFile(int worldNum, int levelNum)
    {
        string path = GetLevelPath(worldNum, levelNum);
        if(!File.Exists(path))
        {
            Debug.LogError("Failed to load level from: " + path);
        }

        Blueprint blueprint;

        using(FileStream stream = new FileStream(path, FileMode.Open))
        {
            using(StreamReader reader = new StreamReader(stream))
            {
                string json = reader.ReadToEnd();
                blueprint = JsonUtility.FromJson<Blueprint>(json);
            }
        }

        return blueprint;
    }

    public static void CreateWorldFolder(int worldNum)
    {
        Directory.CreateDirectory(GetWorldDirectory(worldNum));
    }

    public static void SaveLevelToFile(Blueprint blueprint)
    {
        // Creates the world folder first, so saving into a new world needs no separate
        // CreateWorldFolder call.
        Directory.CreateDirectory(GetWorldDirectory(blueprint.levelInfo.worldNum));

        string path = GetLevelPath(blueprint.levelInfo.worldNum, blueprint.levelInfo.levelNum);
        // FileMode.Create truncates an existing file, so the write replaces the whole level.
        using(FileStream stream = new FileStream(path, FileMode.Create))
        {
            using(StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(JsonUtility.ToJson(blueprint));
            }
        }

        Debug.Log("Level saved to: " + path);
    }

    public static void DeleteLevelFile(int worldNum, int levelNum)
    {
        string path = GetLevelPath(worldNum, levelNum);

        if(!File.Exists(path))
        {
            Debug.LogError("Failed to load level from: " + path);
        }

        File.Delete(path);
    }

    public static void DeleteWorldFolder(int worldNum)
    {
        string path = GetWorldDirectory(worldNum);

        if(!Directory.Exists(path))
        {
            Debug.LogError("Failed find world directory: " + path);
        }

        // The recursive delete removes the world's info file and every level file with it.
        Directory.Delete(path, true);
    }

	public static void DeleteWorldPackInfoFile()
	{
		string path = GetWorldPackPath();

		if(!File.Exists(path))
		{
			Debug.LogError("Failed to find worldPackInfo: " + path);
		}

		File.Delete(path);
	}

	public static WorldPackInfo LoadWorldPackInfoFromFile()
	{
		string path = GetWorldPackPath();
		if(!File.Exists(path))
		{
			Debug.LogError("Failed to load world pack from: " + path);
		}

		WorldPackInfo worldPackInfo;

		using(FileStream stream = new FileStream(path, FileMode.Open))
		{
			using(StreamReader reader = new StreamReader(stream))
			{
				string json = reader.ReadToEnd();
				worldPackInfo = JsonUtility.FromJson<WorldPackInfo>(json);
			}
		}

		return worldPackInfo;
	}

    public static WorldInfo LoadWorldFromFile(int worldNum)
    {
        string path = GetWorldPath(worldNum);
        if(!File.Exists(path))
        {
            Debug.LogError("Failed to load world from: " + path);
        }

        WorldInfo world;
        using(FileStream stream = new FileStream(path, FileMode.Open))
        {
            using(StreamReader reader = new StreamReader(stream))
            {
                string json = reader.ReadToEnd();
                world = JsonUtility.FromJson<WorldInfo>(json);
            }
        }

        return world;
    }

    /// <summary>
    /// Writes each world's info file, creating folders as needed. Level files are left untouched.
    /// </summary>
    public static void SaveAllWorlds(List<WorldInfo> worlds)
    {
        foreach(var world in worlds)
        {
            SaveWorldToFile(world);
        }
    }

    public static void SaveWorldPackInfoToFile(WorldPackInfo worldPackInfo)
    {
        string path = GetWorldPackPath();
        using(FileStream stream = new FileStream(path, FileMode.Create))
        {
            using(StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(JsonUtility.ToJson(worldPackInfo));
            }
        }

        Debug.Log("World Pack Info saved to: " + path);
    }

    public static void SaveWorldToFile(WorldInfo worldInfo)
    {
        Directory.CreateDirectory(GetWorldDirectory(worldInfo.worldNum));

        string path = GetWorldPath(worldInfo.worldNum);
        using(FileStream stream = new FileStream(path, FileMode.Create))
        {
            using(StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(JsonUtility.ToJson(worldInfo));
            }
        }

        Debug.Log("World saved to: " + path);
    }

    // Resources Blueprint Parser
    public static WorldPack LoadAllWorldsFromResources(int maxWorld)
    {
		List<World> worlds = new List<World>();
        // Resources.Load paths omit extensions, so the pack info asset is found as
        // Blueprints/worldPackInfo.
        WorldPackInfo worldPackInfo = JsonUtility.FromJson<WorldPackInfo>(Resources.Load<TextAsset>(GetWorldPackPathResources()).text);

        for(int i = 0; i < maxWorld; i++)
        {
            // Worlds with no assets are left out, so the pack's list can skip world numbers.
            TextAsset[] textfiles = Resources.LoadAll<TextAsset>(GetWorldDirectoryResources(i));

            if(textfiles.Length <= 0) continue;

            List<Blueprint> blueprints = new List<Blueprint>();

            var worldInfo = new WorldInfo();

            for(int f = 0; f < textfiles.Length; f++)
            {
                // The asset named worldInfo supplies the world's info, and every other asset is
                // parsed as a blueprint in the order LoadAll returns them. Without a worldInfo
                // asset, the default WorldInfo is kept.
                if(textfiles[f].name != "worldInfo")
                {
                    blueprints.Add(JsonUtility.FromJson<Blueprint>(textfiles[f].text));
                }
                else
                {
                    worldInfo = JsonUtility.FromJson<WorldInfo>(textfiles[f].text);
                }
            }

            worlds.Add(new World{ blueprints = blueprints, worldInfo = worldInfo });
        }

        WorldPack worldPack = new WorldPack{ worldPackInfo = worldPackInfo, worlds = worlds };

        return worldPack;
    }

    public static WorldPackInfo LoadWorldPackInfoFromResources()
    {
        WorldPackInfo worldPackInfo = JsonUtility.FromJson<WorldPackInfo>(Resources.Load<TextAsset>(GetWorldPackPathResources()).text);
        return worldPackInfo;
    }

    private static string GetLevelPath(int worldNum, int levelNum)
    {
        // Example: world 3, level 7 gives persistentDataPath/World003/Blueprint007.json.
        return GetWorldDirectory(worldNum) + "/Blueprint" + levelNum.ToString("000") + ".json";
    }

    private static string GetWorldPath(int worldNum)
    {
        return GetWorldDirectory(worldNum) + "/worldInfo.json";
    }

    private static string GetWorldDirectory(int worldNum)
    {
        return GetRootDirectory() + "/World" + worldNum.ToString("000");
    }

	private static string GetWorldPackPath()
	{
		return GetRootDirectory() + "/worldPackInfo.json";
	}

    private static string GetRootDirectory()
    {
        return Application.persistentDataPath;
    }

    // Resources Info
    private static string GetPathResources(int worldNum, int levelNum)
    {
        return GetWorldDirectoryResources(worldNum) + "/Blueprint" + levelNum.ToString("000");
    }

    private static string GetWorldDirectoryResources(int worldNum)
    {
        return GetRootDirectoryResources() + "/World" + worldNum.ToString("000");
    }

	private static string GetWorldPackPathResources()
	{
		return GetRootDirectoryResources() + "/worldPackInfo";
	}

    private static string GetRootDirectoryResources()
    {
        // Folder name used inside Resources for all bundled level data.
        return "Blueprints";
    }


}
