/*
 * Checks how CurrentLevel walks a level slice, resets to the slice and takes a save slot's level.
 * The results are read from CurrentLevel, from ProgressLoaderSaver and from progress.json.
 * GiveWorld writes an extra world built from the shipped world 1 blueprints, so slices can span
 * two worlds.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class CurrentLevelTests
{
    /// <summary>
    /// Given data: a world of the shipped levels' shapes in the persistent folder, in LevelLoaderSaver's
    /// format, and a world pack older than the shipped one, so that the first use still copies world 1.
    /// </summary>
    internal static void GiveWorld(string dir, int world, int levels)
    {
        var folder = Path.Combine(dir, "World" + world.ToString("000"));
        Directory.CreateDirectory(folder);
        // A modified value of 0 in worldPackInfo makes this pack older than the shipped one.
        File.WriteAllText(Path.Combine(dir, "worldPackInfo.json"), "{\"modified\":0}");
        File.WriteAllText(Path.Combine(folder, "worldInfo.json"), JsonUtility.ToJson(new WorldInfo(world, false, true, false)));
        for (var i = 0; i < levels; i++)
        {
            // i % 2 alternates the two shipped shapes: levels 0, 1, 2 read Blueprint000,
            // Blueprint001, Blueprint000.
            var shipped = File.ReadAllText(Path.Combine(Resources.rootFolder, "Blueprints", "World001", "Blueprint00" + (i % 2) + ".json"));
            var blueprint = JsonUtility.FromJson<Blueprint>(shipped);
            // The levelInfo is rewritten so it matches the world and index the file is saved
            // under, for example World002/Blueprint002.json for level 2/2.
            blueprint.levelInfo = new LevelInfo(world, i);
            File.WriteAllText(Path.Combine(folder, "Blueprint" + i.ToString("000") + ".json"), JsonUtility.ToJson(blueprint));
        }
    }

    [Fact]
    public void NextAndPreviousWalkTheSliceAcrossWorldsAndSaveTheLevel()
    {
        var dir = GameHost.Fresh();
        GiveWorld(dir, 2, 2);
        GameHost.Features();
        // numLevelsInWorld is 20, but worlds 1 and 2 have two levels each here. NextLevel from 1/1
        // therefore crosses to 2/0, and from 2/1 it returns false and stays put.
        CurrentLevel.SetLevelSlice(new LevelSlice { worlds = new[] { 1, 2 }, numLevelsInWorld = 20 });
        var changes = 0;
        CurrentLevel.OnChangeCurrentLevel += () => changes++;

        CurrentLevel.SetLevel(new LevelInfo(1, 0));
        Assert.True(CurrentLevel.NextLevel());
        Assert.Equal(new LevelInfo(1, 1), CurrentLevel.levelInfo);
        Assert.True(CurrentLevel.NextLevel());
        Assert.Equal(new LevelInfo(2, 0), CurrentLevel.levelInfo);
        Assert.True(CurrentLevel.NextLevel());
        Assert.False(CurrentLevel.NextLevel());
        Assert.Equal(new LevelInfo(2, 1), CurrentLevel.levelInfo);

        Assert.True(CurrentLevel.PreviousLevel());
        // From 2/0, PreviousLevel returns false rather than going back to world 1.
        Assert.False(CurrentLevel.PreviousLevel());
        Assert.Equal(new LevelInfo(2, 0), CurrentLevel.levelInfo);
        Assert.Equal(new LevelInfo(2, 0), CurrentLevel.progress.levelInfo);
        // Five fits SetLevel, three successful NextLevel calls and one successful PreviousLevel,
        // with nothing from the calls that returned false.
        Assert.Equal(5, changes);
        Assert.Equal(new LevelInfo(2, 0), ProgressLoaderSaver.GetCurrentLevel());
        Assert.Contains("\"currentLevel\":{\"worldNum\":2,\"levelNum\":0}", File.ReadAllText(Path.Combine(dir, "progress.json")));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ASliceWithoutTheLevelStartsAtItsFirstWorld()
    {
        GameHost.Fresh();
        GameHost.Features();
        CurrentLevel.SetLevel(new LevelInfo(1, 1));

        // Level 1/1 lies outside a slice of one level per world, so the level resets to the
        // slice's first world at 1/0.
        CurrentLevel.SetLevelSlice(new LevelSlice { worlds = new[] { 1, 2 }, numLevelsInWorld = 1 });
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        CurrentLevel.SetLevel(new LevelInfo(2, 0));
        // Level 2/0 already lies in the slice, so it is kept and saved.
        CurrentLevel.SetLevelSlice(new LevelSlice { worlds = new[] { 2 }, numLevelsInWorld = 1 });
        Assert.Equal(new LevelInfo(2, 0), CurrentLevel.levelInfo);
        Assert.Equal(new LevelInfo(2, 0), ProgressLoaderSaver.GetCurrentLevel());
    }

    [Fact]
    public void ChangingTheSaveSlotTakesThatSlotsLevel()
    {
        GameHost.Fresh();
        GameHost.Features(prefs: true);
        CurrentLevel.SetLevel(new LevelInfo(1, 1));
        CurrentLevel.playType = PlayType.challenge;

        // Save slot 1 holds nothing, so it starts at 1/0 in story play; going back to slot 0
        // restores the 1/1 set before.
        ProgressLoaderSaver.SetSaveFile(1);
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        Assert.Equal(PlayType.story, CurrentLevel.playType);
        ProgressLoaderSaver.SetSaveFile(0);
        Assert.Equal(new LevelInfo(1, 1), CurrentLevel.levelInfo);
    }
}
