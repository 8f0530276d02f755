/*
 * Checks how level blueprints reach the game: creating the FeaturesManager loads world 1, copying
 * the shipped levels into the persistent folder unless that copy is turned off. The first class
 * swaps, duplicates and deletes blueprints and reads the files back. The second pre-writes an
 * older one-level copy and checks when the shipped pack replaces it. It also checks that an
 * unreadable file loses only its own level.
 */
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

        // After the swap, file 000 holds the former level 1, "Over the wall".
        BlueprintHolder.SwapBlueprints(new LevelInfo(1, 0), new LevelInfo(1, 1));
        Assert.Contains("Over the wall", File.ReadAllText(Path.Combine(dir, "World001", "Blueprint000.json")));

        BlueprintHolder.DuplicateBlueprint(new LevelInfo(1, 0));
        Assert.Equal(3, BlueprintHolder.levelCount[1]);
        Assert.Contains("Over the wall", File.ReadAllText(Path.Combine(dir, "World001", "Blueprint002.json")));

        // Before the delete the files hold 000 "Over the wall", 001 "First steps" and 002 "Over
        // the wall". Afterwards 002 is gone and 000 holds "First steps", so the later levels move
        // down one place.
        BlueprintHolder.DeleteBlueprint(new LevelInfo(1, 0));
        Assert.Equal(2, BlueprintHolder.levelCount[1]);
        Assert.False(File.Exists(Path.Combine(dir, "World001", "Blueprint002.json")));
        Assert.Contains("First steps", File.ReadAllText(Path.Combine(dir, "World001", "Blueprint000.json")));
    }
}

public class LevelDataRuleTests
{
    /// <summary>
    /// Writes pack info with the given modified value, a world info and a single tileless blueprint
    /// titled "Old copy", and returns the world folder.
    /// </summary>
    static string WriteOldCopy(string dir, long packModified)
    {
        var world = Path.Combine(dir, "World001");
        Directory.CreateDirectory(world);
        File.WriteAllText(Path.Combine(dir, "worldPackInfo.json"), "{\"modified\":" + packModified + "}");
        File.WriteAllText(Path.Combine(world, "worldInfo.json"), "{\"worldNum\":1}");
        File.WriteAllText(Path.Combine(world, "Blueprint000.json"),
            "{\"tileDataList\":[],\"levelInfo\":{\"worldNum\":1,\"levelNum\":0},\"blueprintInfo\":{\"lastModified\":0,\"title\":\"Old copy\"}}");
        return world;
    }

    [Fact]
    public void NewerShippedPackReplacesTheCopies()
    {
        var dir = GameHost.Fresh();
        // With a pack value of 0 the shipped pack counts as newer, so the copy is overwritten and
        // gains the second shipped level.
        var world = WriteOldCopy(dir, 0);
        GameHost.Features();

        Assert.Equal("First steps", BlueprintHolder.GetBlueprint(new LevelInfo(1, 0)).blueprintInfo.title);
        Assert.Equal(2, BlueprintHolder.levelCount[1]);
        Assert.True(File.Exists(Path.Combine(world, "Blueprint001.json")));
    }

    [Fact]
    public void CopiesFromANewerPackAreKept()
    {
        var dir = GameHost.Fresh();
        // With 5 the copy is kept: it keeps its own title and its single level, and no second file
        // appears.
        var world = WriteOldCopy(dir, 5);
        GameHost.Features();

        Assert.Equal("Old copy", BlueprintHolder.GetBlueprint(new LevelInfo(1, 0)).blueprintInfo.title);
        Assert.Equal(1, BlueprintHolder.levelCount[1]);
        Assert.False(File.Exists(Path.Combine(world, "Blueprint001.json")));
    }

    [Fact]
    public void AnUnreadableLevelFileGivesNoBlueprintAndTheOthersStillLoad()
    {
        var dir = GameHost.Fresh();
        // An empty file stands for an unreadable level next to the kept copy.
        File.WriteAllText(Path.Combine(WriteOldCopy(dir, 5), "Blueprint001.json"), "");
        GameHost.Features();

        Assert.Equal("Old copy", BlueprintHolder.GetBlueprint(new LevelInfo(1, 0)).blueprintInfo.title);
        Assert.Null(BlueprintHolder.GetBlueprint(new LevelInfo(1, 1)));
    }

    [Fact]
    public void WithoutLocalStorageLevelsComeFromResourcesAlone()
    {
        var dir = GameHost.Fresh();
        // copyLevels false sets disableCopyLevelsToLocalStorage, so no World folder is written and
        // the two levels come straight from Resources.
        GameHost.Features(copyLevels: false);

        Assert.Equal(2, BlueprintHolder.levelCount[1]);
        Assert.Equal("Over the wall", BlueprintHolder.GetBlueprint(new LevelInfo(1, 1)).blueprintInfo.title);
        Assert.Empty(Directory.GetFileSystemEntries(dir, "World*"));
    }
}
