/*
 * Checks how completed runs merge into saved progress and how save slots are stored, switched,
 * cleared and read back. Run builds a completed LevelStats with the given time, jumps and gems.
 * Saved reads progress.json back with JsonUtility to inspect what reached disk. Slot builds a
 * SaveFileButton with its child buttons before activation, and Press drives it with pointer events
 * while the mouse is held for a given time. With GameHost.Features(prefs: true) the slots are kept
 * under PlayerPrefs keys; in the other tests they are kept in progress files in the host
 * directory.
 */
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ProgressTests
{
    internal static LevelStats Run(float time, int jumps, bool gem0, bool gem1, bool gem2, bool superGem = false) =>
        new LevelStats(true) { isCompleted = true, time = time, realtime = time + 1, jumps = jumps, gems = new[] { gem0, gem1, gem2 }, superGem = superGem };

    static ProgressInfo Saved(string dir) => JsonUtility.FromJson<ProgressInfo>(File.ReadAllText(Path.Combine(dir, "progress.json")));

    [Fact]
    public void CompletedRunsMergeIntoBestStatsTotalsAndTheResumePoint()
    {
        var dir = GameHost.Fresh();
        var slice = GameHost.Features().mainLevelSlice;
        var first = new LevelInfo(1, 0);

        ProgressLoaderSaver.CompleteLevel(first, Run(5, 3, true, false, false), false);
        // The second run is faster but uses more jumps. The merge keeps the better of each field
        // and the union of gems: time 4 from this run, 3 jumps from the first, and gems 0 and 1.
        var best = ProgressLoaderSaver.CompleteLevel(first, Run(4, 9, false, true, false), false);
        Assert.Equal(4, best.time);
        Assert.Equal(3, best.jumps);
        Assert.Equal(new[] { true, true, false }, best.gems);
        // The final true marks a challenge run; its third gem and super gem also show up in the
        // normal stats.
        ProgressLoaderSaver.CompleteLevel(first, Run(20, 20, false, false, true, true), true);

        var stats = ProgressLoaderSaver.GetLevelProgress(first).levelStats;
        Assert.Equal(new[] { true, true, true }, stats.gems);
        Assert.True(stats.superGem);
        var world = ProgressLoaderSaver.GetWorldProgress(1);
        // World totals: one level and one challenge done, 4 gems and 2 super gems. Jumps 3 and
        // time 4 come from the normal best, not from the challenge's 20.
        Assert.Equal((1, 1, 4, 2, 3, 4f), (world.levelsCompleted, world.challengesCompleted, world.gems, world.superGems, world.totalJumps, world.totalTime));
        var total = ProgressLoaderSaver.GetTotalProgress();
        Assert.Equal(1, total.totalLevelsCompleted);
        // Weights 0.5, 0.2, 0.2 and 0.1 apply to levels out of 80, challenges out of 80, gems out
        // of 480 and super gems out of 160. Here that is 0.00625 + 0.0025 + 0.00167 + 0.00125,
        // about 0.0117.
        Assert.Equal(1 / 80f * 0.5f + 1 / 80f * 0.2f + 4 / 480f * 0.2f + 2 / 160f * 0.1f, total.totalPercentage, 5);

        // After 1-0 is completed the resume point in the main slice is 1-1, and completing 1-1
        // leaves it at 1-1.
        Assert.Equal(new LevelInfo(1, 1), ProgressLoaderSaver.GetCurrentLevelInSlice(slice));
        ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 1), Run(7, 2, false, false, false), false);
        Assert.Equal(new LevelInfo(1, 1), ProgressLoaderSaver.GetCurrentLevelInSlice(slice));
        ProgressLoaderSaver.SetCurrentLevel(new LevelInfo(1, 1));

        var saved = Saved(dir);
        Assert.Equal(new LevelInfo(1, 1), saved.currentLevel);
        var firstSaved = saved.progresses.Find(p => p.levelInfo.Equals(first));
        Assert.Equal((4f, 3, true), (firstSaved.levelStats.time, firstSaved.levelStats.jumps, firstSaved.levelStats.gems[2]));
        // Challenge stats are stored apart in levelStatsChallenge, with the challenge run's own
        // time.
        Assert.Equal(20, firstSaved.levelStatsChallenge.time);
        Assert.Empty(Host.exceptions);
    }

    static SaveFileButton Slot(int slot)
    {
        var go = new GameObject("SaveFile" + slot, typeof(RectTransform));
        go.SetActive(false);
        var b = go.AddComponent<SaveFileButton>();
        b.saveFile = slot;
        // A press held past timeToTransform (0.5) turns the slot into its clear button instead of
        // selecting it; Press with 0.7 shows this.
        b.timeToTransform = 0.5f;
        b.pushScale = 0.9f;
        b.transformScale = 1.1f;
        b.pushAniTime = b.transformAniTime = b.releaseAniTime = 0.1f;
        b.selectColor = Color.green;
        b.button = Scenes.Add<Button>("Button", go.transform);
        b.selectedImage = Scenes.Add<Image>("Selected", go.transform);
        b.clearButton = Scenes.Add<Button>("Clear", go.transform);
        b.clearButton.gameObject.SetActive(false);
        // The clear button's click is wired by hand to ClearSaveFile on the slot.
        b.clearButton.onClick.AddListener(b.ClearSaveFile);
        go.SetActive(true);
        return b;
    }

    static readonly PointerEventData pointer = new PointerEventData(null);

    static void Press(SaveFileButton b, float seconds)
    {
        // The press sends down, holds the mouse for the given time, then sends up and click, and
        // runs one more frame so the result settles.
        b.OnPointerDown(pointer);
        Input.SetMouseButton(0, true);
        Host.Run(seconds);
        Input.SetMouseButton(0, false);
        b.OnPointerUp(pointer);
        b.OnPointerClick(pointer);
        Host.Frame();
    }

    static bool Completed(int level) => ProgressLoaderSaver.GetLevelProgress(new LevelInfo(1, level)).levelStats.isCompleted;

    [Fact]
    public void SlotButtonsSelectByTapAndClearAfterLongPressOrB()
    {
        var dir = GameHost.Fresh();
        GameHost.Features(prefs: true);
        Scenes.Add<EventSystem>("EventSystem");
        var slot0 = Slot(0);
        var slot1 = Slot(1);
        // Slot 0 starts selected and tinted with selectColor.
        Assert.Equal(Color.green, slot0.selectedImage.color);
        ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 0), Run(5, 3, true, false, false), false);
        // With prefs storage, slot 0 is saved under the Progress key and no file is written.
        Assert.Contains("\"isCompleted\":true", PlayerPrefs.GetString("Progress"));
        Assert.False(File.Exists(Path.Combine(dir, "progress.json")));

        Press(slot1, 0.1f);
        // A short tap selects slot 1, stores it in the SaveFile pref, moves the tint and shows
        // that slot's empty progress.
        Assert.Equal(1, ProgressLoaderSaver.currentSaveFile);
        Assert.Equal(1, PlayerPrefs.GetInt("SaveFile"));
        Assert.Equal((Color.white, Color.green), (slot0.selectedImage.color, slot1.selectedImage.color));
        Assert.False(Completed(0));
        ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 1), Run(5, 3, true, false, false), false);

        Press(slot0, 0.1f);
        Assert.Equal(0, ProgressLoaderSaver.currentSaveFile);
        Assert.True(Completed(0));
        Assert.False(Completed(1));
        // Slot 1's progress sits under Progress2, so switching back keeps both slots' data.
        Assert.NotEqual("", PlayerPrefs.GetString("Progress2"));

        // A 0.7 press swaps slot 1 for its selected clear button and leaves the current slot at 0.
        Press(slot1, 0.7f);
        Assert.True(slot1.clearButton.gameObject.activeSelf);
        Assert.False(slot1.button.gameObject.activeSelf);
        Assert.Same(slot1.clearButton.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(0, ProgressLoaderSaver.currentSaveFile);
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        slot1.clearButton.OnPointerClick(pointer);
        Host.Frame();
        // Clearing empties Progress2 and restores the slot button, while slot 0 keeps its data.
        Assert.Equal("", PlayerPrefs.GetString("Progress2"));
        Assert.False(slot1.clearButton.gameObject.activeSelf);
        Assert.True(slot1.button.gameObject.activeSelf);
        Assert.True(Completed(0));

        slot0.button.Select();
        var player = ReInput.players.GetPlayer(0);
        // With slot 0's button selected, the B button of the first Rewired player opens its clear
        // button without a long press.
        player.SetButton("B", true);
        Host.Frame();
        Assert.True(slot0.clearButton.gameObject.activeSelf);
        player.SetButton("B", false);
        Host.Frame();
        player.SetButton("A", true);
        // The clear is confirmed through onClick while A is held, which wipes slot 0; its button
        // is back after A is released.
        slot0.clearButton.onClick.Invoke();
        Host.Frame();
        Assert.False(Completed(0));
        player.SetButton("A", false);
        Host.Frame();
        Assert.True(slot0.button.gameObject.activeSelf);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void EverythingDoneIsAHundredPercent()
    {
        GameHost.Fresh();
        GameHost.Features();
        // i/40 gives worlds 1 to 4, and i/2%20 gives levels 0 to 19 with each level hit twice. Odd
        // i marks the challenge run: i = 0 and 1 are 1-0 normal and challenge, and i = 40 starts
        // world 2.
        for (var i = 0; i < 160; i++)
            ProgressLoaderSaver.CompleteLevel(new LevelInfo(1 + i / 40, i / 2 % 20), Run(5, 3, true, true, true, true), i % 2 == 1);
        // 80 levels, 80 challenges and all gems and super gems fill every weighted part, giving 1
        // to four decimals.
        Assert.Equal(1f, ProgressLoaderSaver.GetTotalProgress().totalPercentage, 4);
    }

    [Fact]
    public void SlotsOnDiskKeepTheirOwnFilesAndSlotZeroStaysInProgressJson()
    {
        var dir = GameHost.Fresh();
        GameHost.Features();
        ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 0), Run(5, 3, true, false, false), false);

        // On disk, slot 1 starts empty and writes progress2.json, while slot 0 stays in
        // progress.json.
        ProgressLoaderSaver.SetSaveFile(1);
        Assert.False(Completed(0));
        ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 1), Run(5, 3, true, false, false), false);
        Assert.Contains("\"isCompleted\":true", File.ReadAllText(Path.Combine(dir, "progress2.json")));

        ProgressLoaderSaver.SetSaveFile(0);
        Assert.True(Completed(0));
        Assert.False(Completed(1));
        Assert.True(Saved(dir).progresses.Find(p => p.levelInfo.Equals(new LevelInfo(1, 0))).levelStats.isCompleted);

        // Clearing slot 1 deletes its file and leaves slot 0 untouched.
        ProgressLoaderSaver.ClearSaveFile(1);
        Assert.False(File.Exists(Path.Combine(dir, "progress2.json")));
        Assert.True(Completed(0));
        ProgressLoaderSaver.SetSaveFile(2);
        // The reset runs while slot 2 is current, yet slot 0's progress is also gone after
        // switching back.
        ProgressLoaderSaver.ResetProgress();
        ProgressLoaderSaver.SetSaveFile(0);
        Assert.False(Completed(0));
    }

    [Fact]
    public void AnUnreadableSlotFileGivesEmptyProgress()
    {
        var dir = GameHost.Fresh();
        // An empty slot 0 file reads as no progress, and completing a level afterwards still
        // works.
        File.WriteAllText(Path.Combine(dir, "progress.json"), "");
        GameHost.Features();
        Assert.False(Completed(0));
        ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 0), Run(5, 3, true, false, false), false);

        // Unparseable JSON in slot 1's file also reads as empty progress.
        File.WriteAllText(Path.Combine(dir, "progress2.json"), "{broken");
        ProgressLoaderSaver.SetSaveFile(1);
        Assert.False(Completed(0));
    }

    [Fact]
    public void UnlockAllCompletesEveryLevelAndResetForgetsIt()
    {
        GameHost.Fresh();
        GameHost.Features(prefs: true);
        // Slot 2 stores its progress under the Progress3 key.
        ProgressLoaderSaver.SetSaveFile(2);

        ProgressLoaderSaver.UnlockAll();
        var total = ProgressLoaderSaver.GetTotalProgress();
        // After UnlockAll the totals reach 2 levels, 2 challenges, 12 gems and 4 super gems.
        Assert.Equal((2, 2, 12, 4), (total.totalLevelsCompleted, total.totalChallengesCompleted, total.totalGemsCollected, total.totalSuperGemsCollected));
        Assert.Contains("\"isCompleted\":true", PlayerPrefs.GetString("Progress3"));

        ProgressLoaderSaver.ResetProgress();
        Assert.Equal(0, ProgressLoaderSaver.GetTotalProgress().totalLevelsCompleted);
        Assert.Equal(0, ProgressLoaderSaver.GetWorldProgress(1).levelsCompleted);
        Assert.Equal("", PlayerPrefs.GetString("Progress3"));
        // Reset also empties the slot's key and sets the current slot back to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("SaveFile"));
        Assert.False(Completed(0));
    }

    [Fact]
    public void AnEmptyPrefsSlotFallsBackToTheFileAndOldChallengeGemsAreMovedOnce()
    {
        var dir = GameHost.Fresh();
        var old = new LevelProgress { levelInfo = new LevelInfo(1, 0) };
        old.levelStats = Run(5, 3, true, false, false);
        old.levelStatsChallenge = Run(9, 9, false, false, true, true);
        var given = new ProgressInfo { currentLevel = new LevelInfo(1, 1) };
        given.progresses.Add(old);
        // Progress is written only to progress.json while the prefs are empty, so loading falls
        // back to the file.
        File.WriteAllText(Path.Combine(dir, "progress.json"), JsonUtility.ToJson(given));
        GameHost.Features(prefs: true);

        Assert.Equal(new LevelInfo(1, 1), ProgressLoaderSaver.GetCurrentLevel());
        var stats = ProgressLoaderSaver.GetLevelProgress(new LevelInfo(1, 0)).levelStats;
        // The challenge's third gem and super gem are merged into the normal stats, and the
        // NewChallengeHearts pref is set to 1.
        Assert.Equal(new[] { true, false, true }, stats.gems);
        Assert.True(stats.superGem);
        Assert.Equal(1, PlayerPrefs.GetInt("NewChallengeHearts"));
        // The merged result is saved into the Progress pref.
        Assert.Contains("\"superGem\":true", PlayerPrefs.GetString("Progress"));
    }
}
