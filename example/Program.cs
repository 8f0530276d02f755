using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game: points persistentDataPath at a folder, builds the root scene, calls
/// SceneLoader.LoadInitialIfNeeded as the root scene did, and runs frames for some seconds,
/// printing each scene loaded and unloaded and the game's log.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5f;
        Application.persistentDataPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine("example", "data"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Resources.rootFolder = Path.Combine(Path.GetDirectoryName(Here()), "..", "Resources");
        Console.WriteLine("persistentDataPath: " + Application.persistentDataPath);

        SceneManager.onSceneChange += (name, loaded) =>
            Console.WriteLine($"[{Time.unscaledTime:0.00}s] scene {(loaded ? "loaded" : "unloaded")}: {name}");
        Scenes.StartRoot();
        Console.WriteLine("current level restored: world " + CurrentLevel.levelInfo.worldNum + ", level " + CurrentLevel.levelInfo.levelNum);

        SceneLoader.instance.LoadInitialIfNeeded();
        Host.Run(seconds);

        var chain = SceneBehaviour.current;
        var names = "";
        for (int i = 0; chain && chain.GetSuperScene(i) != null; i++) names = chain.GetSuperScene(i).buildName + (names == "" ? "" : " > ") + names;
        Console.WriteLine("scene chain: " + names);
        Console.WriteLine("music: " + (SoundEngine.isMusicPlaying ? "on" : "off") + ", state_world: " +
            (SoundEngine.states.TryGetValue("state_world", out var world) ? world : "-"));
        return Host.exceptions.Count == 0 ? 0 : 1;
    }

    static string Here([CallerFilePath] string path = null) => path;
}
