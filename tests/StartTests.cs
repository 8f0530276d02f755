/*
 * Starts the program on a fresh data directory whose progress.json names world 1, level 1 as
 * current, captures console output, and checks from its order that Splash loads and unloads before
 * Menu loads, and which level slice ends up current.
 */
using System;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartRestoresTheSavedLevelAndGoesFromSplashToMenu()
    {
        var dir = GameHost.Fresh();
        File.WriteAllText(Path.Combine(dir, "progress.json"), "{\"progresses\":[],\"currentLevel\":{\"worldNum\":1,\"levelNum\":1}}");
        var output = new StringWriter();
        Console.SetOut(output);

        // Main gets "3" and the data directory as arguments, and a return of 0 is expected.
        Assert.Equal(0, Program.Main(new[] { "3", dir }));

        var text = output.ToString();
        Assert.Contains("current level restored: world 1, level 1", text);
        Assert.True(text.IndexOf("scene loaded: Splash") < text.IndexOf("scene unloaded: Splash"));
        Assert.True(text.IndexOf("scene unloaded: Splash") < text.IndexOf("scene loaded: Menu"));
        Assert.Contains("scene chain: Root > Menu", text);
        Assert.Contains("music: on, state_world: ymers_garden", text);
        Assert.Same(FeaturesManager.instance.mainLevelSlice, CurrentLevel.levelSlice);
        Assert.False(SceneLoader.instance.isWorking);
    }
}
