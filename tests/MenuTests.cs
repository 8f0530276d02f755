/*
 * Builds the main menu in code: a canvas, a ColorManager, a wide-screen toggle, a scroll-wheel
 * tile prefab, a stats card prefab, and five menu items each with an echelon prefab. It registers
 * this as the Menu scene and starts the game from the root. BuildMenu stores the components it
 * creates in static fields, which the tests read once StartGame has waited for the menu to settle.
 * StartGame runs an optional progress setup after the root starts but before the first scene load,
 * so the stats page sees it. The tests check paging by drag and by tile, screen analytics, the
 * play tile loading level select, and the stats page figures. They also check a reloaded menu's
 * swipe sound and a wheel released without any drag move.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;
using Xunit;

/// <summary>
/// The main menu as its scene file would hold it: the swipe pages and scroll-wheel tiles, one
/// MenuItemSO per page (comics, play, stats, settings, credits) whose echelon prefab the tile makes.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// These are assigned by BuildMenu when the Menu scene is built, except stats, which StartGame
    /// looks up afterwards.
    /// </summary>
    static InSceneMenu inScene;
    static SwipeMenus swipe;
    static ScrollWheelTilePlacer placer;
    static StatsSpawner stats;

    /// <summary>
    /// A UI child with a RectTransform, parented without keeping world position, so its layout
    /// stays relative to the parent.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// An echelon prefab carries its own Canvas, whose enabled state the paging test checks per
    /// echelon. The build callback fills in the echelon's fields.
    /// </summary>
    static GameObject Echelon<T>(string name, Action<T> build) where T : Echelon => Host.Prefab(name, go =>
    {
        go.AddComponent<RectTransform>();
        go.AddComponent<Canvas>();
        build(go.AddComponent<T>());
    });

    /// <summary>
    /// Only the Play item gets a scene; the others leave associatedScene null.
    /// </summary>
    static MenuItemSO Item(GameObject echelon, SceneSO scene = null)
    {
        var item = ScriptableObject.CreateInstance<MenuItemSO>();
        item.echelonPrefab = echelon;
        item.associatedScene = scene;
        return item;
    }

    static void BuildMenu()
    {
        inScene = Scenes.Add<InSceneMenu>("InSceneMenu");
        inScene.canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        ((RectTransform)inScene.canvas.transform).sizeDelta = new Vector2(1080, 1920);
        inScene.ymerStuff = new GameObject("YmerStuff");
        inScene.pcReminder = Scenes.Add<PcReminder>("PcReminder");
        inScene.pcReminder.gameObject.SetActive(false);

        // The per-world arrays are empty, so the backup sprites are used. The stats test expects
        // world 1's card to show worldSprites[1].
        var colors = Scenes.Add<ColorManager>("ColorManager");
        colors.worldColorSOs = new WorldColorsSO[0];
        colors.worldSpriteSOs = new WorldSpritesSO[0];
        colors.backupWorldSpritesSO = ScriptableObject.CreateInstance<WorldSpritesSO>();
        colors.backupWorldSpritesSO.worldSprites = new[] { new Sprite(), new Sprite() };

        var wide = UI<WideScreenToggle>("WideScreenToggle", inScene.canvas.transform);
        var wideRect = (RectTransform)wide.transform;
        // Stretches the toggle across the whole canvas with zero size offset.
        wideRect.anchorMin = Vector2.zero; wideRect.anchorMax = Vector2.one; wideRect.sizeDelta = Vector2.zero;
        var echelons = UI<RectTransform>("Echelons", wide.transform);

        // Each tile has a button, plus a ScrollWheelTileButton pointing back at the tile. The
        // tests click tiles through that component.
        var tile = Host.Prefab("Tile", go =>
        {
            go.AddComponent<RectTransform>();
            var t = go.AddComponent<ScrollWheelTile>();
            t.scaleCurve = AnimationCurve.Linear(0, 1, 1, 0);
            t.maxPositionToSetCurrent = 0.2f;
            t.maxSpeedToSetCurrent = 1f;
            t.tileImage = UI<Image>("Tile", go.transform);
            t.highlightedTileImage = UI<Image>("Highlight", go.transform);
            t.itemImage = UI<Image>("Item", go.transform);
            t.tileButton = go.AddComponent<Button>();
            t.layoutElement = go.AddComponent<LayoutElement>();
            go.AddComponent<ScrollWheelTileButton>().scrollWheelTile = t;
        });
        var card = Host.Prefab("StatsCard", go =>
        {
            var c = go.AddComponent<StatsCard>();
            c.timeText = UI<Text>("Time", go.transform);
            c.realtimeText = UI<Text>("Realtime", go.transform);
            c.jumpText = UI<Text>("Jumps", go.transform);
            c.gemsText = UI<Text>("Gems", go.transform);
            c.challengeText = UI<Text>("Challenges", go.transform);
            c.organImage = UI<Image>("Organ", go.transform);
            c.gemImage = UI<Image>("Gem", go.transform);
            c.challengeArea = new GameObject("ChallengeArea");
            c.challengeArea.transform.SetParent(go.transform);
        });

        placer = UI<ScrollWheelTilePlacer>("Tiles", wide.transform);
        placer.echelonParent = echelons.transform;
        placer.wideScreenToggle = wide;
        placer.tilePrefab = tile;
        // The order here sets the tile and page indices 0 to 4 (Comics, Play, Stats, Settings,
        // Credits). Page i rests at x = -i * 1080. The analytics names asserted for them are
        // comic, ymer, stats, settings and credits.
        placer.menuItemSOs = new[]
        {
            Item(Echelon<ComicsEchelon>("Comics", e =>
            {
                e.openDuration = 0.2f; e.hideScale = 0.8f;
                e.bookOpen = new GameObject("BookOpen"); e.bookOpen.transform.SetParent(e.transform);
                e.bookClosed = new GameObject("BookClosed"); e.bookClosed.transform.SetParent(e.transform);
            })),
            Item(Echelon<GameEchelon>("Play", e =>
            {
                e.sceneSO = Scenes.levelSelect;
                e.innerGlassImage = UI<Image>("Glass", e.transform);
                e.magnifyingThingy = UI<RectTransform>("Magnifier", e.transform);
            }), Scenes.levelSelect),
            Item(Echelon<StatsEchelon>("Stats", e =>
            {
                e.individualArea = UI<RectTransform>("Individual", e.transform);
                var s = e.gameObject.AddComponent<StatsSpawner>();
                s.statsCardPrefab = card;
                s.parentTransform = UI<RectTransform>("Cards", e.transform);
                s.lockCard = new GameObject("LockCard");
                s.lockCard.transform.SetParent(e.transform);
                var p = UI<StatsProgress>("Progress", e.transform);
                p.statsImage = UI<Image>("Fill", p.transform);
                p.localize = UI<Localize>("Percent", p.transform);
                p.localize.gameObject.AddComponent<Text>();
                p.localize.mTerm = "Stats/Progress";
            })),
            Item(Echelon<SettingsEchelon>("Settings", e => { e.panelTransform = UI<RectTransform>("Panel", e.transform); e.disappearY = -2000; })),
            Item(Echelon<CreditsEchelon>("Credits", e => e.splashImage = UI<Image>("Splash", e.transform))),
        };

        swipe = UI<SwipeMenus>("Pages", wide.transform);
        swipe.scrollWheelTilePlacer = placer;
        swipe.wideScreenToggle = wide;
        ((RectTransform)swipe.transform).sizeDelta = new Vector2(4 * 1080, 0);
    }

    /// <summary>The game started from the root: splash, then this menu; LevelSelect holds a plain InScene.</summary>
    static void StartGame(Action givenProgress = null)
    {
        // Resets the host and starts the root, with progress saved to player prefs.
        GameHost.Fresh();
        Scenes.StartRoot(saveProgressToPlayerPrefs: true);
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("LevelSelect", () => Scenes.Add<InSceneDummy>("InSceneDummy"));
        // Runs before LoadInitialIfNeeded, so any completed levels exist when the menu spawns its
        // stats.
        givenProgress?.Invoke();
        SceneLoader.instance.LoadInitialIfNeeded();
        // Waits up to 4 seconds for the menu, then half a second more so the tiles and pages
        // settle before stats is looked up.
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking, 4));
        Host.Run(0.5f);
        stats = UnityEngine.Object.FindObjectOfType<StatsSpawner>();
    }

    static float PageX => ((RectTransform)swipe.transform).anchoredPosition.x;

    /// <summary>Runs until the tile is current and the pages rest on its page.</summary>
    static bool SettlesOn(ScrollWheelTile tile, int page) =>
        Host.RunUntil(() => ScrollWheelTile.current == tile && Math.Abs(PageX + page * 1080) < 1, 3);

    /// <summary>
    /// The menu opens on the Play tile, page 1 at -1080, and logs one "ymer" screen event.
    /// </summary>
    [Fact]
    public void DragAndTilesMoveThePagesActivateEachEchelonAndThePlayTileLoadsLevelSelect()
    {
        StartGame();
        var tiles = placer.GetComponentsInChildren<ScrollWheelTile>();
        var echelons = placer.echelonParent.GetComponentsInChildren<Echelon>();
        Assert.Equal(5, tiles.Length);
        Assert.Same(tiles[1], ScrollWheelTile.current);
        Assert.Equal(-1080f, PageX, 1);
        Assert.Equal(new[] { "ymer" }, AnalyticsService.screenEvents);

        // A drag to the left: the pages follow it, and on release snap to the next page.
        var drag = new PointerEventData(EventSystem.current) { position = new Vector2(900, 900) };
        swipe.OnInitializePotentialDrag(drag);
        swipe.OnBeginDrag(drag);
        for (int i = 0; i < 6; i++)
        {
            drag.delta = new Vector2(-50, 0);
            drag.position += drag.delta;
            swipe.OnDrag(drag);
            Host.Frame();
        }
        // Six steps of -50 move the pages from -1080 to -1380 while dragging. On release they snap
        // to page 2 and activate its echelon in place of page 1's.
        Assert.Equal(-1380f, PageX, 1);
        swipe.OnEndDrag(drag);
        Assert.True(SettlesOn(tiles[2], 2));
        Assert.False(echelons[1].isActive);
        Assert.True(echelons[2].isActive);

        // Pressing a tile moves to its page; only the page it stops on is activated.
        foreach (var i in new[] { 3, 4, 0, 1 })
        {
            tiles[i].GetComponent<ScrollWheelTileButton>().Click();
            Assert.True(SettlesOn(tiles[i], i));
        }
        // Each stop logs its screen, in click order. After the tour, the canvases of echelons 0 to
        // 2 are enabled and 3 and 4 are not, and only the Play echelon is active.
        Assert.Equal(new[] { "ymer", "stats", "settings", "credits", "comic", "ymer" }, AnalyticsService.screenEvents);
        Assert.Equal(new[] { true, true, true, false, false }, echelons.Select(e => e.GetComponent<Canvas>().enabled));
        Assert.True(echelons[1].isActive && echelons.Count(e => e.isActive) == 1);

        // Pressing the current tile loads its scene.
        tiles[1].GetComponent<ScrollWheelTileButton>().Click();
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.levelSelect && !SceneLoader.instance.isWorking, 3));
        Assert.False(inScene.canvas.activeSelf);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void StatsShowFinishedWorldsAndTotalProgress()
    {
        // Two runs complete (1,0) and (1,1). A third call completes (1,1) again with its last
        // argument true.
        StartGame(() =>
        {
            var run = new LevelStats(true) { isCompleted = true, time = 12.5f, realtime = 14f, jumps = 4, gems = new[] { true, false, true } };
            ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 0), run, false);
            run = new LevelStats(true) { isCompleted = true, time = 20f, realtime = 21f, jumps = 6, gems = new[] { true, true, true }, superGem = true };
            ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 1), run, false);
            ProgressLoaderSaver.CompleteLevel(new LevelInfo(1, 1), new LevelStats(true) { isCompleted = true }, true);
        });
        var progress = UnityEngine.Object.FindObjectOfType<StatsProgress>();

        // A single card is expected, for world 1. It sums both runs: gems 2 + 3 = 5, time 12.5 +
        // 20 = 32.5, real time 14 + 21 = 35, and jumps 4 + 6 = 10. It counts one of two
        // challenges.
        var card = Assert.Single(stats.parentTransform.GetComponentsInChildren<StatsCard>());
        Assert.False(stats.lockCard.activeSelf);
        Assert.Equal("5/12", card.gemsText.text);
        Assert.Equal("1/2", card.challengeText.text);
        Assert.Equal("00:32.50", card.timeText.text);
        Assert.Equal("00:35.00", card.realtimeText.text);
        Assert.Equal("10", card.jumpText.text);
        Assert.Same(ColorManager.instance.backupWorldSpritesSO.worldSprites[1], card.organImage.sprite);
        // 2/80*0.5 + 1/80*0.2 + 5/480*0.2 + 1/160*0.1
        Assert.Equal(0.0177f, progress.statsImage.fillAmount, 4);
        // A fill of 0.0177 is shown as "2% complete".
        Assert.Equal("2% complete", progress.localize.GetComponent<Text>().text);

        // An emptied save slot: no finished world, the lock card instead.
        ProgressLoaderSaver.ClearSaveFile(0);
        Host.Frame();
        Assert.Empty(stats.parentTransform.GetComponentsInChildren<StatsCard>());
        Assert.True(stats.lockCard.activeSelf);
        Assert.Equal(0f, progress.statsImage.fillAmount);
        Assert.Equal("0% complete", progress.localize.GetComponent<Text>().text);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void AReloadedMenuAnswersASwiperOnceAndAWheelReleasedUndraggedStaysFinite()
    {
        // Reloads the menu with fade-out unloading. A selectable swiper's select must then play
        // "ui_swipe_belly" exactly once across all logged events.
        StartGame();
        Scenes.menu.unloadStrategy = UnloadStrategy.unloadAndFadeOut;
        SceneLoader.instance.ReplaceScene(Scenes.menu);
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking, 3));
        new GameObject("Swiper").AddComponent<SelectableSwiper>().OnSelect(null);
        Assert.Equal(1, SoundEngine.events.Count(e => e == "ui_swipe_belly"));

        // A wheel drag that ends before any drag move.
        placer.angleBetween = 72;
        var wheel = UI<ScrollWheelSwiper>("Wheel", placer.transform);
        (wheel.tilePlacer, wheel.rectTransform, wheel.drag) = (placer, (RectTransform)wheel.transform, 0.9f);
        var drag = new PointerEventData(EventSystem.current);
        wheel.OnInitializePotentialDrag(drag);
        wheel.OnBeginDrag(drag);
        wheel.OnEndDrag(drag);
        Host.Run(0.2f);
        Assert.False(float.IsNaN(wheel.rectTransform.rotation.w));
        Assert.Empty(Host.exceptions);
    }
}
