/*
 * xUnit tests that write levels as rows of characters with LevelScenes.WriteLevels, play them
 * through GameHost and Host, and check each block type's behaviour. They place the bubble with
 * Spawn and Jump and step frames until a condition holds. Each test starts from GameHost.Fresh and
 * counts deaths, bounces and other events through static event subscriptions. Most of them end by
 * asserting that Host.exceptions is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The block types keep their rules in a built section. The bubble is put next to each block
/// through its own Spawn and Jump, as StartPosition and ShotManager call them.
/// </summary>
public class BlockTests
{
    static Bubble bubble => Bubble.instance;
    static Vector3 pos => Bubble.instance.transform.position;
    /// <summary>
    /// Finds the block whose tile position is (x, y); First throws when there is none, so a wrong
    /// coordinate fails the test at once.
    /// </summary>
    static SBlock Block(int x, int y) => Object.FindObjectsOfType<SBlock>().First(b => b.tileData.localPosition == new Vector2(x, y));
    /// <summary>
    /// The true argument includes inactive children, so parts that a block's rule has switched off
    /// are still found.
    /// </summary>
    static T At<T>(int x, int y) => Block(x, y).GetComponentInChildren<T>(true);
    /// <summary>
    /// Places the bubble at (x, y) and jumps it straight down, so it falls onto whatever tile lies
    /// below that point.
    /// </summary>
    static void Drop(float x, float y) { bubble.Spawn(new Vector2(x, y)); bubble.Jump(new Vector2(0, -1)); }
    /// <summary>
    /// Steps frames through Host.RunUntil until the condition holds, with the given seconds as its
    /// limit; callers assert the bool it returns.
    /// </summary>
    static bool Until(System.Func<bool> condition, float seconds = 2) => Host.RunUntil(condition, seconds);

    [Fact]
    public void EachBlockTypeKeepsItsRule()
    {
        GameHost.Fresh();
        // The last row is tile row 0 and rows count upward, so of these six rows the top one is y
        // 5. For example, the G in the fourth row, column 3, is At<Gem>(3, 2), and the M in the
        // third row, column 12, is Block(12, 3).
        LevelScenes.WriteLevels(new[]
        {
            "............................................#.....",
            "............................................#.....",
            "............M.......*.=.............N......^#.....",
            "...G.0........R...Y.....W.~.................#.....",
            ".SI....K.Ll.....B.Y.....W.~#T..#.X....C..E..#.A..#",
            "##################################################",
        });
        // The counters are hooked to static Bubble events before Play, so events raised while the
        // level starts are counted too.
        int bounces = 0, sticks = 0, turns = 0, died = 0;
        Bubble.OnBounce += n => bounces++;
        Bubble.OnStickSpecial += () => sticks++;
        Bubble.OnDie += () => died++;
        LevelScenes.Play();
        // The traveler exists only once the level has been built, so its event is hooked after
        // Play.
        At<Traveler>(28, 1).OnTurn += d => turns++;

        // Sprites picked from the neighbours; spikes turned away from the ground; no ghost out of challenge play.
        var ice = At<BlockSpriteHandler>(2, 1);
        Assert.Equal(("horseshoe", 180), (ice.spriteRenderer.sprite.name, Mathf.RoundToInt(ice.spriteRenderer.transform.eulerAngles.z)));
        Assert.Equal(-1f, At<SpikeAlign>(43, 3).transform.up.x, 3);
        Assert.False(At<EnemyBlock>(36, 3).theEnemy.activeSelf);

        Drop(3, 4); // gem
        Assert.True(Until(() => !At<Gem>(3, 2).theGem.activeSelf));
        Assert.True(StatsRecorder.currentStats.gems[0]);

        Drop(5, 4); // power item without gravity
        var item = At<PowerItem>(5, 2);
        // While the item acts, its local x reads 100 and the bubble's gravity scale is 0;
        // afterwards the item goes back to local x 0.
        Assert.True(Until(() => item.transform.localPosition.x == 100));
        Assert.Equal(0f, bubble.currentGravityScale);
        Assert.True(Until(() => item.transform.localPosition.x == 0));

        Drop(7, 3); // key: the lock opens, the inverse lock closes
        Assert.True(Until(() => bubble.attachedToTransform));
        // The lock at (9, 1) has its object off, while the inverse lock at (10, 1) has its object
        // on.
        Assert.Equal((false, true), (At<KeyBlock>(9, 1).objectToSetActive.activeSelf, At<KeyBlock>(10, 1).objectToSetActive.activeSelf));

        Drop(12, 5); // moving block: nothing above, so it goes down to the floor
        Assert.True(Until(() => bubble.attachedToTransform));
        // Once the bubble has left the key for the moving block, the lock's object at (9, 1) is
        // active again.
        Assert.True(At<KeyBlock>(9, 1).objectToSetActive.activeSelf);
        var moving = Block(12, 3).transform;
        // The block starts at y 3 and stops at y 1, on the floor row at y 0, and still carries the
        // bubble.
        Assert.True(Until(() => moving.position.y == 1));
        Assert.Equal(moving, bubble.attachedToTransform);

        Drop(14, 4); // rotating block
        Assert.True(Until(() => bubble.attachedToTransform));
        Host.Run(0.4f);
        // 0.4 seconds after the bubble attaches, the rotating block at (14, 2) stands at 180
        // degrees, within 1 degree.
        Assert.Equal(180f, Block(14, 2).transform.eulerAngles.z, 1);

        Drop(16, 4); // super bounce
        Assert.True(Until(() => bounces == 1));
        // After the single bounce, the bubble moves up faster than 3 and is attached to nothing.
        Assert.True(bubble.rb.velocity.y > 3 && !bubble.attachedToTransform);

        bubble.Spawn(new Vector2(17, 2)); // sticky wall: no slide
        // The bubble jumps sideways into the sticky column at x 18, whose tiles are (18, 1) and
        // (18, 2).
        bubble.Jump(new Vector2(3, 0));
        Assert.True(Until(() => bubble.attachedToTransform));
        var stuck = pos;
        Host.Run(0.5f);
        Assert.Equal(stuck, pos);

        Drop(20, 5); // sticky special: held where it is, without gravity
        Assert.True(Until(() => sticks == 1));
        Host.Run(0.3f);
        // The bubble stays on the sticky special's own tile (20, 3) rather than falling to the
        // floor.
        Assert.Equal(new Vector3(20, 3, 0), pos);

        Drop(22, 5); // one-way ground holds from above
        Assert.True(Until(() => bubble.attachedToTransform));
        Assert.Equal(Block(22, 3).transform, bubble.attachedToTransform);
        bubble.Spawn(new Vector2(22, 1.5f)); // and not from below
        // Jumping up from below, the bubble passes the one-way block at (22, 3) and ends attached
        // to the floor block (22, 0).
        bubble.Jump(new Vector2(0, 5));
        Assert.True(Until(() => bubble.attachedToTransform));
        Assert.Equal(Block(22, 0).transform, bubble.attachedToTransform);

        Drop(24, 4); // water: no gravity, drag
        Assert.True(Until(() => bubble.isInWater));
        // Inside the water, the rigidbody's gravity scale is 0 and its drag is 5.
        Assert.Equal((0f, 5f), (bubble.rb.gravityScale, bubble.rb.drag));
        Drop(26, 4); // a current pushes along its up
        Assert.True(Until(() => bubble.isInWater));
        Assert.True(Until(() => bubble.rb.velocity.y > 0, 1));

        Assert.True(turns > 0); // the traveler turned at the walls and stays between them
        // The walls stand at x 27 and x 31, so the traveler's first child must stay within half a
        // tile of each.
        Assert.InRange(Block(28, 1).transform.GetChild(0).position.x, 27.5f, 30.5f);

        bubble.Spawn(new Vector2(35, 2)); // the edge crawler goes along the floor and up the wall
        var crawler = At<TravelAlongEdges>(33, 1).transform;
        Host.Run(0.3f);
        // After 0.3 seconds the crawler is still on the floor at y 0.9. It then climbs past y 1.2
        // at x 31.9, against the wall at column 31.
        Assert.Equal(0.9f, crawler.position.y, 2);
        Assert.True(Until(() => crawler.position.y > 1.2f));
        Assert.Equal(31.9f, crawler.position.x, 2);

        var shot = At<Cannon>(38, 1).projectileInChild.GetComponent<Rigidbody2D>(); // the cannon spits up
        // Waits until the cannon's child projectile is active and moving straight up at speed 5.
        Assert.True(Until(() => shot.gameObject.activeSelf && shot.velocity == new Vector2(0, 5)));

        bubble.Spawn(new Vector2(39.5f, 1)); // aiming at the end's pad registers it
        var pad = At<RegisterReaction>(41, 1).spriteRenderer;
        // The pad's renderer is on while the aim points at it, and it turns off once the aim is
        // moved away, before Release ends the gesture.
        LevelScenes.Aim(new Vector2(150, 40), 5);
        Assert.True(pad.enabled);
        LevelScenes.Move(new Vector2(390, 700 + 150), 5);
        Assert.True(Until(() => !pad.enabled, 1));
        LevelScenes.Release();

        bubble.Spawn(new Vector2(48, 1.25f)); // the aimed cannon spits at it, along x when nearly level
        // Only shots moving right are counted, which picks out the aimed cannon's shot at the
        // bubble to its right at x 48.
        Rigidbody2D Flying() => Object.FindObjectsOfType<Projectile>().Select(p => p.GetComponent<Rigidbody2D>()).FirstOrDefault(r => r.velocity.x > 0);
        Assert.True(Until(() => Flying()));
        Assert.Equal(new Vector2(5, 0), Flying().velocity);
        Assert.True(Until(() => died == 1));
        // The switch key is switch_surface, then '@', then the projectile's clone name.
        Assert.Equal("spit", SoundEngine.switches["switch_surface@AimedProjectile(Clone)"]);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AimedCannonsEachFireTheirOwnShotEveryCoolDownAtTheRestingBubble()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(new[] { ".S....A.A#", "##########" });
        int died = 0;
        Bubble.OnDie += () => died++;
        LevelScenes.Play();

        // Both fire in the same frame, each its own shot, straight at the bubble resting at the start.
        Rigidbody2D[] Flying() => Object.FindObjectsOfType<Projectile>().Select(p => p.GetComponent<Rigidbody2D>()).Where(r => r.velocity.x < 0).ToArray();
        // The cannons at x 6 and x 8 both lie to the right of the bubble at x 1, so both shots fly
        // left at speed 5.
        Assert.True(Until(() => Flying().Length == 2, 3));
        Assert.All(Flying(), r => Assert.Equal(new Vector2(-5, 0), r.velocity));
        Assert.True(Until(() => died == 1, 3));
        Assert.Contains("bub_burst", SoundEngine.events);
        // Pooled shots that hit the bubble or the wall come again at it after each respawn; none is lost.
        Assert.True(Until(() => died == 4, 7));
        Assert.DoesNotContain(Object.FindObjectsOfType<Projectile>(), p => p.GetComponent<Rigidbody2D>().velocity == Vector2.zero);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void InChallengePlayTheGhostAppearsAtItsBlockAndHuntsTheBubble()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(new[] { ".S....N..", "#########" });
        int died = 0;
        Bubble.OnDie += () => died++;
        // Only challenge play shows the ghost; the first test, in normal play, asserts that its
        // enemy object stays off.
        LevelScenes.Play(PlayType.challenge);

        var ghost = At<Enemy>(6, 1).transform;
        Assert.True(ghost.gameObject.activeInHierarchy);
        Assert.InRange(ghost.position.x, 5, 6);
        Assert.True(Until(() => died == 1, 4));
        Assert.Contains("e_ghost_despawn", SoundEngine.events);
        // After the kill, the ghost is parked at local (9999, 9999, 9999). It returns to its block
        // at local zero once the bubble is shown again.
        Assert.Equal(Vector3.one * 9999, ghost.localPosition);
        Assert.True(Until(() => !bubble.isHidden));
        Assert.Equal(Vector3.zero, ghost.localPosition);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void GemsAlreadyWonShowAsGhostsAndAPickedGemReturnsOnRespawn()
    {
        var dir = GameHost.Fresh();
        // In the saved gems array only index 1 is true, so the middle gem, At<Gem>(5, 1), counts
        // as already won.
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "progress.json"), "{\"progresses\":[{\"levelInfo\":{\"worldNum\":1,\"levelNum\":0}," +
            "\"levelStats\":{\"isCompleted\":true,\"time\":9,\"realtime\":9,\"jumps\":9,\"gems\":[false,true,false],\"superGem\":false}}]}");
        LevelScenes.WriteLevels(new[] { ".S.G.G.G.", "#########" });
        LevelScenes.Play();

        var gems = new[] { At<Gem>(3, 1), At<Gem>(5, 1), At<Gem>(7, 1) };
        // The won gem is drawn at scale 0.6 and in gray, while the other two stay at full scale.
        Assert.Equal(new[] { 1f, 0.6f, 1f }, gems.Select(g => g.transform.localScale.x));
        Assert.Equal(Color.gray, gems[1].renderersToColor[0].color);
        Drop(7, 3);
        Assert.True(Until(() => !gems[2].theGem.activeSelf));
        // Picking the third gem records only that gem; the earlier win does not appear in
        // currentStats.
        Assert.Equal(new[] { false, false, true }, StatsRecorder.currentStats.gems);
        bubble.Spawn(new Vector2(1, 1));
        // Respawning the bubble brings the picked gem back and clears its record.
        Assert.True(gems[2].theGem.activeSelf);
        Assert.Equal(new[] { false, false, false }, StatsRecorder.currentStats.gems);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AKeyGoneWithItsSectionIsNotRestoredAndACrawlerKilledInACornerKeepsItsFace()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(new[] { ".....X....", "..K..#....", ".S........", "##########" });
        int died = 0;
        Bubble.OnDie += () => died++;
        LevelScenes.Play();
        var crawler = At<TravelAlongEdges>(5, 3);
        crawler.OnCorner += () => bubble.Kill(); // dies while the crawler turns over the block's edge
        Assert.True(Until(() => died == 1));
        Host.Run(0.2f);
        // 0.2 seconds after the death at the corner, the crawler's disableOnCorner component is
        // still enabled.
        Assert.True(crawler.disableOnCorner.enabled);

        Drop(2, 4); // the key is taken, then its section goes and a bubble spawns
        var key = At<Key>(2, 2);
        // The key counts as taken once its child renderer is fully clear.
        Assert.True(Until(() => key.childRenderer.color.Equals(Color.clear)));
        Object.Destroy(InSceneLevel.instance.levelGenerator.currentSection.gameObject);
        // One frame passes so the destroyed section is gone before the respawn; the key must still
        // be clear after it.
        Host.Frame();
        bubble.Spawn(new Vector2(1, 1));
        Assert.Equal(Color.clear, key.childRenderer.color);
    }

    [Fact]
    public void ASingleKisserAfterThePairStandsInTheMiddle()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(new[] { ".S..E", "#####" }, new[] { ".S..E", "#####" });
        // levelExtras changes the emoji sequences. The first sequence gets both kissers, and an
        // added pre-level sequence for level (1, 1) gets the crush alone.
        LevelScenes.levelExtras = _ =>
        {
            var seq = LevelScenes.emojis.emojiSequences;
            seq[0].spitkisserCharacter = SpitkisserCharacter.crushAndSweetheart;
            var next = ScriptableObject.CreateInstance<EmojiSequenceSO>();
            (next.levelInfo, next.isPreLevel, next.emoji, next.spitkisserCharacter) = (new LevelInfo(1, 1), true, seq[0].emoji, SpitkisserCharacter.crush);
            LevelScenes.emojis.emojiSequences = seq.Append(next).ToArray();
        };
        LevelScenes.Play(PlayType.story);
        SpitkisserController Kisser() => Object.FindObjectsOfType<SpitkisserController>().Single(k => k.isStartKisser);
        // With the pair present, the crush stands at local x -1; after the level change it stands
        // alone at local x 0.
        Assert.Equal(-1, Kisser().crush.transform.localPosition.x);
        bool started = false;
        // The handler is hooked before GotoNextLevel so that the start of the next level is seen.
        InSceneLevel.OnStartNewLevel += () => started = true;
        InSceneLevel.instance.GotoNextLevel();
        Assert.True(Until(() => started, 5));
        Assert.False(Kisser().sweetheart.gameObject.activeSelf);
        Assert.Equal(0, Kisser().crush.transform.localPosition.x);
    }

    [Fact]
    public void AFaceWithoutPupilsTakesAnExpressionAndANamedTargetTakesTheDestroyedOnesPlace()
    {
        GameHost.Fresh();
        SpriteRenderer R() => new GameObject("R", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var face = new GameObject("Face").AddComponent<Face>();
        (face.eyeL, face.eyeR, face.mouth) = (R(), R(), R());
        face.happyExpression = ScriptableObject.CreateInstance<ExpressionSO>();
        (face.happyExpression.pupilL, face.happyExpression.pupilR, face.happyExpression.mouth) = (LevelScenes.Blank("p"), LevelScenes.Blank("p"), LevelScenes.Blank("smile"));
        // MakeExpression is called on a face that has no pupil renderers set, and it still sets
        // the mouth sprite.
        face.MakeExpression(ExpressionType.happy);
        Assert.Equal("smile", face.mouth.sprite.name);

        GameObject Target(float x)
        {
            var go = new GameObject("Target");
            // The object is inactive while its position and name are set, so NamedTarget is first
            // enabled with myName already "goal".
            go.SetActive(false);
            (go.transform.position, go.AddComponent<NamedTarget>().myName) = (new Vector3(x, 0), "goal");
            go.SetActive(true);
            return go;
        }
        Object.Destroy(Target(1)); // its scene unloads, then loads again
        Host.Frame();
        Target(3);
        // The follower is made after the second target, and one frame later it sits on that target
        // at x 3, not on the destroyed one at x 1.
        var follower = new GameObject("Follower").AddComponent<StayOnTarget>();
        follower.targetName = "goal";
        Host.Frame();
        Assert.Equal(new Vector3(3, 0), follower.transform.position);
    }
}
