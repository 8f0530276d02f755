/*
 * Builds the level select scene in code, saves a progress file, then starts the game from its root
 * through the menu into level select and checks what that scene shows and does. Each test first
 * calls GameHost.Fresh and writes its progress or world files into the returned folder, and only
 * then calls Open, so the save is in place before loading starts. Open registers BuildLevelSelect
 * as the LevelSelect builder and a dummy Level scene, waits for the menu, loads level select and
 * returns its WorldButtonSpawner. The tests cover level buttons, locks, the info panel and play
 * types, paging and scrolling, the bonus button and dev-mode editing. PageRow places the spawned
 * world pages side by side every frame.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Host part: the layout group and size fitter of the world pages' row, one screen wide per page.</summary>
public class PageRow : MonoBehaviour
{
    /// <summary>
    /// Recomputes the row's layout every frame, so pages added or removed by a spawner are placed
    /// without a separate call. The row is as wide as all its pages together, and child i sits at x
    /// = i * W. For example, three pages give a width of 3240, with pages at 0, 1080 and 2160.
    /// </summary>
    void LateUpdate()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(transform.childCount * LevelSelectTests.W, LevelSelectTests.H);
        for (var i = 0; i < transform.childCount; i++) transform.GetChild(i).localPosition = new Vector3(i * LevelSelectTests.W, 0, 0);
    }
}

public class LevelSelectTests
{
    /// <summary>
    /// One portrait screen. It sizes the canvas and each world page, and it gives the expected row
    /// offset of -W when the second page is shown.
    /// </summary>
    internal const float W = 1080, H = 1920;

    /// <summary>
    /// Gives each sprite field its own object, so the Assert.Same checks can tell them apart. The
    /// 1x1 texture's content is never read.
    /// </summary>
    static Sprite Art(string name)
    {
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2);
        sprite.name = name;
        return sprite;
    }

    static T Ui<T>(string name, Transform parent) where T : Component => Scenes.Add<T>(name, parent);

    /// <summary>
    /// A plain rect of a given size. It is used for containers whose size matters to layout or
    /// scrolling.
    /// </summary>
    static RectTransform Box(string name, Transform parent, float w, float h)
    {
        var box = Scenes.Add<RectTransform>(name, parent);
        box.sizeDelta = new Vector2(w, h);
        return box;
    }

    /// <summary>
    /// Fills every field that LevelButton reads. The play container starts inactive and the locked
    /// image starts disabled, so any shown state the tests see was set by the button itself.
    /// </summary>
    static GameObject LevelButtonPrefab(BlueprintToSpriteOptionsSO options) => Host.Prefab("LevelButton", go =>
    {
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        var b = go.AddComponent<LevelButton>();
        b.levelScene = Scenes.level;
        b.builderScene = Scenes.builder;
        b.blueprintToSpriteOptions = options;
        b.playSprite = Art("play");
        b.lonelynessSprite = Art("lonely");
        b.selectScale = 1.2f;
        b.selectTime = 0.1f;
        b.devButtons = Box("DevButtons", go.transform, 200, 50).gameObject;
        b.customButtons = Box("CustomButtons", go.transform, 200, 50).gameObject;
        b.silhuetteImage = Ui<Image>("Silhuette", go.transform);
        b.playImageContainer = Box("Play", go.transform, 100, 100);
        b.playImageContainer.gameObject.SetActive(false);
        b.playImage = Ui<Image>("PlayImage", b.playImageContainer);
        b.lockedImage = Ui<Image>("Locked", go.transform);
        b.lockedImage.enabled = false;
        b.buttonImage = Ui<Image>("Button", go.transform);
        b.starImage = Ui<Image>("Star", go.transform);
        b.selectedImage = Ui<Image>("Selected", go.transform);
        b.levelText = Ui<Text>("Number", go.transform);
    });

    /// <summary>
    /// One page per world. The Levels column is 2000 high inside a 1000 high viewport, so it can
    /// scroll by at most 2000 - 1000 = 1000. That is the resting offset the scroll test expects.
    /// VerticalScrollableInView on the page is pointed at this column.
    /// </summary>
    static GameObject WorldPagePrefab(GameObject levelButton) => Host.Prefab("WorldButton", go =>
    {
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(W, H);
        var viewport = Box("Viewport", go.transform, W, 1000);
        var levels = Box("Levels", viewport, W, 2000);
        var spawner = levels.gameObject.AddComponent<LevelButtonSpawner>();
        spawner.buttonPrefab = levelButton;
        spawner.worldBackgroundSprites = new[] { Art("bg0"), Art("bg1"), Art("bg2"), Art("bg3") };
        spawner.bgImage = Ui<Image>("Bg", go.transform);
        var column = levels.gameObject.AddComponent<VerticalScrollable>();
        column.viewport = viewport;
        go.AddComponent<VerticalScrollableInView>().verticalScrollable = column;
    });

    /// <summary>
    /// Runs as the builder each time LevelSelect loads. It wires the canvas, the world row, two
    /// arrows, the info panel and the scene's InSceneLevelSelect entry.
    /// </summary>
    static void BuildLevelSelect()
    {
        // A ColorManager is created only if none exists yet, so a later load reuses the first one
        // instead of adding another. Its per-world arrays are left empty, and the four-entry
        // backups are given.
        if (!ColorManager.instance)
        {
            var colors = ScriptableObject.CreateInstance<WorldColorsSO>();
            colors.worldColors = new[] { Color.white, Color.red, Color.blue, Color.green };
            var sprites = ScriptableObject.CreateInstance<WorldSpritesSO>();
            sprites.worldSprites = new[] { Art("star0"), Art("star1"), Art("star2"), Art("star3") };
            var colorManager = Scenes.Add<ColorManager>("ColorManager");
            colorManager.backupWorldColorsSO = colors;
            colorManager.worldColorSOs = new WorldColorsSO[0];
            colorManager.backupWorldSpritesSO = sprites;
            colorManager.worldSpriteSOs = new WorldSpritesSO[0];
        }
        // The same options object goes to every level button and to the info panel. The silhouette
        // sprites that Pixel reads come from them.
        var options = ScriptableObject.CreateInstance<BlueprintToSpriteOptionsSO>();
        options.baseColor = Color.black;
        options.lineColor = Color.white;
        options.levelSize = new Vector2Int(24, 16);

        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(W, H);
        canvas.transform.position = new Vector3(W / 2, H / 2, 0);
        // The canvas starts inactive. Unity does not wake components on an inactive object, so
        // every field wired below is set before the spawners and displays run their Awake.
        canvas.SetActive(false);
        var screen = Box("WideScreen", canvas.transform, W, H);
        // PageRow, SwipeWorlds and WorldButtonSpawner share this object. Because of that, the
        // tests can reach the spawner through swipe.GetComponent, and the swipe moves the row's
        // anchoredPosition: 0 for page 0 and -W for page 1.
        var row = Box("Worlds", screen, W, H).gameObject;
        row.AddComponent<PageRow>();
        var swipe = row.AddComponent<SwipeWorlds>();
        swipe.rootCanvasRectTransform = canvas.GetComponent<RectTransform>();
        swipe.wideScreenToggle = screen;
        var spawner = row.AddComponent<WorldButtonSpawner>();
        spawner.swipeWorlds = swipe;
        spawner.worldButtonPrefab = WorldPagePrefab(LevelButtonPrefab(options));
        // Builds the left arrow, then the right. Left gets direction 1 and right gets -1. The
        // paging test expects a left-arrow click to move positionIndex from 1 to 0.
        foreach (var right in new[] { false, true })
        {
            var arrow = Ui<Image>(right ? "Right" : "Left", canvas.transform);
            var clicker = arrow.gameObject.AddComponent<ArrowClicker>();
            clicker.direction = right ? -1 : 1;
            clicker.swipeWorlds = swipe;
            var hider = arrow.gameObject.AddComponent<ArrowHider>();
            hider.isRightArrow = right;
            hider.image = arrow;
            hider.swipeWorlds = swipe;
        }

        // Three gem images, one for each gem in a level's stats. The stats and challenge areas are
        // what the tests check for being shown or hidden.
        var info = Box("Info", canvas.transform, W, 400).gameObject.AddComponent<LevelInfoDisplay>();
        info.blueprintToSpriteOptions = options;
        info.gemNotCaptured = Art("gem");
        info.gemCaptured = Art("gemCaptured");
        info.gemSuperCaptured = Art("gemSuper");
        info.levelText = Ui<Text>("Number", info.transform);
        info.levelSilhuette = Ui<Image>("Silhuette", info.transform);
        info.timeText = Ui<Text>("Time", info.transform);
        info.realTimeText = Ui<Text>("RealTime", info.transform);
        info.jumpText = Ui<Text>("Jumps", info.transform);
        info.gemImages = new[] { Ui<Image>("Gem0", info.transform), Ui<Image>("Gem1", info.transform), Ui<Image>("Gem2", info.transform) };
        info.challengeToggle = Ui<Toggle>("Challenge", info.transform);
        info.challengeArea = Box("ChallengeArea", info.transform, 100, 100).gameObject;
        info.statsArea = Box("StatsArea", info.transform, 100, 100).gameObject;

        // The scene's entry component. It is handed the hidden canvas, the world spawner and the
        // scene to load when a level is played.
        var inScene = Scenes.Add<InSceneLevelSelect>("InSceneLevelSelect");
        inScene.canvas = canvas;
        inScene.worldButtonSpawner = spawner;
        inScene.levelSceneSo = Scenes.level;
    }

    /// <summary>Given data: a saved progress file with these levels completed (time 3.5, 4 jumps, gems 1 and 3).</summary>
    static void GiveProgress(string dir, LevelInfo current, params LevelInfo[] done)
    {
        // The progress is serialized with JsonUtility into progress.json in the fresh data folder.
        // With no done levels, only the current level is written.
        var given = new ProgressInfo { currentLevel = current };
        foreach (var level in done)
            given.progresses.Add(new LevelProgress { levelInfo = level, levelStats = ProgressTests.Run(3.5f, 4, true, false, true) });
        File.WriteAllText(Path.Combine(dir, "progress.json"), JsonUtility.ToJson(given));
    }

    /// <summary>
    /// Loading counts as finished only when both the scene loader and the transition canvas are
    /// idle.
    /// </summary>
    static bool Settled() => !SceneLoader.instance.isWorking && !TransitionCanvas.instance.isWorking;

    /// <summary>The start, the menu, then the level select scene loaded from the menu as its button does.</summary>
    static WorldButtonSpawner Open(LevelSlice slice = null)
    {
        // The optional slice must be set on FeaturesManager before any loading, so the world
        // spawner builds pages from it.
        Scenes.StartRoot();
        if (slice != null) FeaturesManager.instance.mainLevelSlice = slice;
        SceneManager.Register("LevelSelect", BuildLevelSelect);
        SceneManager.Register("Level", () => Scenes.Add<InSceneDummy>("InSceneLevel"));
        // This waits up to 5 seconds for the menu to be current and settled. Only then does it
        // load level select the way the menu's play button does. After the load settles, half a
        // second more runs so the spawned buttons finish starting.
        SceneLoader.instance.LoadInitialIfNeeded();
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && Settled(), 5));
        SceneLoader.instance.LoadScene(Scenes.levelSelect, true);
        Host.Frame();
        Assert.True(Host.RunUntil(Settled, 5));
        Host.Run(0.5f);
        // This returns null when level select does not stay current. For example, on a first play
        // the scene goes on to the level.
        return Object.FindObjectOfType<WorldButtonSpawner>();
    }

    /// <summary>
    /// Reads the red channel of pixel (x, y) inside the sprite's rect, where the texture's pixels
    /// are stored row by row. For example, a rect at (10, 20) in a texture 100 wide maps (4, 9) to
    /// index (20 + 9) * 100 + 10 + 4 = 2914.
    /// </summary>
    static byte Pixel(Sprite sprite, int x, int y) =>
        sprite.texture.GetPixels32()[((int)sprite.rect.y + y) * sprite.texture.width + (int)sprite.rect.x + x].r;

    /// <summary>
    /// Level (1,0) is done and (1,1) is current. One page is expected, with exactly those two
    /// buttons. Only the done level has a star, and neither button is locked.
    /// </summary>
    [Fact]
    public void LevelSelectShowsTheReachedLevelsAndTheirStatsAndPlaysTheChosenOne()
    {
        var dir = GameHost.Fresh();
        GiveProgress(dir, new LevelInfo(1, 1), new LevelInfo(1, 0));
        var page = Open().GetLevelButtonSpawner(1);
        Assert.Single(Object.FindObjectsOfType<LevelButtonSpawner>());
        Assert.Equal(2, page.transform.childCount);
        var first = page.GetLevelButton(new LevelInfo(1, 0));
        var second = page.GetLevelButton(new LevelInfo(1, 1));
        Assert.Equal(("1", "2"), (first.levelText.text, second.levelText.text));
        Assert.True(first.starImage.enabled);
        Assert.False(second.starImage.enabled || second.lockedImage.enabled || first.lockedImage.enabled);
        // The silhouettes come from each level's blueprint, so the two levels are expected to
        // differ at pixel (4, 10).
        Assert.Equal((255, 0, 255), (Pixel(first.silhuetteSprite, 4, 9), Pixel(first.silhuetteSprite, 4, 10), Pixel(second.silhuetteSprite, 4, 10)));

        // The current level starts selected. Because it has no stats yet, the stats area and the
        // challenge toggle are hidden and the play type is story.
        var info = Object.FindObjectOfType<LevelInfoDisplay>();
        Assert.Same(second, LevelButton.selectedLevelButton);
        Assert.Equal("2", info.levelText.text);
        Assert.Same(second.silhuetteSprite, info.levelSilhuette.sprite);
        Assert.False(info.statsArea.activeSelf || info.challengeToggle.gameObject.activeSelf);
        Assert.Equal(PlayType.story, CurrentLevel.playType);

        // A first click only selects. Selecting a done level shows its saved stats, switches the
        // play type to replay, and shows the challenge toggle.
        first.Click();
        Assert.Same(first, LevelButton.selectedLevelButton);
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        Assert.Equal(("1", "03.50", "04.50", "4"), (info.levelText.text, info.timeText.text, info.realTimeText.text, info.jumpText.text));
        Assert.Equal(new[] { info.gemCaptured, info.gemNotCaptured, info.gemCaptured }, info.gemImages.Select(i => i.sprite));
        Assert.True(info.statsArea.activeSelf && info.challengeToggle.gameObject.activeSelf);
        Assert.Equal(PlayType.replay, CurrentLevel.playType);
        // Turning the challenge on switches the play type, puts the lonely sprite on the play
        // image, and hides the stats.
        info.challengeToggle.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(PlayType.challenge, CurrentLevel.playType);
        Assert.Same(first.lonelynessSprite, first.playImage.sprite);
        Assert.False(info.statsArea.activeSelf);

        // Clicking the already selected button loads the level scene. The chosen level and the
        // challenge play type carry over.
        first.Click();
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.level, 3));
        Assert.True(SceneManager.GetSceneByName("Level").isLoaded);
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        Assert.Equal(PlayType.challenge, CurrentLevel.playType);
        Assert.Empty(Host.exceptions);
    }

    /// <summary>
    /// The progress has a current level but no done levels. Open is expected to end in the level
    /// scene at (1,0), with no level buttons spawned and no regard for the saved current level
    /// (1,1).
    /// </summary>
    [Fact]
    public void AFirstPlayGoesStraightToTheFirstLevel()
    {
        var dir = GameHost.Fresh();
        GiveProgress(dir, new LevelInfo(1, 1));
        Open();
        Assert.Same(Scenes.level, SceneBehaviour.current.mySceneSO);
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        Assert.Empty(Object.FindObjectsOfType<LevelButton>());
    }

    /// <summary>
    /// Worlds 2 and 3 are given two levels each. World 1's (1,0) and (1,1) are done, and (2,0) is
    /// current. The slice lists worlds 1 to 3 with 20 levels each.
    /// </summary>
    static WorldButtonSpawner OpenThreeWorldsWithTheFirstDone()
    {
        var dir = GameHost.Fresh();
        CurrentLevelTests.GiveWorld(dir, 2, 2);
        CurrentLevelTests.GiveWorld(dir, 3, 2);
        GiveProgress(dir, new LevelInfo(2, 0), new LevelInfo(1, 0), new LevelInfo(1, 1));
        return Open(new LevelSlice { worlds = new[] { 1, 2, 3 }, numLevelsInWorld = 20 });
    }

    /// <summary>
    /// Only two pages are expected, because world 3 gets no page. In world 2, the first level is
    /// open with a silhouette and the second is locked with none. Clicking the locked one plays the
    /// lock sound and leaves both the current level and the selection unchanged.
    /// </summary>
    [Fact]
    public void ALaterWorldOpensAtItsFirstLevelOnceThePreviousWorldIsDone()
    {
        var spawner = OpenThreeWorldsWithTheFirstDone();
        Assert.Equal(2, Object.FindObjectsOfType<LevelButtonSpawner>().Length);
        Assert.Null(spawner.GetLevelButtonSpawner(3));
        var page = spawner.GetLevelButtonSpawner(2);
        var open = page.GetLevelButton(new LevelInfo(2, 0));
        var locked = page.GetLevelButton(new LevelInfo(2, 1));
        Assert.False(open.lockedImage.enabled);
        Assert.NotNull(open.silhuetteSprite);
        Assert.True(locked.lockedImage.enabled);
        Assert.Null(locked.silhuetteSprite);
        Assert.Same(open, LevelButton.selectedLevelButton);
        Assert.Equal(PlayType.replay, CurrentLevel.playType);

        locked.Click();
        Assert.Equal("ui_lock_locked", SoundEngine.events.Last());
        Assert.Equal(new LevelInfo(2, 0), CurrentLevel.levelInfo);
        Assert.Same(open, LevelButton.selectedLevelButton);
        Assert.Empty(Host.exceptions);
    }

    /// <summary>
    /// Only (1,0) is done, and the slice gives one level per world. World 2's first button is still
    /// expected to be locked, and a click on it must not change the current level.
    /// </summary>
    [Fact]
    public void ALaterWorldsFirstLevelIsLockedUntilThePreviousWorldsLastLevelIsDone()
    {
        var dir = GameHost.Fresh();
        CurrentLevelTests.GiveWorld(dir, 2, 2);
        GiveProgress(dir, new LevelInfo(1, 0), new LevelInfo(1, 0));
        var locked = Open(new LevelSlice { worlds = new[] { 1, 2 }, numLevelsInWorld = 1 }).GetLevelButtonSpawner(2).GetLevelButton(new LevelInfo(2, 0));
        Assert.True(locked.lockedImage.enabled);

        locked.Click();
        Assert.Equal("ui_lock_locked", SoundEngine.events.Last());
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
    }

    /// <summary>
    /// The bonus button is built on an inactive object, so its fields are set before it wakes. With
    /// no progress, the first tap plays the lock sound.
    /// </summary>
    [Fact]
    public void TheBonusLevelButtonGivesLockedFeedbackOnlyWhileLocked()
    {
        GameHost.Fresh();
        GameHost.Features().showSonyLevel = true;
        var go = new GameObject("Bonus");
        go.SetActive(false);
        var bonus = go.AddComponent<SonyLevelButton>();
        bonus.button = Ui<Button>("Button", go.transform);
        bonus.heartImage = Ui<Image>("Heart", go.transform);
        bonus.lockImage = Ui<Image>("Lock", go.transform);
        go.SetActive(true);
        var tap = new PointerEventData(null);

        bonus.button.OnPointerClick(tap);
        Assert.Equal(new[] { "ui_lock_locked" }, SoundEngine.events);

        // Completes levels 0 to 15 of world 1. Toggling the object off and on makes the button
        // read the progress again. After that, a tap must add no further sound.
        for (var i = 0; i < 16; i++) ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, i), ProgressTests.Run(5, 3, true, false, false), false);
        go.SetActive(false);
        go.SetActive(true);
        bonus.button.OnPointerClick(tap);
        Assert.Single(SoundEngine.events);
    }

    /// <summary>
    /// Presses the test mouse button, starts at the screen centre, and moves by one step before the
    /// drag begins. Then it feeds the same delta for each frame and releases. Only delta changes
    /// per frame; position stays where the first step left it.
    /// </summary>
    static void Drag(SwipeWorlds swipe, Vector2 step, int frames)
    {
        var e = new PointerEventData(EventSystem.current) { position = new Vector2(W / 2, H / 2) };
        Input.SetMouseButton(0, true);
        swipe.OnInitializePotentialDrag(e);
        e.position += step;
        swipe.OnBeginDrag(e);
        for (var i = 0; i < frames; i++)
        {
            e.delta = step;
            swipe.OnDrag(e);
            Host.Frame();
        }
        Input.SetMouseButton(0, false);
        swipe.OnEndDrag(e);
    }

    /// <summary>
    /// Worlds 1 and 2 are shown, with page 2 current. The left arrow is shown and the right arrow,
    /// at the last page, is cleared.
    /// </summary>
    [Fact]
    public void ArrowsAndSwipesPageWorldsAndAVerticalSwipeScrollsTheLevels()
    {
        var swipe = OpenThreeWorldsWithTheFirstDone().swipeWorlds;
        var arrows = Object.FindObjectsOfType<ArrowHider>();
        var left = arrows.First(a => !a.isRightArrow);
        var right = arrows.First(a => a.isRightArrow);
        Assert.Equal((1, 2), (swipe.positionIndex, swipe.positionCount));
        Assert.Equal((Color.white, Color.clear), (left.image.color, right.image.color));

        // The left arrow pages back to index 0 with the row at x 0, and the arrows swap colours. A
        // horizontal drag of 3 steps of -200 then pages forward to -W.
        left.GetComponent<ArrowClicker>().Click();
        Host.Run(1);
        Assert.Equal(0, swipe.positionIndex);
        Assert.Equal(0, swipe.GetComponent<RectTransform>().anchoredPosition.x, 1f);
        Assert.Equal((Color.clear, Color.white), (left.image.color, right.image.color));
        Assert.Contains("ui_swipe_belly", SoundEngine.events);

        Drag(swipe, new Vector2(-200, 0), 3);
        Host.Run(1);
        Assert.Equal(1, swipe.positionIndex);
        Assert.Equal(-W, swipe.GetComponent<RectTransform>().anchoredPosition.x, 1f);

        var column = swipe.GetComponent<WorldButtonSpawner>().GetLevelButtonSpawner(2).GetComponent<VerticalScrollable>();
        Assert.Same(column, VerticalScrollable.currentVerticalScrollable);
        Assert.Equal(0, column.rectTransform.anchoredPosition.y, 1f);
        // Five vertical steps of 60 move the column by exactly 5 * 60 = 300 while dragging. After
        // release it keeps moving and comes to rest at the column's full range of 1000. The row
        // stays on its page.
        Drag(swipe, new Vector2(0, 60), 5);
        Assert.Equal(300, column.rectTransform.anchoredPosition.y, 1f);
        Host.Frame();
        Assert.True(column.rectTransform.anchoredPosition.y > 300);
        Host.Run(3);
        Assert.Equal(2000 - 1000, column.rectTransform.anchoredPosition.y, 1f);
        Assert.Equal(-W, swipe.GetComponent<RectTransform>().anchoredPosition.x, 1f);
        Assert.Contains("ui_lvl_scroll", SoundEngine.events);
        Assert.Empty(Host.exceptions);
    }

    /// <summary>
    /// Dev mode is set before Open, so the buttons spawn with their dev buttons shown and nothing
    /// selected.
    /// </summary>
    [Fact]
    public void DevModeButtonsMoveDuplicateAndRemoveLevels()
    {
        var dir = GameHost.Fresh();
        GiveProgress(dir, new LevelInfo(1, 0), new LevelInfo(1, 0));
        DeveloperMode.isDevMode = true;
        var spawner = Open(new LevelSlice { worlds = new[] { 1, 2 }, numLevelsInWorld = 20 });
        var page = spawner.GetLevelButtonSpawner(1);
        var first = page.GetLevelButton(new LevelInfo(1, 0));
        Assert.True(first.devButtons.activeSelf);
        Assert.Null(LevelButton.selectedLevelButton);
        var world1 = Path.Combine(dir, "World001");

        // After one frame, the blueprint file in slot 0 holds the other level, and the silhouette
        // redraws to match.
        first.MoveLevel(false);
        Host.Frame();
        Assert.Contains("Over the wall", File.ReadAllText(Path.Combine(world1, "Blueprint000.json")));
        Assert.Equal(255, Pixel(first.silhuetteSprite, 4, 10));

        // The duplicate becomes a third button (1,2), unlocked, and its blueprint is written to
        // Blueprint002.json.
        first.Duplicate();
        Host.Run(0.1f);
        Assert.Equal(3, page.transform.childCount);
        var copy = page.GetLevelButton(new LevelInfo(1, 2));
        Assert.False(copy.lockedImage.enabled);
        Assert.Contains("Over the wall", File.ReadAllText(Path.Combine(world1, "Blueprint002.json")));

        // Removing takes three calls. After two, the button still exists. The third call deletes
        // both the button and its file.
        copy.Remove();
        copy.Remove();
        Assert.NotNull(page.GetLevelButton(new LevelInfo(1, 2)));
        copy.Remove();
        Host.Run(0.1f);
        Assert.Equal(2, page.transform.childCount);
        Assert.False(File.Exists(Path.Combine(world1, "Blueprint002.json")));

        Assert.Null(spawner.GetLevelButtonSpawner(2));
        // Moving (1,1) forward a world leaves world 1 with one button. It creates a world 2 page
        // whose (2,0) holds that level's blueprint in World002.
        page.GetLevelButton(new LevelInfo(1, 1)).MoveWorld(false);
        Host.Run(0.1f);
        Assert.Equal(1, spawner.GetLevelButtonSpawner(1).transform.childCount);
        Assert.NotNull(spawner.GetLevelButtonSpawner(2).GetLevelButton(new LevelInfo(2, 0)));
        Assert.Contains("First steps", File.ReadAllText(Path.Combine(dir, "World002", "Blueprint000.json")));
        Assert.Empty(Host.exceptions);
    }
}
