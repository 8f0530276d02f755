/*
 * Tests tutorials. Play installs extra set-up for the Level scene, and Tutorials supplies set-up
 * that gives the level's TutorialManager the tutorial prefabs and a message prefab made of a Text,
 * a Localize, a LayoutElement and a profile Image. Tutorial builds a prefab of one LevelTutorial
 * subtype tied to world 1 and a level number, with its messages set by the caller. Shown reads the
 * texts of all live messages, which the tests compare with the localized strings of the message
 * terms.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Tutorials: the level scene's TutorialManager with its tutorial and message prefabs.</summary>
public class TutorialTests
{
    /// <summary>
    /// LevelScenes.Play with more in the "Level" scene file (set before its objects wake): runs until
    /// the bubble is spat.
    /// </summary>
    internal static void Play(PlayType type, int levelNum, Action<InSceneLevel> more)
    {
        // Stored before LevelScenes.Play so the level scene's objects find it when they wake.
        LevelScenes.levelExtras = more;
        LevelScenes.Play(type, levelNum);
    }

    static TutorialMessageSO Message(string term)
    {
        var so = ScriptableObject.CreateInstance<TutorialMessageSO>();
        (so.text, so.cornerMin, so.size) = (term, new Vector2(1, 2), new Vector2(3, 1));
        return so;
    }

    static GameObject Tutorial<T>(int levelNum, Action<T> set) where T : LevelTutorial => Host.Prefab(typeof(T).Name, go =>
    {
        var t = go.AddComponent<T>();
        // Ties the tutorial to world 1 and the given level, which decides the level it runs on.
        t.levelInfo = new LevelInfo(1, levelNum);
        set(t);
    });

    static Action<InSceneLevel> Tutorials(params GameObject[] prefabs) => level =>
    {
        level.tutorialManager.tutorialPrefabs = prefabs;
        level.tutorialManager.messagePrefab = Host.Prefab("TutorialMessage", go =>
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<Text>();
            var m = go.AddComponent<TutorialMessage>();
            (m.text, m.layoutElement, m.profileImage) = (go.AddComponent<I2.Loc.Localize>(), go.AddComponent<LayoutElement>(), LevelScenes.Child(go, "Profile", typeof(RectTransform)).AddComponent<Image>());
        });
    };

    /// <summary>
    /// The tests index into this array, so they rely on the order FindObjectsOfType returns.
    /// </summary>
    static string[] Shown() => UnityEngine.Object.FindObjectsOfType<TutorialMessage>().Select(m => m.GetComponent<Text>().text).ToArray();

    static readonly Vector2 UpRight = new Vector2(150, 150);
    /// <summary>
    /// A press and release at one point, with no drag.
    /// </summary>
    static void Tap() { LevelScenes.Press(new Vector2(540, 700)); LevelScenes.Release(); }

    [Fact]
    public void TutorialsShowTheirMessagesOnTimeOnTheFirstSwipeAndWallHitAndCloseWithTheLevel()
    {
        GameHost.Fresh();
        var jump = Tutorial<JumpTutorial>(0, t => (t.message1, t.message2, t.message1Time) = (Message("Tutorial/Swipe"), Message("Tutorial/Stick"), 1.5f));
        var wall = Tutorial<WalljumpTutorial>(1, t => (t.message1, t.message2) = (Message("Tutorial/Stick"), Message("Tutorial/Swipe")));
        Play(PlayType.story, 0, Tutorials(jump, wall)); // shipped levels 1-0 and 1-1 (a wall at x = 4)

        // A tap before the first message's 1.5 delay must show nothing, and the first message must
        // appear within 1.5.
        Tap(); // before the first message: no second one
        Assert.Empty(Shown());
        Assert.True(Host.RunUntil(() => Shown().Length == 1, 1.5f));
        Assert.Equal("Swipe to jump", Shown()[0]);
        var rect = (RectTransform)UnityEngine.Object.FindObjectOfType<TutorialMessage>().transform;
        var cam = CameraManager.instance.cam;
        Assert.Equal(cam.WorldToScreenPoint(new Vector2(1, 2)), rect.position);
        Assert.Equal(3 * Screen.height / 10f, rect.sizeDelta.x, 2);

        // Aiming, before any release, counts as the first swipe and brings the jump tutorial's
        // second message.
        LevelScenes.Aim(UpRight);
        Assert.Equal(new[] { "Swipe to jump", "Bubbles stick to walls" }, Shown());
        LevelScenes.Release(); // the shot wins: on to level 1-1, the messages close
        // After the winning shot, a tap adds no message; both stay until the level closes.
        Tap();
        Assert.Equal(2, Shown().Length);

        // The messages close as the level ends. On level 1-1 only the wall-jump tutorial runs and
        // shows its first message, and the jump tutorial object is gone.
        Assert.True(Host.RunUntil(() => Shown().Length == 0, 6));
        Assert.True(Host.RunUntil(() => CurrentLevel.levelInfo.levelNum == 1 && Shown().Length == 1, 6));
        Assert.False(UnityEngine.Object.FindObjectOfType<JumpTutorial>());
        Assert.Equal("Bubbles stick to walls", Shown()[0]);
        Assert.True(Host.RunUntil(() => !Bubble.instance.isHidden, 5));
        // Waiting 0.5 after the bubble appears adds nothing; only the first wall hit brings the
        // second message.
        Host.Run(0.5f);
        Assert.Single(Shown());
        LevelScenes.Shoot(UpRight); // into the wall
        Assert.True(Host.RunUntil(() => Shown().Length == 2, 2));
        Assert.Equal("Swipe to jump", Shown()[1]);
        // The bubble slides to the floor (normal up) and back left of x = 2. Hitting the wall
        // again (normal left) must not add a third message.
        Assert.True(Host.RunUntil(() => Bubble.instance.attachNormal == Vector2.up, 2)); // slid down to the floor
        Assert.True(Host.RunUntil(() => Bubble.instance.transform.position.x < 2, 2));
        LevelScenes.Shoot(UpRight); // into the wall again
        Assert.True(Host.RunUntil(() => Bubble.instance.attachNormal == Vector2.left, 2));
        Assert.Equal(2, Shown().Length);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ATimedTutorialSendsItsMessagesAfterTheirDelays()
    {
        GameHost.Fresh();
        float started = -1;
        InSceneLevel.OnStartNewLevel += () => started = Time.time;
        // Delays of 1 and 0.5 place the messages at 1 and 1.5 after the level starts, each within
        // 0.05.
        var timed = Tutorial<TimedTutorial>(0, t => (t.messages, t.timeBetweenMessages) = (new[] { Message("Tutorial/Swipe"), Message("Tutorial/Stick") }, new[] { 1f, 0.5f }));
        Play(PlayType.story, 0, Tutorials(timed));

        Assert.True(Host.RunUntil(() => Shown().Length == 1, 2));
        Assert.InRange(Time.time - started, 1, 1.05f);
        Assert.True(Host.RunUntil(() => Shown().Length == 2, 2));
        Assert.InRange(Time.time - started, 1.5f, 1.55f);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void OnlyStoryPlayHasTutorials()
    {
        GameHost.Fresh();
        // In replay play the wall-jump prefab is supplied, but after 1 no tutorial exists and no
        // message is shown.
        Play(PlayType.replay, 0, Tutorials(Tutorial<WalljumpTutorial>(0, t => (t.message1, t.message2) = (Message("Tutorial/Stick"), Message("Tutorial/Swipe")))));
        Host.Run(1);
        Assert.Empty(Shown());
        Assert.False(UnityEngine.Object.FindObjectOfType<LevelTutorial>());
        Assert.Empty(Host.exceptions);
    }
}
