/*
 * Drives the level editor with simulated mouse input on grid cells. The results are checked in the
 * current section's blueprint, the spawned SBlock objects, the saved JSON and a test play.
 * OpenEditor loads "Builder", whose build fills the static fields read by the tests. The helpers
 * turn cell coordinates into screen points through the camera, spend one frame per mouse step and
 * query tiles by position or type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using State = LevelEditor.State;

/// <summary>
/// The level editor: the "Builder" scene as its scene file would hold it (the builder, its
/// level generator, the editor with its grid canvas, the tools and background panels), over the
/// level base scene, driven by the mouse on grid cells.
/// </summary>
public class EditorTests
{
    /// <summary>
    /// Unity's built-in UI layer is index 5; the grid canvas sits on it and canvasLayer masks it.
    /// </summary>
    const int UiLayer = 5;
    static InSceneBuilder builder;
    static LevelEditor editor;
    static BgToolsManager bgTools;
    static RotateButton rotateButton;
    /// <summary>
    /// Cleared on each build, so a reloaded builder holds only its own buttons.
    /// </summary>
    static readonly List<ToolsButton> tools = new List<ToolsButton>();

    static void BuildBuilder()
    {
        builder = Scenes.Add<InSceneBuilder>("InSceneBuilder");
        (builder.editorLevel, builder.baseScene, builder.objectsToControl) = (new LevelInfo(1, 0), Scenes.levelBase, new GameObject[0]);
        var generator = builder.levelGenerator = Scenes.Add<LevelGenerator>("LevelGenerator");
        generator.spawnPosition = new Vector2(0.5f, 0.5f); // tiles centred in the grid's cells
        var sections = generator.gameObject.AddComponent<SectionGenerator>();
        (sections.emptySectionPrefab, sections.sectionParent) = (LevelScenes.sectionPrefab, sections.transform);

        editor = Scenes.Add<LevelEditor>("LevelEditor");
        (editor.levelGenerator, editor.bgRotateSpeed) = (generator, 10);
        // Each 1 << layer sets that layer's bit, so the mask matches any of the four block layers.
        editor.blockLayer = 1 << LevelScenes.Ground | 1 << LevelScenes.Deadly | 1 << LevelScenes.OneWay | 1 << LevelScenes.Starpad;
        (editor.waterLayer, editor.groundLayer, editor.canvasLayer) = (1 << LevelScenes.WaterLayer, 1 << LevelScenes.Ground, 1 << UiLayer);
        var grid = LevelScenes.Child(editor.gameObject, "GridCanvas");
        grid.layer = UiLayer;
        var box = grid.AddComponent<BoxCollider2D>();
        (box.isTrigger, box.size, grid.transform.localPosition) = (true, new Vector2(9, 5), new Vector3(4.5f, 2.5f));

        var canvas = new GameObject("EditorCanvas", typeof(RectTransform), typeof(Canvas));
        editor.toolsPanel = LevelScenes.Child(canvas, "ToolsPanel", typeof(RectTransform));
        var manager = editor.toolsPanel.AddComponent<ToolsManager>();
        tools.Clear();
        // Eight tools: six block types plus erase and eraseWater. The two erase tools carry
        // BlockType.regular, which Pick's default argument matches.
        foreach (var (state, type) in new[] { (State.block, BlockType.regular), (State.block, BlockType.start), (State.block, BlockType.end),
                     (State.block, BlockType.oneWay), (State.block, BlockType.water), (State.block, BlockType.current), (State.erase, BlockType.regular), (State.eraseWater, BlockType.regular) })
        {
            var b = LevelScenes.Child(editor.toolsPanel, state + " " + type, typeof(RectTransform)).AddComponent<ToolsButton>();
            (b.toolsManager, b.toolType, b.blockType) = (manager, state, type);
            tools.Add(b);
        }
        rotateButton = LevelScenes.Child(editor.toolsPanel, "Rotate", typeof(RectTransform)).AddComponent<RotateButton>();

        editor.backgroundPanel = LevelScenes.Child(canvas, "BackgroundPanel", typeof(RectTransform));
        bgTools = builder.bgToolsManager = editor.backgroundPanel.AddComponent<BgToolsManager>();
        bgTools.levelEditor = editor;
        // Each background button has an Image; the test expects one button per background sprite,
        // named bg0 and bg1.
        bgTools.buttonPrefab = Host.Prefab("BgToolsButton", go =>
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<BgToolsButton>().image = go.AddComponent<Image>();
        });
        var highlight = LevelScenes.Child(editor.backgroundPanel, "Highlight", typeof(RectTransform));
        editor.bgHighlighter = highlight.AddComponent<BgHighlighter>();
        (editor.bgHighlighter.highlightImage, editor.bgHighlighter.enabledImage) = (highlight.AddComponent<Image>(), LevelScenes.Child(highlight, "Enabled", typeof(RectTransform)).AddComponent<Image>());
    }

    /// <summary>The editor shown over the level base scene, on level 1-0 (shipped: floor y 0, start (1,1), end (7,1)).</summary>
    static void OpenEditor()
    {
        GameHost.Fresh();
        (Screen.width, Screen.height) = (1920, 1080); // 108 pixels a cell
        Scenes.StartRoot();
        LevelScenes.Register();
        SceneManager.Register("Builder", BuildBuilder);
        SceneLoader.instance.LoadScene(Scenes.builder);
        // The unloaded builder makes InSceneBuilder.instance false by Unity's object test, so the
        // wait ends only once the new one exists and the loader is idle.
        Assert.True(Host.RunUntil(() => InSceneBuilder.instance && !SceneLoader.instance.isWorking, 5));
    }

    static void Pick(State state, BlockType type = BlockType.regular) => tools.First(t => t.toolType == state && t.blockType == type).Click();

    /// <summary>
    /// The world centre of cell (x, y) is (x + 0.5, y + 0.5); cell (8, 4) maps from (8.5, 4.5),
    /// where the one-way block is later found.
    /// </summary>
    static Vector2 Cell(int x, int y) => CameraManager.instance.cam.WorldToScreenPoint(new Vector2(x + 0.5f, y + 0.5f));
    /// <summary>
    /// Press, move and release each run one frame, so the editor sees every step in its own update.
    /// </summary>
    static void Press(Vector2 p) { Input.mousePosition = p; Input.SetMouseButton(0, true); Host.Frame(); }
    static void MoveTo(Vector2 p) { Input.mousePosition = p; Host.Frame(); }
    static void Release() { Input.SetMouseButton(0, false); Host.Frame(); }
    static void Click(int x, int y) { Press(Cell(x, y)); Release(); }

    static Blueprint blueprint => builder.levelGenerator.currentSection.blueprint;
    static TileData[] At(int x, int y) => blueprint.tileDataList.Where(t => t.localPosition == new Vector2(x, y)).ToArray();
    static Vector2[] Where(BlockType type) => blueprint.tileDataList.Where(t => t.blockType == type).Select(t => t.localPosition).ToArray();
    /// <summary>
    /// Positions come from floats, so they are compared within 1e-4 rather than exactly.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"{expected} != {actual}");
    static SBlock[] Blocks() => builder.levelGenerator.currentSection.GetComponentsInChildren<SBlock>();

    /// <summary>The editor's buttons call Rotate90, ToggleMode, SetRotateUpdate, the highlighter's FlipX and
    /// ToggleVisible, SaveToFile, SwitchLevel and the builder's ToggleTesting.</summary>
    [Fact]
    public void EditALevelSaveItSwitchLevelsAndTestPlayIt()
    {
        OpenEditor();
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        // Level 1-0 starts with 11 blocks. Three drawn blocks minus one erased gives 13.
        Assert.Equal(11, Blocks().Length);
        Assert.Equal(0f, Time.timeScale); // time stands while editing
        Assert.True(Bubble.instance.isHidden);

        Press(Cell(0, 4)); // a drag along row 4 places a block in each cell
        MoveTo(Cell(1, 4));
        MoveTo(Cell(2, 4));
        Release();
        Assert.Equal(3, Where(BlockType.regular).Count(p => p.y == 4));
        Pick(State.erase);
        Click(1, 4);
        Assert.Empty(At(1, 4));
        Assert.Equal(13, Blocks().Length);

        editor.Rotate90();
        // One Rotate90 turns the button to 270 degrees. The next one-way block is stored with
        // localRotation -90 and shown at 270 degrees.
        Assert.Equal(270, rotateButton.transform.eulerAngles.z, 2);
        Pick(State.block, BlockType.oneWay);
        Click(8, 4);
        Assert.Equal(-90, At(8, 4).Single().localRotation);
        var oneWay = Blocks().Single(b => b.tileData.blockType == BlockType.oneWay);
        Near(new Vector2(8.5f, 4.5f), oneWay.transform.position);
        Assert.Equal(270, oneWay.transform.eulerAngles.z, 2);

        editor.ToggleMode(); // background elements
        Assert.False(editor.toolsPanel.activeSelf);
        var buttons = bgTools.GetComponentsInChildren<BgToolsButton>();
        Assert.Equal(new[] { "bg0", "bg1" }, buttons.Select(b => b.image.sprite.name));
        buttons[1].Click();
        var element = Background.instance.GetComponentsInChildren<BackgroundElement>(true).Single(e => e.spriteRenderer.sprite.name == "bg1");
        // Selecting bg1 reaches its element, which starts hidden.
        Assert.False(element.spriteRenderer.enabled);
        // The drag goes from cell (3, 1) to cell (4, 3), one cell right and two up, so the element
        // ends at local (1, 2).
        Press(Cell(3, 1)); // drag it by (1, 2) cells
        MoveTo(Cell(4, 3));
        Release();
        Near(new Vector2(1, 2), element.transform.localPosition);
        editor.SetRotateUpdate();
        // A drag from (3, 1) to (5, 2) goes one cell up and two across. The turn is 10 degrees,
        // bgRotateSpeed times the one cell up; the cells across add nothing here.
        Press(Cell(3, 1)); // a drag up by one cell turns it by 10 degrees
        MoveTo(Cell(5, 2));
        Release();
        Assert.Equal(10, element.transform.localEulerAngles.z, 2);
        editor.bgHighlighter.FlipX();
        editor.bgHighlighter.ToggleVisible();
        Assert.True(element.spriteRenderer.flipX && element.spriteRenderer.enabled && editor.bgHighlighter.enabledImage.enabled);
        editor.ToggleMode();

        editor.SaveToFile();
        var saved = JsonUtility.FromJson<Blueprint>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "World001", "Blueprint000.json")));
        Assert.Equal(new[] { new Vector2(0, 4), new Vector2(2, 4) }, saved.tileDataList.Where(t => t.localPosition.y == 4 && t.blockType == BlockType.regular).Select(t => t.localPosition));
        Assert.Equal(-90, saved.tileDataList.Single(t => t.blockType == BlockType.oneWay).localRotation);
        // The 14 tiles are the 11 shipped, plus the two blocks left in row 4, plus the one-way
        // block.
        Assert.Equal(14, saved.tileDataList.Count);
        var bg = saved.backgroundElements;
        // Only bg1 was made visible, so bg0 saves inactive and bg1 saves active, moved, flipped
        // and turned.
        Assert.Equal((2, false, true), (bg.Count, bg[0].isActive, bg[1].isActive));
        Near(new Vector2(1, 2), bg[1].localPosition);
        Assert.Equal((true, 10f), (bg[1].isFlippedX, Mathf.Round(bg[1].localRotation.eulerAngles.z)));

        editor.SwitchLevel(true);
        // Level 1-1 also has 14 blocks, three of them a wall at x 4. Back on 1-0 the saved edits
        // bring the count to 14 too.
        Assert.True(Host.RunUntil(() => Blocks().Length == 14 && CurrentLevel.levelInfo.levelNum == 1, 1));
        Assert.Equal(3, Where(BlockType.regular).Count(p => p.x == 4 && p.y > 0)); // level 1-1's wall
        editor.SwitchLevel(false);
        Assert.True(Host.RunUntil(() => Blocks().Length == 14 && CurrentLevel.levelInfo.levelNum == 0, 1));

        builder.ToggleTesting(); // play it: the bubble is spat, a shot wins and the editor is back
        Assert.False(editor.gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => !Bubble.instance.isHidden, 3));
        LevelScenes.Shoot(new Vector2(150, 150));
        // The editor reactivates after the win, with the bubble hidden and time stopped again.
        Assert.True(Host.RunUntil(() => editor.gameObject.activeSelf, 6));
        Assert.True(Bubble.instance.isHidden);
        Assert.Equal(0f, Time.timeScale);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ALevelKeepsOneStartAndOneEndAndBlocksGoOnFreeCells()
    {
        OpenEditor();
        Pick(State.block);
        // The floor cell is taken, so the block is refused and the cell keeps one tile.
        Click(2, 0); // the floor
        Assert.Single(At(2, 0));

        Pick(State.block, BlockType.start);
        Click(2, 0); // an occupied cell keeps the start and end where they are
        Pick(State.block, BlockType.end);
        Click(2, 0);
        Assert.Equal((new Vector2(1, 1), new Vector2(7, 1)), (Where(BlockType.start).Single(), Where(BlockType.end).Single()));

        Pick(State.block, BlockType.start);
        Click(3, 1);
        // On a free cell, the start moves instead of being added, so one start and one end remain
        // and the block count stays 11.
        Assert.Equal(new[] { new Vector2(3, 1) }, Where(BlockType.start));
        Pick(State.block, BlockType.end);
        Click(5, 2);
        Assert.Equal(new[] { new Vector2(5, 2) }, Where(BlockType.end));
        Assert.Equal(11, Blocks().Length);

        builder.ToggleTesting(); // the bubble is spat from the moved start
        Assert.True(Host.RunUntil(() => !Bubble.instance.isHidden, 3));
        // The bubble appears at the centre of the moved start's cell.
        Near(new Vector2(3.5f, 1.5f), Bubble.instance.transform.position);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void WaterAndCurrentGoOnlyOnCellsFreeOfGroundAndWater()
    {
        OpenEditor();
        Pick(State.block, BlockType.water);
        Click(2, 0); // the floor
        // Water on the floor is refused, and a second click on the same cell adds no second water.
        Click(2, 2);
        Click(2, 2);
        Pick(State.block, BlockType.current);
        // Current is refused on the water cell and placed on the free cell next to it.
        Click(2, 2);
        Click(3, 2);
        Assert.Equal(new[] { BlockType.water }, At(2, 2).Select(t => t.blockType));
        Assert.Equal(new[] { BlockType.current }, At(3, 2).Select(t => t.blockType));
        Assert.Equal(new[] { BlockType.regular }, At(2, 0).Select(t => t.blockType));

        Pick(State.eraseWater);
        // eraseWater removes the water at (2, 2).
        Click(2, 2);
        Assert.Empty(At(2, 2));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void LeavingTheEditorLeavesNoHandlerOnTheStaticEvents()
    {
        bool told = false;
        // The handler is added before the editor opens, so told becomes true only if the generator
        // reports its unload with no section.
        LevelGenerator.OnUnloadLevelGenerator += b => told = b == null;
        OpenEditor();
        var go = LevelScenes.Child(editor.toolsPanel, "TestStop", typeof(RectTransform));
        var button = go.AddComponent<TestStopButton>();
        (button.image, button.playSprite) = (go.AddComponent<Image>(), LevelScenes.Blank("play"));

        // The first Back leaves the level base for the builder, and the second leaves only the
        // root scene loaded.
        SceneLoader.instance.Back(); // out of the level base, then of the builder: its generator goes with no section
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.builder && !SceneLoader.instance.isWorking, 5));
        SceneLoader.instance.Back();
        Assert.True(Host.RunUntil(() => SceneManager.sceneCount == 1 && !SceneLoader.instance.isWorking, 5));
        Assert.True(told);
        SceneLoader.instance.LoadScene(Scenes.builder);
        Assert.True(Host.RunUntil(() => InSceneBuilder.instance && !SceneLoader.instance.isWorking, 5));
        // After the builder loads again, the button left from the unloaded editor still shows no
        // sprite.
        Assert.Null(button.image.sprite);
        Assert.Empty(Host.exceptions);
    }
}
