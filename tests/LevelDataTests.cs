using System.IO;
using Xunit;

public class LevelDataTests
{
    [Fact]
    public void ShippedLevelsAreCopiedLoadedCountedAndEditedOnDisk()
    {
        var dir = GameHost.Fresh();
        GameHost.Features();

        Assert.Equal(2, BlueprintHolder.levelCount[1]);
        Assert.True(File.Exists(Path.Combine(dir, "World001", "Blueprint000.json")));
        Assert.True(File.Exists(Path.Combine(dir, "worldPackInfo.json")));
        var first = BlueprintHolder.GetBlueprint(new LevelInfo(1, 0));
        Assert.Equal("First steps", first.blueprintInfo.title);

        BlueprintHolder.SwapBlueprints(new LevelInfo(1, 0), new LevelInfo(1, 1));
        Assert.Contains("Over the wall", File.ReadAllText(Path.Combine(dir, "World001", "Blueprint000.json")));

        BlueprintHolder.DuplicateBlueprint(new LevelInfo(1, 0));
        Assert.Equal(3, BlueprintHolder.levelCount[1]);
        Assert.Contains("Over the wall", File.ReadAllText(Path.Combine(dir, "World001", "Blueprint002.json")));

        BlueprintHolder.DeleteBlueprint(new LevelInfo(1, 0));
        Assert.Equal(2, BlueprintHolder.levelCount[1]);
        Assert.False(File.Exists(Path.Combine(dir, "World001", "Blueprint002.json")));
        Assert.Contains("First steps", File.ReadAllText(Path.Combine(dir, "World001", "Blueprint000.json")));
    }
}
