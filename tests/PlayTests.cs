/*
 * Plays levels through the bubble controller and checks movement, shots, deaths, saving of results
 * and the completion screen. Each test resets the host and may write a small level layout with
 * LevelScenes.WriteLevels. It then starts play, steers the bubble with Aim, Release or Shoot, and
 * advances time with Host.Frame, Run and RunUntil. The static shortcuts read the current bubble,
 * its position and the shot manager's jump count after each step. The last test builds bubble
 * visuals by hand and uses reflection over static event fields to check that destroyed visuals
 * stop listening.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Playing, finishing and dying in a level, and the rules they rest on.</summary>
public class PlayTests
{
    static Bubble bubble => Bubble.instance;
    static Vector3 pos => Bubble.instance.transform.position;
    static int jumps => ShotManager.instance.normalJumps;
    /// <summary>
    /// The standard shot: a drag pointing up and to the right at 45 degrees.
    /// </summary>
    static readonly Vector2 UpRight = new Vector2(150, 150);
    /// <summary>
    /// Rows run top down: walls at columns 0 and 4, and the start S at column 1 one row above a
    /// solid floor. The first up-right shot therefore meets the right wall, which the later tests
    /// expect to have normal (-1,0).
    /// </summary>
    static readonly string[] Box = { "#...#", "#S..#", "#####" };

    [Fact]
    public void PlayALevel()
    {
        GameHost.Fresh();
        LevelScenes.Play(); // shipped level 1-0: floor x 0..8, start (1,1), end (7,1)

        var blocks = InSceneLevel.instance.levelGenerator.currentSection.GetComponentsInChildren<SBlock>();
        // Of the 11 blocks, the nine regular floor tiles are sorted by x; the first and last must
        // sit at 0 and 8.
        Assert.Equal(11, blocks.Length);
        var floor = blocks.Where(b => b.tileData.blockType == BlockType.regular).OrderBy(b => b.transform.position.x).ToArray();
        Assert.Equal(new[] { 0f, 8f }, new[] { floor[0].transform.position.x, floor[8].transform.position.x });
        // The edge tile gets the top bone placement and a corner sprite, while the middle tile at
        // x 4 gets mid placement and its full sprite.
        Assert.Equal(BonePlacer.Placement.top, floor[0].GetComponent<BonePlacer>().placement);
        Assert.Equal(BonePlacer.Placement.mid, floor[4].GetComponent<BonePlacer>().placement);
        Assert.Equal("corner", floor[0].GetComponent<FourSlice>().lowerLeftSpriteRenderer.sprite.name);
        Assert.True(floor[4].GetComponent<FourSlice>().fullSpriteRenderer.enabled);
        Assert.Equal(new Vector3(1, 1, 0), pos);

        LevelScenes.Aim(UpRight);
        // Aiming slows time to a tenth while the trajectory shadow shows where the shot would
        // land.
        Assert.Equal(0.1f, Time.timeScale);
        var landing = Trajectory.instance.shadowBirdie.position;
        Assert.InRange(landing.x, 4.5f, 5.2f);
        Assert.Equal(0.85f, landing.y, 2);
        LevelScenes.Release();
        // Releasing restores normal time and spends the only jump, and the bubble leaves moving
        // upward.
        Assert.Equal((1f, 0), (Time.timeScale, jumps));
        Assert.True(bubble.rb.velocity.y > 0);

        Assert.True(Host.RunUntil(() => bubble.attachedToTransform, 2));
        // The landing agrees with the predicted x to one decimal place, and landing gives the jump
        // back.
        Assert.Equal(landing.x, pos.x, 1);
        Assert.Equal(1, jumps);
        var x = pos.x;
        Host.Run(0.2f);
        // After landing the bubble keeps running right, more than 0.2 in 0.2 of time, until it
        // reaches the end and starts winning.
        Assert.True(pos.x > x + 0.2f);
        Assert.True(Host.RunUntil(() => bubble.isWinning, 2));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void FinishALevelInStoryPlay()
    {
        var dir = GameHost.Fresh();
        LevelScenes.Play(PlayType.story);
        var before = InSceneLevel.instance.levelGenerator.currentSection.GetComponentsInChildren<SBlock>();
        LevelScenes.Shoot(UpRight);

        // In story play a win moves on to level 1-1 by itself; the limit covers both the win and
        // the move.
        Assert.True(Host.RunUntil(() => CurrentLevel.levelInfo.levelNum == 1, 6));
        var saved = ProgressLoaderSaver.GetLevelProgress(new LevelInfo(1, 0)).levelStats;
        Assert.True(saved.isCompleted);
        Assert.Equal(1, saved.jumps);
        Assert.InRange(saved.time, 1, 3);
        Assert.InRange(saved.realtime, 1, 3);
        // The result is also written to progress.json in the fresh host's directory.
        Assert.Contains("\"isCompleted\":true", File.ReadAllText(Path.Combine(dir, "progress.json")));

        Assert.True(Host.RunUntil(() => !bubble.isHidden, 5));
        var section = InSceneLevel.instance.levelGenerator.currentSection;
        Assert.Equal("World 1 / Level 1", section.name);
        var after = section.GetComponentsInChildren<SBlock>();
        Assert.Equal(14, after.Length);
        // Assert.Subset takes the superset first, so all 11 blocks of level 1-0 reappear among the
        // 14 of level 1-1.
        Assert.Subset(after.ToHashSet(), before.ToHashSet()); // the blocks came back from the pool
        Assert.Equal(new Vector3(1, 1, 0), pos);
        // Story play goes on to the next level without loading the complete scene.
        Assert.False(SceneLoader.instance.IsLoaded(Scenes.complete));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void DieAndRespawnAtTheStart()
    {
        GameHost.Fresh();
        // The floor has spikes at columns 4 and 5 under the landing spot of the standard shot, so
        // the first landing kills.
        LevelScenes.WriteLevels(new[] { ".S.......", "####^^###" });
        int died = 0;
        // The static OnDie event bumps the counter once per death.
        Bubble.OnDie += () => died++;
        LevelScenes.Play();
        LevelScenes.Shoot(UpRight);

        Assert.True(Host.RunUntil(() => died == 1, 2));
        Assert.True(bubble.isHidden);
        var t = Time.time;
        Assert.True(Host.RunUntil(() => !bubble.isHidden, 2));
        Assert.InRange(Time.time - t, 0.75f, 1f); // respawnTime 0.5 s, then the spit
        // The bubble reappears at the start, alive, with its jump restored.
        Assert.Equal((new Vector3(1, 1, 0), false, 1), (pos, bubble.isDead, jumps));

        // Kill starts the same die-and-respawn cycle without any spikes.
        bubble.Kill();
        Assert.True(Host.RunUntil(() => died == 2 && !bubble.isHidden, 2));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void BubbleAttachesToAWallSlidesDownTurnsTheCornerAndRunsBack()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(Box);
        int corners = 0;
        Bubble.OnCorner += () => corners++;
        LevelScenes.Play();
        LevelScenes.Shoot(UpRight);

        Assert.True(Host.RunUntil(() => bubble.attachedToTransform, 1));
        // The bubble hangs on the right wall at x 3.1, left of the wall tile at column 4, and
        // slides down 0.15 to 0.4 in 0.2 of time.
        Assert.Equal(new Vector2(-1, 0), bubble.attachNormal);
        var y = pos.y;
        Host.Run(0.2f);
        Assert.InRange(y - pos.y, 0.15f, 0.4f);
        Assert.Equal(3.1f, pos.x, 2);

        // Reaching the floor turns the attach normal to up and fires OnCorner once.
        Assert.True(Host.RunUntil(() => bubble.attachNormal == Vector2.up, 1));
        Assert.Equal(1, corners);
        var x = pos.x;
        Host.Run(0.3f);
        // On the floor it runs left, away from the wall, by more than 0.3 in 0.3 of time.
        Assert.True(pos.x < x - 0.3f);
        Assert.True(Host.RunUntil(() => pos.x > 1.5f, 3)); // turned at the left wall
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AShotIntoTheWallItHangsOnOrTooShortIsNotLegal()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(Box);
        LevelScenes.Play();
        LevelScenes.Shoot(UpRight);
        Assert.True(Host.RunUntil(() => bubble.attachedToTransform, 1));

        LevelScenes.Shoot(new Vector2(150, 0)); // into the wall it hangs on
        // A rejected shot spends no jump, counts no shot and plays the drag error sound.
        Assert.Equal((1, 1), (jumps, bubble.totalShots));
        Assert.Contains("i_drag_error", SoundEngine.events);

        Assert.True(Host.RunUntil(() => bubble.attachNormal == Vector2.up, 1));
        LevelScenes.Shoot(new Vector2(0, -150)); // into the floor it runs on
        Assert.Equal((1, 1), (jumps, bubble.totalShots));

        // Up and to the left, away from the floor, is legal: the jump is spent and a second shot
        // is counted.
        LevelScenes.Shoot(new Vector2(-50, 150));
        Assert.Equal((0, 2), (jumps, bubble.totalShots));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void JumpsAreSpentInTheAirAndSlowMotionWaitsForTheirReturn()
    {
        GameHost.Fresh();
        LevelScenes.Play();
        LevelScenes.Shoot(UpRight);

        // With the jump already spent in the air, aiming keeps normal time and the release fires
        // nothing, so shots stay at 1.
        LevelScenes.Aim(UpRight, 2);
        Assert.Equal(1f, Time.timeScale);
        LevelScenes.Release();
        Assert.Equal((0, 1), (jumps, bubble.totalShots));

        LevelScenes.Aim(UpRight, 2);
        // Aim is held while the bubble lands; one frame after landing the jump is back and slow
        // motion starts, with the fixed step at 0.002.
        Assert.True(Host.RunUntil(() => bubble.attachedToTransform, 1));
        Host.Frame();
        Assert.Equal((1, 0.1f, 0.002f), (jumps, Time.timeScale, Time.fixedDeltaTime));
        LevelScenes.Release();
        Assert.Equal((0, 2, 1f), (jumps, bubble.totalShots, Time.timeScale));
        // The run's recorded stats count both jumps.
        Assert.Equal(2, StatsRecorder.currentStats.jumps);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AWinKeepsTheBestStatsAndTheCompleteScreenShowsCurrentAndBest()
    {
        var dir = GameHost.Fresh();
        // An earlier best of time 0.5, 3 jumps and only the middle gem is on disk before play.
        File.WriteAllText(Path.Combine(dir, "progress.json"), "{\"progresses\":[{\"levelInfo\":{\"worldNum\":1,\"levelNum\":0}," +
            "\"levelStats\":{\"isCompleted\":true,\"time\":0.5,\"realtime\":0.5,\"jumps\":3,\"gems\":[false,true,false],\"superGem\":false}}]," +
            "\"currentLevel\":{\"worldNum\":1,\"levelNum\":0}}");
        LevelScenes.Play();
        LevelScenes.Shoot(UpRight);

        Assert.True(Host.RunUntil(() => SceneLoader.instance.IsLoaded(Scenes.complete), 5));
        var best = ProgressLoaderSaver.GetLevelProgress(new LevelInfo(1, 0)).levelStats;
        // The merge keeps the better value per field: 1 jump from this run, time 0.5 from the old
        // record, and the old gem set.
        Assert.Equal((1, 0.5f), (best.jumps, best.time));
        Assert.Equal(new[] { false, true, false }, best.gems);
        // previousStats keeps the old record's 3 jumps for comparison on the screen.
        Assert.Equal(3, StatsRecorder.previousStats.jumps);

        var display = Object.FindObjectOfType<CompletionStatsDisplay>();
        // Each text shows the current value first and the best after it inside a color tag, as
        // with the 00.50 best time.
        Assert.StartsWith("1<color", display.jumpText.text);
        Assert.StartsWith(TimerManager.TimeToStringShort(StatsRecorder.currentStats.time), display.timeText.text);
        Assert.Contains(">00.50</color>", display.timeText.text);
        // The second gem, collected in the earlier run, shows the gemBefore sprite.
        Assert.Equal("gemBefore", display.gemImages[1].sprite.name);
        // The best-jumps image appears only after some time, so the test waits for it.
        Assert.True(Host.RunUntil(() => display.jumpImage.sprite?.name == "bestJumps", 2));
        Assert.Empty(Host.exceptions);
    }

    static T Made<T>(Action<T> set, params Type[] types) where T : Component
    {
        // Like Make, but the listed component types are added when the object is created, before
        // it is deactivated.
        var go = new GameObject(typeof(T).Name, types);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        set(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Returns the T on a child named after T, got through LevelScenes.Child with that name and
    /// type.
    /// </summary>
    static T Part<T>(Component c) where T : Component => LevelScenes.Child(c.gameObject, typeof(T).Name, typeof(T)).GetComponent<T>();

    /// <summary>The targets of every static event the bubble's visuals listen to.</summary>
    static object[] Listeners() => new[] { typeof(Bubble), typeof(ShotManager), typeof(ShotTimeManager), typeof(LevelSection), typeof(Background) }
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .SelectMany(f => (f.GetValue(null) as Delegate)?.GetInvocationList() ?? new Delegate[0]).Select(d => d.Target).ToArray();

    [Fact]
    public void DestroyedBubbleVisualsLeaveTheStaticEvents()
    {
        GameHost.Fresh();
        LevelScenes.Play();
        // Each visual gets its serialized references before activation; the tuple assignments fill
        // several fields at once from child parts and a Blink prefab.
        var anim = Made<AnimateBubble2>(a => (a.secondarySpriteRenderer, a.highlight, a.jumpIndicator, a.blinkJuice) =
            (Part<SpriteRenderer>(a), Part<SpriteRenderer>(a), Part<SpriteRenderer>(a), Host.Prefab("Blink")), typeof(SpriteRenderer));
        var trail = Made<BubbleTrail>(t => (t.target, t.childParticleSystem, t.trailOutline) =
            (bubble.transform, Part<ParticleSystem>(t), Part<LineRenderer>(t)), typeof(LineRenderer));
        var mask = Made<MaskingCamera>(m => (m.renderTextureName, m.renderTextureDescriptor, m.applyMaterial, m.textureName) =
            ("Mask", new RenderTexture(1, 1, 0), new Material(), "_Mask"), typeof(Camera));
        // Superset first again: all three visuals are among the event targets once they are
        // active.
        Assert.Subset(Listeners().ToHashSet(), new object[] { anim, trail, mask }.ToHashSet());

        // Unity carries out Object.Destroy at the end of the frame, so one frame runs before the
        // check.
        foreach (var c in new Component[] { anim, trail, mask }) Object.Destroy(c.gameObject);
        Host.Frame();
        var (rotation, at) = (anim.transform.rotation, trail.transform.position);
        LevelScenes.Shoot(UpRight);
        // OnChange is raised by hand so a background event also reaches any listener still
        // subscribed.
        Background.OnChange?.Invoke();
        Host.Run(0.3f);
        // Unchanged rotation and position show that the shot, the background event and 0.3 of play
        // no longer move the destroyed visuals.
        Assert.Equal((rotation, at), (anim.transform.rotation, trail.transform.position));
        Assert.Empty(Listeners().Intersect(new object[] { anim, trail, mask }));
        Assert.Empty(Host.exceptions);
    }
}
