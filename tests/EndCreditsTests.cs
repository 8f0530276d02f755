/*
 * Runs the end-credits flow end to end. A progress file with current level 1-1 is written, the
 * root scene starts, a builder for "End" is registered, and the test waits for the menu before
 * loading the end scene. It then checks the scroll position, sound states, the thanks sprite and
 * the return to the menu with the level reset. BuildEnd must be registered before the end scene
 * loads, since it fills the static scroller the assertions read.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EndCreditsTests
{
    /// <summary>
    /// Filled only by BuildEnd when the end scene is built; the assertions read it after that scene
    /// has loaded.
    /// </summary>
    static EndCreditsScroller scroller;

    // What the end scene file holds: the credits column in a viewport and the thanks image.
    static void BuildEnd()
    {
        var inScene = Scenes.Add<InSceneEnd>("InSceneEnd");
        inScene.mainMenuScene = Scenes.menu;
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        scroller = Scenes.Add<EndCreditsScroller>("Scroller", canvas.transform);
        scroller.inSceneEnd = inScene;
        // At 400 per second, one second of running puts the credits near y 400, which the later
        // 300 to 500 range check allows for.
        scroller.scrollSpeed = 400;
        scroller.fastScrollSpeed = 1200;
        scroller.waitBeforeGhost = 0.3f;
        scroller.waitAfterGhost = 0.3f;
        scroller.thanksSpriteGhost = new Sprite();
        scroller.viewportTransform = Scenes.Add<RectTransform>("Viewport", canvas.transform);
        scroller.viewportTransform.sizeDelta = new Vector2(600, 400);
        scroller.endCreditsTransform = Scenes.Add<RectTransform>("Credits", scroller.viewportTransform);
        // The credits are twice the viewport's 400 height; the later bound of 1200 equals the
        // credits' 800 plus the viewport's 400.
        scroller.endCreditsTransform.sizeDelta = new Vector2(600, 800);
        scroller.thanksForPlayingImage = Scenes.Add<Image>("Thanks", scroller.endCreditsTransform);
    }

    [Fact]
    public void CreditsScrollToTheBottomThenTheLevelIsResetAndTheMenuLoads()
    {
        var dir = GameHost.Fresh();
        File.WriteAllText(Path.Combine(dir, "progress.json"), "{\"progresses\":[],\"currentLevel\":{\"worldNum\":1,\"levelNum\":1}}");
        Scenes.StartRoot();
        SceneManager.Register("End", BuildEnd);
        SceneLoader.instance.LoadInitialIfNeeded();
        // RunUntil gives false when its limit passes first, so a timeout fails the assertion
        // instead of hanging.
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking, 3));

        // The last story level was won: the game goes to the end scene.
        SceneLoader.instance.LoadScene(Scenes.end, true);
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.end, 2));
        Host.Frame();
        Assert.Equal("falling_in_love", SoundEngine.states["state_world"]);
        Host.Run(1f);
        Assert.InRange(scroller.endCreditsTransform.anchoredPosition.y, 300, 500);
        // During the credits the current level is still 1-1; it reads 1-0 only after the menu has
        // loaded again.
        Assert.Equal(new LevelInfo(1, 1), CurrentLevel.levelInfo);

        Assert.True(Host.RunUntil(() => SoundEngine.events.Contains("ui_challenge"), 3));
        Assert.True(scroller.endCreditsTransform.anchoredPosition.y >= 1200);
        Assert.Same(scroller.thanksSpriteGhost, scroller.thanksForPlayingImage.sprite);
        Assert.Equal("true", SoundEngine.states["state_damp"]);

        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking, 3));
        Assert.Equal("false", SoundEngine.states["state_damp"]);
        Assert.Equal(new LevelInfo(1, 0), CurrentLevel.levelInfo);
        Assert.False(SceneBehaviour.sceneBehaviours["End"].isLoaded);
        Assert.Equal("ymers_garden", SoundEngine.states["state_world"]);
        Assert.Empty(Host.exceptions);
    }
}
