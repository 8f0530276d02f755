/*
 * Builds in code the scenes and prefabs a level needs, so the game's SceneLoader can load "Level",
 * "LevelBase" and "Complete" by name. Register names the layers, makes every prefab through
 * MakePrefabs and registers the three builders. The builders read static fields (level, playType,
 * levelExtras, blocks, emojis, sectionPrefab), so those must hold their values before a load
 * starts. BuildBase stores the TouchInputHandler that the pointer helpers drive. WriteLevels turns
 * character maps into blueprint files through the legend table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part for play: the "Level", "LevelBase" and "Complete" scenes and the prefabs they
/// use (bubble, section, one block prefab per BlockType), made as their scene and prefab files would
/// hold them, the project's layers, level files written into the persistent folder, and pointer
/// input. Use: GameHost.Fresh(); [WriteLevels(...)]; Scenes.StartRoot(); Register();
/// SceneLoader.instance.LoadScene(Scenes.level) — or Play(), which does the last two and waits for
/// the bubble to be spat.
/// </summary>
public static class LevelScenes
{
    // Layers (the project's tag and layer settings) and the masks the serialized fields hold.
    public const int Ground = 8, Deadly = 9, BubbleLayer = 10, OneWay = 11, Starpad = 12, WaterLayer = 4;
    /// <summary>
    /// The shift binds tighter than the or, so groundMask is 256 | 2048 = 2304 (Ground and One-way)
    /// and solidMask is 256 | 512 = 768 (Ground and Deadly).
    /// </summary>
    public static readonly int groundMask = 1 << Ground | 1 << OneWay, solidMask = 1 << Ground | 1 << Deadly;

    /// <summary>InSceneLevel's single-scene fields, used when only Root and Level are loaded.</summary>
    public static LevelInfo level = new LevelInfo(1, 0);
    /// <summary>
    /// Play overwrites level and playType before loading, and BuildLevel copies them into the new
    /// InSceneLevel. Reassigning them after the scene is built does not change that InSceneLevel.
    /// </summary>
    public static PlayType playType = PlayType.replay;

    /// <summary>More that the "Level" scene holds (other jobs' objects), set before its objects wake.</summary>
    public static Action<InSceneLevel> levelExtras;
    /// <summary>
    /// blocks, sectionPrefab and emojis stay null until MakePrefabs runs from Register. The kisser
    /// blocks take emojis and the section prefab takes blocks, so MakePrefabs builds emojis before
    /// the kissers and blocks before the section prefab.
    /// </summary>
    public static BlockPrefabDictionary blocks;
    public static GameObject sectionPrefab, bubblePrefab;
    public static EmojiSequenceSetSO emojis;
    /// <summary>
    /// Set by BuildBase; Press and Release call it directly, so they throw a NullReferenceException
    /// until the base scene has been built.
    /// </summary>
    public static TouchInputHandler input;

    /// <summary>
    /// Characters missing here, such as '.', make no tile. Block types with no character, such as
    /// pinwheel and stickyNormal, cannot be written from a map.
    /// </summary>
    public static readonly Dictionary<char, BlockType> legend = new Dictionary<char, BlockType>
    {
        ['#'] = BlockType.regular, ['^'] = BlockType.deadly, ['S'] = BlockType.start, ['E'] = BlockType.end,
        ['P'] = BlockType.power, ['0'] = BlockType.powerNograv, ['G'] = BlockType.valuable, ['K'] = BlockType.key,
        ['L'] = BlockType.keyBlock, ['l'] = BlockType.inverseLock, ['M'] = BlockType.movingBlock,
        ['R'] = BlockType.rotatingBlock, ['C'] = BlockType.cannon, ['A'] = BlockType.aimingCannon,
        ['W'] = BlockType.water, ['~'] = BlockType.current, ['T'] = BlockType.deadlyTravel,
        ['X'] = BlockType.spikeEdges, ['B'] = BlockType.superBouncy, ['Y'] = BlockType.stickyBlock,
        ['*'] = BlockType.stickySpecial, ['='] = BlockType.oneWay, ['N'] = BlockType.enemyNormal, ['I'] = BlockType.ice,
    };

    /// <summary>World 1 in the persistent folder, one level per map (rows top down, '.' empty).</summary>
    public static void WriteLevels(params string[][] maps)
    {
        // Writes under Application.persistentDataPath, so GameHost.Fresh must run first to point
        // it at the test's own folder.
        var dir = Path.Combine(Application.persistentDataPath, "World001");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "worldPackInfo.json"), "{\"modified\": 1}");
        File.WriteAllText(Path.Combine(dir, "worldInfo.json"), "{\"worldNum\": 1, \"isCustomWorld\": false, \"trackStats\": true, \"hasStory\": true}");
        // Map index l becomes both the level number and the file name. For example, l = 2 gives
        // Blueprint002.json with levelNum 2 and title "Level 2".
        for (int l = 0; l < maps.Length; l++)
        {
            var tiles = new List<string>();
            for (int row = 0; row < maps[l].Length; row++)
                for (int x = 0; x < maps[l][row].Length; x++)
                    if (legend.TryGetValue(maps[l][row][x], out var type))
                        tiles.Add($"{{\"blockType\": {(int)type}, \"localPosition\": {{\"x\": {x}, \"y\": {maps[l].Length - 1 - row}}}, \"localRotation\": 0}}");
            // Inside the interpolated parts, doubled braces stand for literal JSON braces.
            File.WriteAllText(Path.Combine(dir, $"Blueprint{l:000}.json"), "{\"tileDataList\": [" + string.Join(", ", tiles) +
                $"], \"backgroundElements\": [], \"levelInfo\": {{\"worldNum\": 1, \"levelNum\": {l}}}, \"blueprintInfo\": {{\"created\": 1, \"lastModified\": 1, \"author\": \"\", \"title\": \"Level {l}\", \"description\": \"\", \"message\": \"\"}}}}");
        }
    }

    /// <summary>Loads the level scene through the game's SceneLoader and runs until the bubble is spat.</summary>
    public static void Play(PlayType type = PlayType.replay, int levelNum = 0)
    {
        // Set before the load, because BuildLevel reads them when the scene is built.
        playType = type;
        level = new LevelInfo(1, levelNum);
        Scenes.StartRoot();
        Register();
        SceneLoader.instance.LoadScene(Scenes.level);
        // Waits up to 5 for a visible bubble; on timeout the exceptions the host has caught are
        // joined into the thrown message.
        if (!Host.RunUntil(() => Bubble.instance && !Bubble.instance.isHidden, 5))
            throw new Exception("The bubble was not spat: " + string.Join("\n", Host.exceptions));
    }

    public static void Register()
    {
        // Gives each layer number its name, as the project's tag and layer settings would.
        foreach (var (layer, name) in new[] { (Ground, "Ground"), (Deadly, "Deadly"), (BubbleLayer, "Bubble"), (OneWay, "One-way"), (Starpad, "Starpad") })
            LayerMask.SetLayerName(layer, name);
        MakePrefabs();
        SceneManager.Register("Level", BuildLevel);
        SceneManager.Register("LevelBase", BuildBase);
        SceneManager.Register("Complete", BuildComplete);
    }

    // ---- Input: the pointer as the EventSystem would deliver it to TouchInputHandler ----

    static PointerEventData Pointer(Vector2 p) => new PointerEventData(EventSystem.current) { pointerId = -1, position = p };
    /// <summary>
    /// Position and button state are set before OnPointerDown, and one frame runs afterwards so
    /// per-frame code sees the press.
    /// </summary>
    public static void Press(Vector2 p) { Input.mousePosition = p; Input.SetMouseButton(0, true); input.OnPointerDown(Pointer(p)); Host.Frame(); }
    /// <summary>
    /// Sends no pointer event: only the mouse position changes, held for the given number of
    /// frames.
    /// </summary>
    public static void Move(Vector2 p, int frames = 1) { Input.mousePosition = p; for (int i = 0; i < frames; i++) Host.Frame(); }
    /// <summary>
    /// Releases at whatever position Press or Move last left in Input.mousePosition.
    /// </summary>
    public static void Release() { Input.SetMouseButton(0, false); input.OnPointerUp(Pointer(Input.mousePosition)); Host.Frame(); }

    /// <summary>A drag by delta screen pixels, held for some frames.</summary>
    public static void Aim(Vector2 delta, int holdFrames = 25)
    {
        // From (540, 700) the pointer moves in five equal steps. For example, delta (0, -200)
        // visits y 660, 620, 580, 540 and 500, then stays at 500 for holdFrames frames. With the
        // defaults that is 1 + 5 + 25 = 31 frames.
        var start = new Vector2(540, 700);
        Press(start);
        for (int i = 1; i <= 5; i++) Move(start + delta * (i / 5f));
        Move(start + delta, holdFrames);
    }
    public static void Shoot(Vector2 delta) { Aim(delta); Release(); }

    // ---- Prefabs ----

    public static Sprite Blank(string name)
    {
        // A 1 by 1 texture with its pivot at the lower left corner; only the name differs between
        // the sprites made here.
        var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }
    static Sprite[] Blanks(string name) => new[] { Blank(name) };
    static T SO<T>(Action<T> set) where T : ScriptableObject { var so = ScriptableObject.CreateInstance<T>(); set(so); return so; }
    static AnimationCurve Linear => AnimationCurve.Linear(0, 0, 1, 1);

    public static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        var go = new GameObject(name, types);
        // worldPositionStays false keeps the child's local transform as created, at zero under its
        // parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }
    static SpriteRenderer R(GameObject parent, string name) => Child(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
    /// <summary>
    /// Layer and tag go on the whole GameObject. size is a box's side or a circle's diameter, so
    /// size 0.7 gives radius 0.35.
    /// </summary>
    static T Box<T>(GameObject go, int layer, string tag, bool trigger = false, float size = 1) where T : Collider2D
    {
        go.layer = layer;
        go.tag = tag;
        var c = go.AddComponent<T>();
        c.isTrigger = trigger;
        if (c is BoxCollider2D b) b.size = Vector2.one * size;
        if (c is CircleCollider2D cc) cc.radius = size / 2;
        return c;
    }

    /// <summary>A block prefab: an SBlock with a unit box that is solid, a trigger (trigger true) or none (null).</summary>
    static GameObject Block(string name, Action<GameObject, SBlock> build, int layer = Ground, string tag = "Ground", bool? trigger = false)
        => Host.Prefab(name, go =>
        {
            var sb = go.AddComponent<SBlock>();
            // trigger null skips the collider. Otherwise the unit box is added before build runs,
            // so build sees it and can add further children.
            if (trigger.HasValue) Box<BoxCollider2D>(go, layer, tag, trigger.Value);
            build?.Invoke(go, sb);
        });

    /// <summary>
    /// Gravity scale 0 keeps gravity from pulling the projectile. It is on the Deadly layer with
    /// tag "Deadly/Spit" and a 0.4 circle, radius 0.2.
    /// </summary>
    static GameObject Projectile(GameObject go)
    {
        var p = go.AddComponent<Projectile>();
        p.spriteRenderer = R(go, "Sprite");
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box<CircleCollider2D>(go, Deadly, "Deadly/Spit", size: 0.4f);
        return go;
    }

    /// <summary>
    /// The block root gets no collider (trigger null). The Starpad pad is a trigger child carrying
    /// RegisterReaction, RegisterTrajectory and the reaction's renderer.
    /// </summary>
    static GameObject Kisser(bool isStart, GameObject emojiContainer) => Block(isStart ? "Start" : "End", (go, sb) =>
    {
        var k = go.AddComponent<SpitkisserController>();
        k.isStartKisser = isStart;
        k.sBlock = sb;
        k.emojis = emojis;
        k.emojiContainerPrefab = emojiContainer;
        k.delayOnEnd = 0.2f;
        k.startPosition = Child(go, "StartPosition").AddComponent<StartPosition>();
        var pad = Child(go, "Pad");
        Box<BoxCollider2D>(pad, Starpad, "Untagged", true);
        var reaction = pad.AddComponent<RegisterReaction>();
        reaction.registerTrajectory = pad.AddComponent<RegisterTrajectory>();
        reaction.spriteRenderer = pad.AddComponent<SpriteRenderer>();
        k.registerTrajectoryRendererObject = pad;
        // Three dolls, named by SpitkisserCharacter values 0 to 2, share the kisser's
        // StartPosition and SBlock. The tuple below hands indexes 0, 1 and 2 to ymer, crush and
        // sweetheart.
        var dolls = new SpitkisserAnimationController[3];
        for (int i = 0; i < 3; i++)
        {
            var doll = Child(go, ((SpitkisserCharacter)i).ToString());
            var d = dolls[i] = doll.AddComponent<SpitkisserAnimationController>();
            d.startPosition = k.startPosition;
            d.animator = doll.AddComponent<Animator>();
            // The test Animator gets a 0.5 long "spit" clip with a "Spit" event at 0.3.
            d.animator.clipLengths["spit"] = 0.5f;
            d.animator.events.Add(("spit", 0.3f, "Spit"));
            d.face = Child(doll, "Face").AddComponent<Face>();
            var zone = Child(doll, "WinZone");
            Box<BoxCollider2D>(zone, 0, "Untagged", true);
            d.winZone = zone.AddComponent<WinZone>();
            d.winZone.animator = d.animator;
            d.winZone.sBlock = sb;
        }
        (k.ymer, k.crush, k.sweetheart) = (dolls[0], dolls[1], dolls[2]);
    }, trigger: null);

    /// <summary>
    /// gravity becomes the item's gravityScale: the power block passes 1 and powerNograv passes 0.
    /// </summary>
    static GameObject Power(string name, float gravity) => Block(name, (go, sb) =>
    {
        var item = Child(go, "Item");
        Box<CircleCollider2D>(item, 0, "Untagged", true, 0.8f);
        var p = item.AddComponent<PowerItem>();
        (p.respawnTime, p.gravityScale, p.highlightRenderer) = (1f, gravity, R(item, "Highlight"));
    }, trigger: null);

    /// <summary>
    /// The gate child carries its own solid Ground box, while the block root has none; isInverted
    /// is the only difference between the two lock prefabs.
    /// </summary>
    static GameObject Lock(string name, bool inverted) => Block(name, (go, sb) =>
    {
        var k = go.AddComponent<KeyBlock>();
        k.isInverted = inverted;
        k.objectToSetActive = Child(go, "Gate");
        Box<BoxCollider2D>(k.objectToSetActive, Ground, "Ground");
    }, trigger: null);

    /// <summary>
    /// Sticky prefabs keep Block's default solid Ground box and differ from plain blocks only in
    /// the isSticky flag.
    /// </summary>
    static GameObject Sticky(string name) => Block(name, (go, sb) => sb.isSticky = true);

    static void MakePrefabs()
    {
        // Timings for the emoji bubble the kissers spawn; it is made first so both kissers receive
        // the finished prefab.
        var ex = Host.Prefab("EmojiContainer", go =>
        {
            var e = go.AddComponent<EmojiContainer>();
            (e.emojiRenderer, e.containerRenderer) = (R(go, "Emoji"), R(go, "Container"));
            (e.scaleTime, e.holdTime, e.spawnWaitTime, e.scaleDownTime, e.moveToSpitTime) = (0.2f, 1f, 0.2f, 0.2f, 0.2f);
            (e.releaseFadeTime, e.releaseSizeTime, e.releaseFade) = (0.5f, 0.2f, Linear);
        });
        // Both sequences are for level 1-0 with the ymer character; the pre-level one uses the
        // cute animation and the other the dancing one.
        EmojiSequenceSO Seq(bool pre) => SO<EmojiSequenceSO>(s =>
        {
            (s.levelInfo, s.isPreLevel, s.emoji, s.spitkisserCharacter) = (new LevelInfo(1, 0), pre, Blank("emoji"), SpitkisserCharacter.ymer);
            s.deliverReceiveAnimation = pre ? SpitkisserAnimation.cute : SpitkisserAnimation.dancing;
        });
        emojis = SO<EmojiSequenceSetSO>(s => s.emojiSequences = new[] { Seq(true), Seq(false) });

        var deco = Host.Prefab("Deco");
        // Regular ground: the edge check and four-slice parts test only the Ground layer, 1 << 8 =
        // 256.
        var regular = Block("Regular", (go, sb) =>
        {
            var edge = go.AddComponent<IsEdgeBlock>();
            edge.groundLayer = 1 << Ground;
            var bones = edge.bonePlacer = go.AddComponent<BonePlacer>();
            (bones.spriteRenderer, bones.blobRenderer, bones.outlineRenderer) = (R(go, "Bone"), R(go, "Blob"), R(go, "Outline"));
            (bones.topSprite, bones.midSprite, bones.singleSprite) = (Blanks("top"), Blanks("mid"), Blanks("single"));
            var onEdge = go.AddComponent<EnableIfEdge>();
            (onEdge.isEdgeBlock, onEdge.enableOnEdge) = (edge, Child(go, "EdgeDecoration"));
            var four = go.AddComponent<FourSlice>();
            (four.checkLayer, four.cornerSprite, four.regularSprite, four.decoPrefab) = (1 << Ground, Blank("corner"), Blank("regular"), deco);
            (four.upperRightSpriteRenderer, four.lowerRightSpriteRenderer) = (R(go, "UR"), R(go, "LR"));
            (four.lowerLeftSpriteRenderer, four.upperLeftSpriteRenderer, four.fullSpriteRenderer) = (R(go, "LL"), R(go, "UL"), R(go, "Full"));
        });
        // Spikes sit on layer Deadly with tag "Deadly"; SpikeAlign gets Ground as groundLayer and
        // Deadly as otherAlignedLayer.
        var spike = Block("Deadly", (go, sb) =>
        {
            var a = go.AddComponent<SpikeAlign>();
            (a.cornerSprites, a.normalSprites, a.cornerOutlineSprite, a.normalOutlineSprite) = (Blanks("spikeCorner"), Blanks("spike"), Blank("cornerOutline"), Blank("outline"));
            (a.groundLayer, a.otherAlignedLayer, a.spriteRenderer, a.outlineSpriteRenderer) = (1 << Ground, 1 << Deadly, R(go, "Sprite"), R(go, "Outline"));
        }, Deadly, "Deadly");
        // Prefabs by BlockType; types left out here are filled in by the loop after the
        // dictionary.
        var p = new Dictionary<BlockType, GameObject>
        {
            [BlockType.regular] = regular,
            [BlockType.deadly] = spike,
            [BlockType.start] = Kisser(true, ex),
            [BlockType.end] = Kisser(false, ex),
            [BlockType.power] = Power("Power", 1),
            [BlockType.powerNograv] = Power("PowerNoGrav", 0),
            [BlockType.valuable] = Block("Gem", (go, sb) =>
            {
                // The gem's trigger circle sits on the block root, layer 0, diameter 0.8.
                Box<CircleCollider2D>(go, 0, "Untagged", true, 0.8f);
                var g = go.AddComponent<Gem>();
                g.theGem = Child(go, "TheGem");
                (g.renderersToColor, g.collectedColor, g.collectedScale) = (new[] { g.theGem.AddComponent<SpriteRenderer>() }, Color.gray, 0.6f);
            }, trigger: null),
            [BlockType.pinwheel] = Block("Pinwheel", (go, sb) =>
            {
                var blade = Child(go, "Blade");
                Box<BoxCollider2D>(blade, Deadly, "Deadly", size: 0.8f);
                // The blade is a solid deadly box, 0.8 wide, turned by a Rotator at 90.
                blade.AddComponent<Rotator>().angularVelocity = 90;
            }, trigger: null),
            [BlockType.deadlyTravel] = Block("Traveler", (go, sb) =>
            {
                var mover = Child(go, "Mover");
                Box<BoxCollider2D>(mover, Deadly, "Deadly", size: 0.8f);
                var t = mover.AddComponent<Traveler>();
                (t.doesMoveHorizontal, t.speed, t.lookStartDistance, t.lookEndDistance, t.groundLayer, t.revertPositionOnSpawn) = (true, 2, 0.4f, 0.6f, 1 << Ground, true);
            }, trigger: null),
            [BlockType.key] = Block("Key", (go, sb) =>
            {
                var k = go.AddComponent<Key>();
                (k.particleFreq, k.disabledColor, k.childRenderer, k.componentsToDisable) = (0.2f, Color.clear, R(go, "Key"), new MonoBehaviour[0]);
            }),
            [BlockType.keyBlock] = Lock("Lock", false),
            [BlockType.inverseLock] = Lock("InverseLock", true),
            [BlockType.spikeEdges] = Block("EdgeCrawler", (go, sb) =>
            {
                var crawler = Child(go, "Crawler");
                var t = crawler.AddComponent<TravelAlongEdges>();
                (t.speed, t.distanceToWall, t.lookAhead, t.groundLayer, t.cornerDuration) = (2, 0.4f, 0.5f, 1 << Ground, 0.1f);
                t.movingChild = Child(crawler, "Body").transform;
                Box<BoxCollider2D>(t.movingChild.gameObject, Deadly, "Deadly", size: 0.6f);
                var face = Child(crawler, "Face").AddComponent<TravelAlongEdgesFace>();
                face.travelAlongEdges = t;
                t.disableOnCorner = face;
            }, trigger: null),
            [BlockType.enemyNormal] = Block("Enemy", (go, sb) =>
            {
                // EnemyBlock.theEnemy and the Ghost child are the same object, which also gets the
                // deadly circle and the Enemy component.
                var ghost = go.AddComponent<EnemyBlock>().theEnemy = Child(go, "Ghost", typeof(TrailRenderer));
                Box<CircleCollider2D>(ghost, Deadly, "Deadly/Ghost", size: 0.6f);
                var e = ghost.AddComponent<Enemy>();
                (e.speed, e.lerpSpeed, e.lookStart, e.lookDistance, e.avoidLayer, e.screamDistance, e.screamTime) = (2, 0.1f, 0.5f, 0.5f, 1 << Ground, 2, 1);
            }, trigger: null),
            [BlockType.cannon] = Block("Cannon", (go, sb) =>
            {
                var align = go.AddComponent<AlignToWall>();
                (align.groundLayer, align.otherAlignedLayer) = (1 << Ground, 0);
                var c = go.AddComponent<Cannon>();
                (c.shootTime, c.shootForce, c.startNextShotTime, c.maxGrowSize) = (1, 5, 0.1f, 0.7f);
                // The cannon's projectile is a child built by Projectile, while the aimed cannon
                // gets a separate projectile prefab.
                c.projectileInChild = Projectile(Child(go, "Projectile")).GetComponent<Projectile>();
                c.projectileSpawn = Child(go, "Spawn").transform;
                c.projectileSpawn.localPosition = new Vector3(0, 0.6f, 0);
                c.animator = Child(go, "Body").AddComponent<Animator>();
                c.sparks = new[] { R(go, "Spark1"), R(go, "Spark2") };
            }, trigger: null),
            [BlockType.aimingCannon] = Block("AimedCannon", (go, sb) =>
            {
                var a = go.AddComponent<AimedCannon>();
                (a.coolDown, a.force) = (1, 5);
                a.projectilePrefab = Host.Prefab("AimedProjectile", pr => Projectile(pr));
            }, trigger: null),
            [BlockType.superBouncy] = Block("SuperBounce", (go, sb) => go.AddComponent<SuperBounce>().highlightRenderer = R(go, "Highlight")),
            [BlockType.stickyBlock] = Sticky("Sticky"),
            [BlockType.stickyNormal] = Sticky("StickyNormal"),
            [BlockType.stickyReverse] = Sticky("StickyReverse"),
            [BlockType.rotatingBlock] = Block("Rotating", (go, sb) => go.AddComponent<RotatingBlock>()),
            [BlockType.stickySpecial] = Block("StickySpecial", (go, sb) => go.AddComponent<StickySpecial>().gravity = 0, 0, "StickySpecial", true),
            [BlockType.oneWay] = Block("OneWay", (go, sb) => { go.AddComponent<OneWayGround>(); sb.acceptEditorRotation = true; }, OneWay, "One-way Ground"),
            [BlockType.movingBlock] = Block("Moving", (go, sb) =>
            {
                // Moving, one-way and current blocks are the prefabs here that set
                // acceptEditorRotation.
                sb.acceptEditorRotation = true;
                var m = go.AddComponent<MovingBlock>();
                (m.raycastOffset, m.stopDistance, m.collideMask, m.moveTime, m.moveCurve) = (0.6f, 0.5f, 1 << Ground, 0.1f, Linear);
                m.activeArrowSpriteRenderer = R(go, "Arrow");
                m.arrowTransform = m.activeArrowSpriteRenderer.transform;
            }),
            [BlockType.ice] = Block("Ice", (go, sb) =>
            {
                // Ice is the only prefab here with isSlippery; its BlockSpriteHandler gets one
                // sprite per neighbour shape.
                sb.isSlippery = true;
                var h = go.AddComponent<BlockSpriteHandler>();
                (h.spriteSide, h.spriteCorner, h.spriteHorseshoe, h.spriteTwoSides) = (Blank("side"), Blank("corner"), Blank("horseshoe"), Blank("twoSides"));
                (h.spriteFourSides, h.spriteNone, h.spriteInside, h.groundLayer) = (Blank("fourSides"), Blank("none"), Blank("inside"), 1 << Ground);
                h.spriteRenderer = R(go, "Sprite");
                h.spriteMask = Child(go, "Mask", typeof(SpriteMask)).GetComponent<SpriteMask>();
            }),
            [BlockType.water] = Block("Water", (go, sb) => go.AddComponent<Water>().particleFreq = 0.2f, WaterLayer, "Untagged", true),
            [BlockType.current] = Block("Current", (go, sb) =>
            {
                sb.acceptEditorRotation = true;
                var w = go.AddComponent<Water>();
                w.particleFreq = 0.2f;
                // Water's current field is private, so reflection sets it to 200. GetField gives
                // null when no such field exists, and SetValue then throws.
                typeof(Water).GetField("current", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, 200f);
            }, WaterLayer, "Untagged", true),
        };
        // Index i stands for the BlockType with value i, which covers every type only while the
        // values run from 0 without gaps.
        var all = new GameObject[Enum.GetValues(typeof(BlockType)).Length];
        // Types with a prefab use it; expanderSpike reuses the spike prefab and every other
        // missing type reuses the regular block.
        for (int i = 0; i < all.Length; i++) all[i] = p.TryGetValue((BlockType)i, out var prefab) ? prefab : i == (int)BlockType.expanderSpike ? spike : regular;
        blocks = SO<BlockPrefabDictionary>(d => d.blockPrefabs = all);

        // The section prefab holds the finished block dictionary, with spawn and despawn rates of
        // 100.
        sectionPrefab = Host.Prefab("Section", go =>
        {
            var s = go.AddComponent<LevelSection>();
            (s.spawnRate, s.despawnRate, s.prefabDictionary) = (100, 100, blocks);
            s.debugText = Child(go, "DebugText", typeof(RectTransform)).AddComponent<Text>();
        });
    }

    // ---- Scenes ----

    static T Add<T>(string name, Transform parent = null) where T : Component => Scenes.Add<T>(name, parent);
    static Image Img(string name, Transform parent) => Child(parent.gameObject, name, typeof(RectTransform)).AddComponent<Image>();

    /// <summary>
    /// Runs when "Level" loads: it copies level and playType and links the other scene assets the
    /// level moves between.
    /// </summary>
    static void BuildLevel()
    {
        var inScene = Add<InSceneLevel>("InSceneLevel");
        (inScene.playType, inScene.levelInfo, inScene.objectsToControl) = (playType, level, new GameObject[0]);
        (inScene.baseScene, inScene.levelSelectScene, inScene.comicScene) = (Scenes.levelBase, Scenes.levelSelect, Scenes.comic);
        (inScene.completeLevelScene, inScene.endScene, inScene.menuScene) = (Scenes.complete, Scenes.end, Scenes.menu);

        inScene.levelGenerator = Add<LevelGenerator>("LevelGenerator");
        var sections = inScene.levelGenerator.gameObject.AddComponent<SectionGenerator>();
        (sections.emptySectionPrefab, sections.sectionParent) = (sectionPrefab, sections.transform);

        var hole = inScene.hole = Add<Hole>("Hole");
        (hole.zoomInScale, hole.zoomOutScale, hole.zoomInTime, hole.zoomOutTime) = (20, 1, 0.2f, 0.2f);
        (hole.zoomInCurve, hole.zoomOutCurve) = (Linear, Linear);
        (hole.holeGameObject, hole.overlayGameObject) = (Child(hole.gameObject, "HoleSprite"), Child(hole.gameObject, "Overlay"));

        inScene.statsRecorder = Add<StatsRecorder>("StatsRecorder");
        inScene.comicLoader = Add<ComicLoader>("ComicLoader");
        inScene.comicLoader.comicStrips = new ComicStripSO[0];
        inScene.tutorialManager = Add<TutorialManager>("TutorialManager");
        (inScene.tutorialManager.tutorialPrefabs, inScene.tutorialManager.messageParent) = (new GameObject[0], inScene.tutorialManager.transform);

        // The loading emojis live on their own canvas, each emoji image a child of its bubble
        // image.
        var canvas = new GameObject("LoadingEmojis", typeof(RectTransform), typeof(Canvas));
        var emojisUi = inScene.lodingEmojisController = canvas.AddComponent<LoadingEmojisController>();
        (emojisUi.emojis, emojisUi.canvas) = (emojis, canvas.GetComponent<Canvas>());
        (emojisUi.bubble1Image, emojisUi.bubble2Image) = (Img("Bubble1", canvas.transform), Img("Bubble2", canvas.transform));
        (emojisUi.emoji1Image, emojisUi.emoji2Image) = (Img("Emoji1", emojisUi.bubble1Image.transform), Img("Emoji2", emojisUi.bubble2Image.transform));
        // Called last, once every field above is set, so extras can read or replace them.
        levelExtras?.Invoke(inScene);
    }

    /// <summary>
    /// Runs when "LevelBase" loads. It builds particles, colors, background, input, shots,
    /// trajectory and the bubble, and stores the input handler for the pointer helpers.
    /// </summary>
    static void BuildBase()
    {
        var baseInScene = Add<InSceneLevelBase>("InSceneLevelBase");
        // Each particle type gets its own GameObject with a ParticleSystem beside it, both added
        // in one constructor call.
        foreach (var type in new[] { typeof(ParticleManager), typeof(BubbleParticles), typeof(BubbleSmokeParticles), typeof(SparkleParticles),
                     typeof(WaterParticles), typeof(WaterSplashParticles), typeof(KeyParticles), typeof(LonelynessParticles), typeof(BounceParticles) })
            new GameObject(type.Name, typeof(ParticleSystem), type);

        var colors = Add<ColorManager>("ColorManager");
        // Backup sets hold one gray color and one world icon; the per-world lists stay empty.
        colors.backupWorldColorsSO = SO<WorldColorsSO>(s => s.worldColors = new[] { Color.gray });
        colors.backupWorldSpritesSO = SO<WorldSpritesSO>(s => s.worldSprites = Blanks("worldIcon"));
        (colors.worldColorSOs, colors.worldSpriteSOs) = (new WorldColorsSO[0], new WorldSpritesSO[0]);

        var bg = Add<Background>("Background");
        (bg.defaultBackground, bg.colorBackground) = (Child(bg.gameObject, "Default"), R(bg.gameObject, "Color"));
        bg.backgroundSets = new[] { SO<BackgroundSetSO>(s => s.sprites = new[] { Blank("bg0"), Blank("bg1") }) };
        bg.backgroundElementPrefab = Host.Prefab("BackgroundElement", go => go.AddComponent<BackgroundElement>().spriteRenderer = go.AddComponent<SpriteRenderer>());

        Add<ShotTimeManager>("ShotTimeManager").slowTimeScale = 0.1f;
        input = Add<TouchInputHandler>("TouchInputHandler");
        var shots = Add<ShotManager>("ShotManager");
        (shots.touchInputHandler, shots.mySceneSO, shots.magnitude, shots.precisionFactor, shots.maxDistance) = (input, Scenes.levelBase, 6, 0.1f, 0.5f);
        (shots.totalNormalJumps, shots.ignoreRenderFrames, shots.controllerDedZone, shots.minShotTime) = (1, 2, 0.25f, 0.1f);

        // Trajectory masks: up hits solidMask, 768; down also hits One-way, 768 | 2048 = 2816;
        // registerOnlyLayer is Starpad, 1 << 12 = 4096.
        var traj = new GameObject("Trajectory", typeof(LineRenderer)).AddComponent<Trajectory>();
        (traj.vertexCount, traj.timeScale, traj.maxLength, traj.minimumShot) = (60, 0.05f, 12, 0.1f);
        (traj.groundLayerUp, traj.groundLayerDown, traj.registerOnlyLayer) = (solidMask, solidMask | 1 << OneWay, 1 << Starpad);
        (traj.minimumLegalLengthWhileAttached, traj.shadowBirdie, traj.waterMaxLength) = (0.3f, Child(traj.gameObject, "ShadowBirdie").transform, 3);

        Add<BubbleSpawnController>("BubbleSpawnController").respawnTime = 0.5f;

        var bubble = new GameObject("Bubble", typeof(Rigidbody2D));
        Box<CircleCollider2D>(bubble, BubbleLayer, "Bubble", size: 0.7f);
        var animate = bubble.AddComponent<AnimateBubble>();
        Child(bubble, "Visual");
        (animate.fadeCurve, animate.fadeTime) = (Linear, 0.2f);
        (animate.particleMaterial, animate.trailMaterial, animate.slimeMaterial) = (new Material(), new Material(), new Material());
        // The bubble treats Ground and One-way as ground (groundMask 2304) and layer 4 as water.
        var b = bubble.AddComponent<Bubble>();
        (b.bubbleLayer, b.groundLayer, b.waterLayer) = (1 << BubbleLayer, groundMask, 1 << WaterLayer);
        (b.slideSpeed, b.runSpeed, b.positionHistoryCount) = (-1.5f, 2, 5);
        (b.jumpJuice, b.landJuice, b.bounceJuice) = (Host.Prefab("JumpJuice"), Host.Prefab("LandJuice"), Host.Prefab("BounceJuice"));
        // Enabled by the base scene one a frame once the particles have started.
        baseInScene.objectsToEnable = new[] { bubble, traj.gameObject };
        foreach (var go in baseInScene.objectsToEnable) go.SetActive(false);
    }

    /// <summary>
    /// Runs when "Complete" loads: a panel on its own canvas with the stats display, whose pause
    /// animation hides it at y -2000.
    /// </summary>
    static void BuildComplete()
    {
        Add<InSceneComplete>("InSceneComplete");
        var canvas = new GameObject("CompleteCanvas", typeof(RectTransform), typeof(Canvas));
        var panel = Child(canvas, "Panel", typeof(RectTransform));
        var pause = panel.AddComponent<PauseAnimation>();
        (pause.hideY, pause.animateInDuration, pause.animateOutDuration) = (-2000, 0.2f, 0.2f);
        var d = panel.AddComponent<CompletionStatsDisplay>();
        Text T(string name) => Child(panel, name, typeof(RectTransform)).AddComponent<Text>();
        (d.titleText, d.timeText, d.realTimeText, d.jumpText) = (T("Title"), T("Time"), T("Realtime"), T("Jumps"));
        (d.worldImage, d.timeImage, d.realtimeImage, d.jumpImage) = (Img("World", panel.transform), Img("TimeBest", panel.transform), Img("RealtimeBest", panel.transform), Img("JumpsBest", panel.transform));
        // Three gem images and one challenge image are wired to the stats display.
        d.gemImages = new[] { Img("Gem0", panel.transform), Img("Gem1", panel.transform), Img("Gem2", panel.transform) };
        d.challangeImages = new[] { Img("Challenge", panel.transform) };
        (d.gemNotCaptured, d.gemPreviouslyCaptured, d.gemCaptured, d.gemSuper) = (Blank("gemNot"), Blank("gemBefore"), Blank("gemCaptured"), Blank("gemSuper"));
        (d.bestTimeSprite, d.bestRealtimeSprite, d.bestJumpsSprite) = (Blank("bestTime"), Blank("bestRealtime"), Blank("bestJumps"));
        d.nextLevelButton = Child(panel, "Next", typeof(RectTransform)).AddComponent<Button>();
        d.pauseAnimation = pause;
    }
}
