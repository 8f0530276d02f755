/*
 * Checks that devices and UI follow saved settings, screen size and the last active controller.
 * Saved volumes become sound-engine RTPCs, haptics can be switched off, and analytics screen
 * events can be toggled. The screen's aspect sizes a widescreen column and the game-area borders.
 * The controller kind picks the hint sprites and displays. Layout and Hints build their UI inside
 * inactive objects, fill the fields, then activate and return the components under test.
 */
using System;
using System.IO;
using MoreMountains.NiceVibrations;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DeviceTests
{
    /// <summary>
    /// Joystick ids that the hint components tell apart; the tests pass Guid.NewGuid() for any
    /// other pad.
    /// </summary>
    static readonly Guid SiriRemote = new Guid("bc043dba-df07-4135-929c-5b4398d29579");
    static readonly Guid MfiController = new Guid("3d919cfa-468e-49f4-bce9-f6c43f2e7e62");

    // A menu canvas of the given size with the widescreen column, a page fitted to it and the game area.
    static (WideScreenToggle, FitToCanvasWidth, WidescreenGameArea) Layout(float width, float height)
    {
        // The canvas is inactive while it is built, and Host.Frame after activation lets the
        // layout components run once before the sizes are read.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        canvas.SetActive(false);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(width, height);
        // The column is stretched over the whole canvas by anchors 0 to 1 and a zero sizeDelta.
        // The tests then find it 1440 wide on a 4160x1920 canvas and the full 1080 on a 1080x1920
        // one.
        var toggle = Scenes.Add<RectTransform>("Column", canvas.transform).gameObject.AddComponent<WideScreenToggle>();
        var rect = (RectTransform)toggle.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        var page = Scenes.Add<RectTransform>("Page", toggle.transform).gameObject.AddComponent<FitToCanvasWidth>();
        page.waitForWideScreenToggle = toggle;
        var area = Scenes.Add<RectTransform>("GameArea", canvas.transform).gameObject.AddComponent<WidescreenGameArea>();
        area.borderLeft = Scenes.Add<Image>("Left", area.transform);
        area.borderRight = Scenes.Add<Image>("Right", area.transform);
        // The borders start disabled, so a wide screen is seen to turn them on.
        area.borderLeft.enabled = area.borderRight.enabled = false;
        canvas.SetActive(true);
        Host.Frame();
        return (toggle, page, area);
    }

    // The controller hints: a sprite, a canvas hidden in controller mode and the first level's display.
    static (ControllerDependentSprite, HideInControllerMode, AppearOnController) Hints()
    {
        var ui = new GameObject("Hints");
        ui.SetActive(false);
        var sprite = Scenes.Add<Image>("Icon", ui.transform).gameObject.AddComponent<ControllerDependentSprite>();
        // Each sprite has its own name, so the asserts can tell which one the Image shows.
        sprite.mouseSprite = new Sprite { name = "mouse" };
        sprite.controllerSprite = new Sprite { name = "controller" };
        sprite.mfiControllerSprite = new Sprite { name = "mfi" };
        sprite.siriRemoteSprite = new Sprite { name = "siri" };
        var hide = Scenes.Add<HideInControllerMode>("Hide", ui.transform);
        hide.canvas = hide.gameObject.AddComponent<Canvas>();
        var appear = Scenes.Add<AppearOnController>("Appear", ui.transform);
        appear.hideDistance = 300;
        appear.objectToControl = new GameObject("Display");
        appear.objectToControl.transform.SetParent(ui.transform);
        appear.controllerDisplay = new GameObject("Controller");
        appear.mfiControllerDisplay = new GameObject("Mfi");
        appear.SiriRemoteDisplay = new GameObject("Siri");
        ui.SetActive(true);
        return (sprite, hide, appear);
    }

    static Sprite Shown(Component c) => c.GetComponent<Image>().sprite;

    [Fact]
    public void SavedSettingsReachTheDevicesAndScreenAndControllerShapeTheUi()
    {
        var dir = GameHost.Fresh();
        PlayerPrefs.SetFloat("music", 40);
        PlayerPrefs.SetFloat("effects", 70);
        PlayerPrefs.SetInt("haptics", 1);
        // The screen is set to 2340x1080 before StartRoot, so the root managers start with a wide
        // screen.
        Screen.width = 2340;
        Screen.height = 1080;
        Scenes.StartRoot();
        // Saved volumes of 40 and 70 reach the music and effects RTPCs unchanged.
        Assert.Equal(40, SoundEngine.rtpcs["rtpc_options_vol_music"]);
        Assert.Equal(70, SoundEngine.rtpcs["rtpc_options_vol_sfx"]);

        HapticsManager.instance.Haptic(MyHapticTypes.LightImpact);
        Assert.Equal(HapticTypes.LightImpact, MMVibrationManager.lastHaptic);
        SettingsPanel.SetHaptics(false);
        HapticsManager.instance.Haptic(MyHapticTypes.Success);
        // After SetHaptics(false) the Success haptic is not played, so the count stays at the one
        // light impact.
        Assert.Equal(1, MMVibrationManager.hapticCount);

        AnalyticsManager.instance.ScreenEvent("stats");
        Assert.Equal(new[] { "stats" }, AnalyticsService.screenEvents);

        var (toggle, page, area) = Layout(4160, 1920);
        Assert.Equal(1440, ((RectTransform)toggle.transform).rect.width, 3);
        Assert.Equal(1440, ((RectTransform)page.transform).sizeDelta.x, 3);
        Assert.True(area.gameObject.activeSelf && area.borderLeft.enabled && area.borderRight.enabled);

        var (sprite, hide, _) = Hints();
        ReInput.controllers.SetLastActiveController(new Joystick("MFi", MfiController));
        Assert.Equal("mfi", Shown(sprite).name);
        // An MFi pad shows the mfi sprite and turns the hint canvas off.
        Assert.False(hide.canvas.enabled);

        var shot = Path.Combine(dir, "Screenshots", "001_000.png");
        // The order is carried out on the next frame, which writes the file.
        CameraManager.instance.OrderScreenshot(shot, new Rect(0, 0, Screen.width, Screen.height));
        Host.Frame();
        Assert.True(File.Exists(shot));
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void NarrowScreenKeepsTheFullWidthAndHidesTheGameArea()
    {
        GameHost.Fresh();
        Screen.width = 1080;
        Screen.height = 1920;
        Scenes.StartRoot();
        var (toggle, page, area) = Layout(1080, 1920);
        Assert.Equal(1080, ((RectTransform)toggle.transform).rect.width, 3);
        Assert.Equal(1080, ((RectTransform)page.transform).sizeDelta.x, 3);
        Assert.False(area.gameObject.activeSelf);
    }

    [Fact]
    public void PrivacyButtonTogglesScreenEventsOnlyWithTheUnlockInput()
    {
        GameHost.Fresh();
        Scenes.StartRoot();
        var go = new GameObject("Privacy", typeof(Image), typeof(Button));
        var button = go.AddComponent<PrivacyPolicyButton>();

        button.Click();
        AnalyticsManager.instance.ScreenEvent("comic");
        ReInput.players.GetPlayer(0).SetButton("Start", true);
        button.Click();
        AnalyticsManager.instance.ScreenEvent("credits");
        button.Click();
        AnalyticsManager.instance.ScreenEvent("settings");
        Assert.Equal(new[] { "comic", "settings" }, AnalyticsService.screenEvents);
    }

    [Fact]
    public void ControllerKindPicksTheSpriteHintAndFirstLevelDisplay()
    {
        GameHost.Fresh();
        Scenes.StartRoot();
        // Story play is set before Hints builds AppearOnController, whose display starts hidden.
        CurrentLevel.playType = PlayType.story;
        var (sprite, hide, appear) = Hints();
        Assert.False(appear.objectToControl.activeSelf);

        ReInput.controllers.SetLastActiveController(new Joystick("Remote", SiriRemote));
        Assert.Equal("siri", Shown(sprite).name);
        // The Siri remote shows its own sprite and display, and hides the hint canvas.
        Assert.True(appear.objectToControl.activeSelf && appear.SiriRemoteDisplay.activeSelf);
        Assert.False(hide.canvas.enabled);

        // An id that matches neither named controller counts as a generic pad.
        ReInput.controllers.SetLastActiveController(new Joystick("Pad", Guid.NewGuid()));
        Assert.Equal("controller", Shown(sprite).name);
        Assert.True(appear.controllerDisplay.activeSelf);
        Assert.False(appear.SiriRemoteDisplay.activeSelf);

        // The mouse brings back the mouse sprite and the canvas; the display is hidden again
        // within 0.6 s.
        ReInput.controllers.SetLastActiveController(ReInput.controllers.Mouse);
        Assert.Equal("mouse", Shown(sprite).name);
        Assert.True(hide.canvas.enabled);
        Host.Run(0.6f);
        Assert.False(appear.objectToControl.activeSelf);
        Assert.Empty(Host.exceptions);

        // A disabled hint canvas no longer follows the controller, and catches up when enabled again.
        hide.gameObject.SetActive(false);
        ReInput.controllers.SetLastActiveController(new Joystick("Pad", Guid.NewGuid()));
        Assert.True(hide.canvas.enabled);
        hide.gameObject.SetActive(true);
        Assert.False(hide.canvas.enabled);
    }
}
