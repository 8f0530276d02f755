/*
 * Checks the comic flow on the simulated game host. A menu chapter loads the comic scene. Its book
 * of pages turns by mouse drag or stick axis, and turning the last page returns to the menu or
 * goes on to the next level. The helpers build in code the strips, page prefabs, book, in-scene
 * comic, pool parent and colour manager. BuildComic is registered as the "Comic" scene, so
 * SceneLoader can load that scene by name. Progress comes from a seeded progress.json or from
 * playing levels through LevelScenes. The tests then read the sound events SoundEngine recorded,
 * along with the scene, level and pool state.
 */
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ComicTests
{
    // World 1 finished (both levels), playing on at level 1.
    const string FinishedWorld = "{\"progresses\":[" +
        "{\"levelInfo\":{\"worldNum\":1,\"levelNum\":0},\"levelStats\":{\"isCompleted\":true,\"time\":5,\"realtime\":5,\"jumps\":3,\"gems\":[true,true,true],\"superGem\":false}}," +
        "{\"levelInfo\":{\"worldNum\":1,\"levelNum\":1},\"levelStats\":{\"isCompleted\":true,\"time\":5,\"realtime\":5,\"jumps\":3,\"gems\":[true,true,true],\"superGem\":false}}]," +
        "\"currentLevel\":{\"worldNum\":1,\"levelNum\":1}}";

    // The assets: a strip of two frames and its last frame, and the page prefabs.
    static ComicStripSO Strip(LevelInfo level)
    {
        var strip = ScriptableObject.CreateInstance<ComicStripSO>();
        strip.levelInfo = level;
        // Two frames plus lastFrame; the first test expects three Page components in the book that
        // shows such a strip.
        strip.frames = new[] { Frame(), Frame() };
        strip.lastFrame = Frame();
        return strip;
    }

    static ComicFrameSO Frame()
    {
        var frame = ScriptableObject.CreateInstance<ComicFrameSO>();
        // A 4x4 texture gives each frame a non-null texture at the smallest useful size.
        frame.texture = new Texture2D(4, 4);
        return frame;
    }

    /// <summary>
    /// Both prefabs have front and back mesh filters, and only the front gets a renderer; when
    /// toNext is true the prefab also carries PageToNext.
    /// </summary>
    static GameObject PagePrefab(bool toNext) => Host.Prefab(toNext ? "PageToNext" : "Page", go =>
    {
        var page = go.AddComponent<Page>();
        page.meshFilterFront = Scenes.Add<MeshFilter>("Front", go.transform);
        page.meshFilterFront.gameObject.AddComponent<MeshRenderer>();
        page.meshFilterBack = Scenes.Add<MeshFilter>("Back", go.transform);
        page.initialBookState = Book.State.flippable;
        page.timerToFlip = 5;
        page.updateWindowMin = -1;
        page.updateWindowMax = 1;
        if (toNext) go.AddComponent<PageToNext>();
    });

    /// <summary>
    /// lastPageExits decides whether pageToNextPrefab carries PageToNext. The comic scene passes
    /// true, so its last page leaves the comic. OneStripBook passes false, so its last page can be
    /// turned back. In OneStripBook, backup is the only strip given, because no chapter or comic
    /// loader runs there.
    /// </summary>
    static Book AddBook(Transform parent, ComicStripSO backup, bool lastPageExits)
    {
        var book = Scenes.Add<Book>("Book", parent);
        book.gameObject.AddComponent<Animator>();
        book.velocityThreshold = 0.05f;
        book.transitionSpeedSoundFactor = 1;
        book.backupComic = backup;
        book.pagePrefab = PagePrefab(false);
        book.pageToNextPrefab = PagePrefab(lastPageExits);
        return book;
    }

    // What the comic scene file holds.
    static void BuildComic()
    {
        // Runs when SceneLoader loads "Comic". At 0.2 s, timeToLoadGame and foldOutTime stay well
        // inside the 3 to 5 second limits the tests wait for scene changes.
        var inScene = Scenes.Add<InSceneComic>("InSceneComic");
        inScene.timeToLoadGame = 0.2f;
        inScene.comicCam = Scenes.Add<ComicCam>("ComicCam");
        inScene.comicCam.cam = inScene.comicCam.gameObject.AddComponent<Camera>();
        inScene.comicCam.endZoomSize = 20;
        inScene.robotArmTarget = Scenes.Add<ArmTarget>("ArmTarget");
        inScene.robotArmTarget.foldOutTime = 0.2f;
        inScene.robotArmTarget.foldOutTarget = new GameObject("FoldOut").transform;
        inScene.robotArmTarget.foldOutTarget.position = new Vector3(0, 3, 0);
        inScene.cutsceneStuff = new GameObject("Cutscene");
        inScene.zoomInTransform = new GameObject("ZoomIn").transform;
        inScene.backButtonCanvas = Scenes.Add<Canvas>("BackButtonCanvas");
        // No backup strip here, so the shown strip must come from the chapter; the first test
        // asserts book.currentComic is the chapter's stripToLoad.
        inScene.book = AddBook(null, null, true);
    }

    // Root scene objects the comic's exit uses: the pool parent and the colours of the transition.
    static void AddPoolAndColors()
    {
        // After the comic is left, the first test finds the book's three pages pooled, inactive,
        // under this Prewarmer.
        Scenes.Add<Prewarmer>("Prewarmer").prewarmThese = new PrewarmThis[0];
        var colorsGo = new GameObject("ColorManager");
        // ColorManager's fields are filled while its object is inactive. Unity delays Awake and
        // OnEnable of components added to an inactive object, so these callbacks only run at
        // SetActive(true), once the arrays are set.
        colorsGo.SetActive(false);
        var colors = colorsGo.AddComponent<ColorManager>();
        colors.worldColorSOs = new WorldColorsSO[0];
        colors.worldSpriteSOs = new WorldSpritesSO[0];
        colors.backupWorldColorsSO = ScriptableObject.CreateInstance<WorldColorsSO>();
        colors.backupWorldColorsSO.worldColors = new[] { Color.black, Color.red };
        colorsGo.SetActive(true);
    }

    static ChapterButton Chapter(Transform parent)
    {
        var chapter = Scenes.Add<ChapterButton>("Chapter", parent);
        chapter.stripToLoad = Strip(new LevelInfo(1, 0));
        chapter.button = chapter.gameObject.AddComponent<Button>();
        chapter.chapterImage = chapter.gameObject.AddComponent<Image>();
        chapter.shakeWhenLockedTransform = chapter.transform;
        return chapter;
    }

    /// <summary>
    /// SoundEngine.events records every posted event, so counting one name gives how many page
    /// flips, dives or spawns happened.
    /// </summary>
    static int Count(string soundEvent) => SoundEngine.events.Count(e => e == soundEvent);

    [Fact]
    public void ChapterOpensTheComicWhosePagesTurnByDragAndStickAndTheLastPageReturnsToTheMenu()
    {
        var dir = GameHost.Fresh();
        // progress.json is written into the fresh data folder before StartRoot, so the game starts
        // with world 1 finished and the level at 1/1.
        File.WriteAllText(Path.Combine(dir, "progress.json"), FinishedWorld);
        Scenes.StartRoot();
        AddPoolAndColors();
        // Registered before LoadInitialIfNeeded, so the loader can build "Comic" when the chapter
        // asks for it.
        SceneManager.Register("Comic", BuildComic);
        SceneLoader.instance.LoadInitialIfNeeded();
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking, 3));

        // The comics page of the menu.
        var page = new GameObject("ComicsPage");
        // The comics page stays inactive until the loader and chapter are wired, so their
        // activation sees comicSceneSo and the chapter's fields set.
        page.SetActive(false);
        var loader = Scenes.Add<MenuComicLoader>("MenuComicLoader", page.transform);
        loader.comicSceneSo = Scenes.comic;
        var chapter = Chapter(page.transform);
        page.SetActive(true);
        // White because world 1 is finished; ChapterStaysLocked shows black when nothing is
        // finished.
        Assert.Equal(Color.white, chapter.chapterImage.color);

        chapter.Click();
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.comic && !SceneLoader.instance.isWorking, 3));
        // Opening the strip moves the current level from the saved 1/1 to the strip's 1/0.
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        var book = Object.FindObjectOfType<Book>();
        Assert.Same(chapter.stripToLoad, book.currentComic);
        Assert.Equal(3, book.GetComponentsInChildren<Page>().Length);
        // The main camera is off while the comic shows and is checked on again after returning to
        // the menu.
        Assert.False(CameraManager.instance.cam.enabled);

        // The player drags the page from the right edge to the left.
        Input.mousePosition = new Vector3(0.9f * Screen.width, Screen.height / 2f);
        Input.SetMouseButton(0, true);
        for (int i = 0; i < 8; i++)
        {
            Host.Frame();
            Input.mousePosition -= new Vector3(0.1f * Screen.width, 0);
        }
        Input.SetMouseButton(0, false);
        Host.Run(0.5f);
        Assert.Equal(1, Count("i_flip_page_next"));
        // A transition near 1 means the book rests one page on from the start.
        Assert.InRange(book.transition, 0.9f, 1.1f);

        // The stick turns to the last page, which leaves the comic.
        ReInput.players.GetPlayer(0).SetAxis("X", 1);
        Assert.True(Host.RunUntil(() => Count("ui_ymer_dive_in") == 1, 2));
        // The axis is zeroed right after the dive, so the stick adds no more turns while the scene
        // changes.
        ReInput.players.GetPlayer(0).SetAxis("X", 0);
        Assert.Equal(2, Count("i_flip_page_next"));
        // The return ends at level 1/1, one past the strip's 1/0, back in the menu.
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking
            && CurrentLevel.levelInfo.Equals(new LevelInfo(1, 1)), 5));
        Assert.False(SceneBehaviour.sceneBehaviours["Comic"].isLoaded);
        Assert.True(CameraManager.instance.cam.enabled);
        // includeInactive is true because the pooled pages are deactivated.
        var pooled = Prewarmer.instance.GetComponentsInChildren<Page>(true);
        Assert.Equal(3, pooled.Length);
        Assert.All(pooled, p => Assert.False(p.gameObject.activeSelf));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ComicAfterItsLevelInStoryPlayReturnsToTheNextLevel()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(new[] { "#......#", "#S....E#", "########" }, new[] { "#...#..#", "#S..#.E#", "########" });
        // Story play starts on the first of the two written levels, and the strip set below
        // belongs to the second, 1/1.
        LevelScenes.Play(PlayType.story);
        SceneManager.Register("Comic", BuildComic);
        Scenes.Add<Prewarmer>("Prewarmer").prewarmThese = new PrewarmThis[0];
        // The level scene's comic strips (LevelScenes leaves them empty): one before level 1.
        ComicLoader.instance.comicStrips = new[] { Strip(new LevelInfo(1, 1)) };

        // The shot finishes level 1/0; the comic of 1/1 then loads, and the level audio is damped.
        LevelScenes.Shoot(new Vector2(100, 100));
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.comic && !SceneLoader.instance.isWorking, 5));
        Assert.Equal(new LevelInfo(1, 1), CurrentLevel.levelInfo);
        Assert.Contains("lvl_audio_damp", SoundEngine.events);

        ReInput.players.GetPlayer(0).SetAxis("X", 1);
        // Two bubble spawns are counted by the time the comic has closed and level 1/1 is played.
        Assert.True(Host.RunUntil(() => Count("bub_spawn") == 2, 8));
        Assert.False(SceneLoader.instance.IsLoaded(Scenes.comic));
        Assert.Same(Scenes.levelBase, SceneBehaviour.current.mySceneSO);
        // previousComicLevel 1 is the level number of the strip just shown.
        Assert.Equal(1, ComicLoader.instance.previousComicLevel);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ChapterStaysLockedUntilItsWorldIsFinished()
    {
        GameHost.Fresh();
        // No progress file and no root scene, only the game features, so world 1 counts as
        // unfinished.
        GameHost.Features();
        var page = new GameObject("ComicsPage");
        page.SetActive(false);
        var chapter = Chapter(page.transform);
        page.SetActive(true);
        Assert.Equal(Color.black, chapter.chapterImage.color);

        chapter.Click();
        // A click on a locked chapter posts only the lock sound and loads nothing.
        Assert.Equal(new[] { "ui_lock_locked" }, SoundEngine.events);
    }

    /// <summary>A comic scene holding the book of level 1/0's strip.</summary>
    static Book OneStripBook()
    {
        GameHost.Fresh();
        var root = new GameObject("Comic");
        // The root stays inactive until the controller manager and book are added, so their
        // activation sees every field set.
        root.SetActive(false);
        Scenes.Add<AppleTvControllerManager>("AppleTvControllerManager", root.transform);
        var book = AddBook(root.transform, Strip(new LevelInfo(1, 0)), false);
        root.SetActive(true);
        return book;
    }

    [Fact]
    public void StickTurnsBackFromTheLastPage()
    {
        var book = OneStripBook();
        var stick = ReInput.players.GetPlayer(0);

        // One second of stick right turns both pages of the strip; no turn leaves, because this
        // book's last page has no PageToNext.
        stick.SetAxis("X", 1);
        Host.Run(1f);
        Assert.Equal(2, Count("i_flip_page_next"));
        stick.SetAxis("X", -1);
        Assert.True(Host.RunUntil(() => Count("i_flip_page_previous") == 1, 1));
        stick.SetAxis("X", 0);
        Host.Run(0.5f);
        // Two turns forward and one back leave the transition near 1.
        Assert.InRange(book.transition, 0.9f, 1.2f);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AReleaseWithoutAGrabTurnsNoPage()
    {
        var book = OneStripBook();
        // Every page is set inactive before a frame runs, so no page can be grabbed.
        foreach (var page in book.GetComponentsInChildren<Page>()) page.initialBookState = Book.State.inactive;
        Host.Frame();

        // A press and release at 20% of the width, one frame apart and with no drag, turns no page
        // and leaves the transition near 0.
        Input.mousePosition = new Vector3(0.2f * Screen.width, Screen.height / 2f);
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        Host.Run(0.5f);
        Assert.Equal(0, Count("i_flip_page_next"));
        Assert.InRange(book.transition, -0.1f, 0.1f);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ALevelShowsADotPerLevelOfItsComicSequence()
    {
        GameHost.Fresh();
        LevelScenes.WriteLevels(new[] { "#S....E#", "########" }, new[] { "#S....E#", "########" });
        // levelExtras adds a Progress to each level scene, and its dot prefab is a ProgressionDot
        // whose innerDot is its own Image.
        LevelScenes.levelExtras = _ =>
        {
            var progress = Scenes.Add<Progress>("Progress");
            progress.progressDotParent = progress.transform;
            progress.progressDotPrefab = Host.Prefab("Dot", go => go.AddComponent<ProgressionDot>().innerDot = go.AddComponent<Image>());
        };
        LevelScenes.Play(PlayType.story);
        // Two levels are written, so the shown sequence holds two dots.
        Assert.Equal(2, Object.FindObjectOfType<Progress>().GetComponentsInChildren<ProgressionDot>().Length);
        Assert.Empty(Host.exceptions);
    }
}
