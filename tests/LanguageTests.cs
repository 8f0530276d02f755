/*
 * Checks localization with two completed levels and current level 1-1 on disk. It builds a page of
 * language buttons, two localized labels and a tutorial manager, and checks the English texts. The
 * second button then switches to Swedish, and the labels and a tutorial message are checked in
 * Swedish. A second start shows the chosen language is kept.
 */
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    /// <summary>
    /// Puts a Text and a Localize on a new child named after the term; the message prefab passes
    /// null, so its Localize starts with no term.
    /// </summary>
    static Localize Label(string term, Transform parent)
    {
        var localize = Scenes.Add<Text>(term, parent).gameObject.AddComponent<Localize>();
        localize.mTerm = term;
        return localize;
    }

    static string Shown(Component c) => c.GetComponent<Text>().text;

    [Fact]
    public void OneButtonPerLanguageAndTheChosenOneShowsTermsWithLevelAndProgress()
    {
        var dir = GameHost.Fresh();
        File.WriteAllText(Path.Combine(dir, "progress.json"), "{\"progresses\":[" +
            "{\"levelInfo\":{\"worldNum\":1,\"levelNum\":0},\"levelStats\":{\"isCompleted\":true,\"time\":5,\"realtime\":5,\"jumps\":3,\"gems\":[true,true,true],\"superGem\":false}}," +
            "{\"levelInfo\":{\"worldNum\":1,\"levelNum\":1},\"levelStats\":{\"isCompleted\":true,\"time\":5,\"realtime\":5,\"jumps\":3,\"gems\":[true,true,true],\"superGem\":false}}]," +
            "\"currentLevel\":{\"worldNum\":1,\"levelNum\":1}}");
        Scenes.StartRoot();

        // A page with the language buttons, two labels and the tutorial messages.
        var page = new GameObject("Page", typeof(RectTransform));
        // The page stays inactive while its fields are wired and is activated afterwards, so its
        // components wake with their references already set.
        page.SetActive(false);
        var spawner = Scenes.Add<LanguageButtonSpawner>("Languages", page.transform);
        spawner.languageButtonPrefab = Host.Prefab("LanguageButton", go =>
            go.AddComponent<ChooseLanguageButton>().text = Scenes.Add<Text>("Text", go.transform));
        var level = Label("Level/Number", page.transform);
        var progress = Label("Stats/Progress", page.transform);
        var tutorials = Scenes.Add<TutorialManager>("Tutorials", page.transform);
        tutorials.tutorialPrefabs = new GameObject[0];
        tutorials.messageParent = page.transform;
        tutorials.messagePrefab = Host.Prefab("Message", go =>
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<TutorialMessage>().text = Label(null, go.transform);
        });
        page.SetActive(true);
        Host.Frame();

        var buttons = spawner.GetComponentsInChildren<ChooseLanguageButton>();
        Assert.Equal(new[] { "English", "Swedish" }, buttons.Select(b => b.text.text));
        // The current level number 1 is shown one-based, as "Level 2".
        Assert.Equal("Level 2", Shown(level));
        Assert.Equal("2% complete", Shown(progress));

        buttons[1].Click();
        Assert.Equal("Swedish", LocalizationManager.CurrentLanguage);
        Assert.Equal("Nivå 2", Shown(level));
        Assert.Equal("2% klart", Shown(progress));

        var message = ScriptableObject.CreateInstance<TutorialMessageSO>();
        message.text = "Tutorial/Swipe";
        message.size = Vector2.one;
        tutorials.SendMessage(message);
        Assert.Equal("Svep för att hoppa", Shown(page.GetComponentInChildren<TutorialMessage>().text));
        Assert.Empty(Host.exceptions);

        // Started again, the game keeps the chosen language.
        Host.Reset();
        Scenes.StartRoot();
        page = new GameObject("Page");
        page.SetActive(false);
        level = Label("Level/Number", page.transform);
        page.SetActive(true);
        Assert.Equal("Nivå 2", Shown(level));
    }
}
