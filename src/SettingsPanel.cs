/*
 * Binds the settings screen's controls to PlayerPrefs: on enable each slider and toggle is loaded
 * from its saved key and given a listener that writes changes back and pushes them to the audio,
 * shot or haptics systems. The mute buttons zero a slider while remembering its value, and the
 * static SetInvert and SetHaptics can be called without the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public Slider musicSlider;
    public Slider effectsSlider;
    public Button musicButton;
    public Button effectsButton;
    public Toggle invertToggle;
    public Toggle hapticToggle;
    public Toggle timerToggle;
    public Button backButton;
    public Button playButton;

    /// <summary>
    /// Value restored by a mute button when its slider was already at zero before the button had
    /// ever muted it.
    /// </summary>
    private float _savedMusicValue = 80;
    private float _savedEffectsValue = 80;

    private void OnEnable()
    {
        musicSlider.enabled = true;
        effectsSlider.enabled = true;
        // Loaded before this method adds its listeners, so on the first enable these assignments
        // do not run the handlers below.
        musicSlider.value = PlayerPrefs.GetFloat("music", 100);
        effectsSlider.value = PlayerPrefs.GetFloat("effects", 100);
        
        musicSlider.onValueChanged.AddListener((float a) =>
        {
            HandleChangeMusic();
        });
        effectsSlider.onValueChanged.AddListener((float a) =>
        {
            HandleChangeEffects();
        });
        
        musicButton.onClick.AddListener(HandleMusicButton);
        effectsButton.onClick.AddListener(HandleEffectsButton);
        
        invertToggle.isOn = 1 == PlayerPrefs.GetInt("invert", 0);
        invertToggle.onValueChanged.AddListener(HandleInvertToggle);
        hapticToggle.isOn = 1 == PlayerPrefs.GetInt("haptics", 0);
        hapticToggle.onValueChanged.AddListener(HandleHapticToggle);
        if (timerToggle)
        {
            timerToggle.isOn = 1 == PlayerPrefs.GetInt("timer", 0);
            timerToggle.onValueChanged.AddListener(HandleTimerToggle);
        }

        if (playButton)
        {
            playButton.Select();
        }

        if (backButton)
        {
            // Interactable only once the level described by LevelInfo(1,0) is recorded as
            // completed.
            backButton.interactable = ProgressLoaderSaver.GetLevelProgress(new LevelInfo(1,0)).levelStats.isCompleted;
        }
    }

    private void HandleChangeMusic()
    {
        PlayerPrefs.SetFloat("music", musicSlider.value);
        Audio.Rtpc("rtpc_options_vol_music", musicSlider.value);
    }

    private void HandleChangeEffects()
    {
        PlayerPrefs.SetFloat("effects", effectsSlider.value);
        Audio.Rtpc("rtpc_options_vol_sfx", effectsSlider.value);
    }

    private void HandleMusicButton()
    {
        // Setting the slider value raises onValueChanged, so muting and restoring also save the
        // value and update the RTPC; at 60 a press stores 60 and sets 0, and the next press
        // restores 60.
        if (musicSlider.value > 0)
        {
            _savedMusicValue = musicSlider.value;
            musicSlider.value = 0;
        }
        else
        {
            musicSlider.value = _savedMusicValue;
        }
    }

    private void HandleEffectsButton()
    {
        if (effectsSlider.value > 0)
        {
            _savedEffectsValue = effectsSlider.value;
            effectsSlider.value = 0;
        }
        else
        {
            effectsSlider.value = _savedEffectsValue;
        }
    }

    private void HandleInvertToggle(bool isOn)
    {
        Audio.Event("ui_bird");
        SetInvert(isOn);
    }

    public static void SetInvert(bool setOn)
    {
        // Stores 1 or 0; the shot manager is updated only when one exists, otherwise only the
        // saved value changes.
        PlayerPrefs.SetInt("invert", setOn ? 1 : 0);
        if (ShotManager.instance)
            ShotManager.instance.invert = setOn ? 1 : 0;
    }

    private void HandleHapticToggle(bool isOn)
    {
        Audio.Event("ui_bird");
        SetHaptics(isOn);
        if(isOn)
            HapticsManager.instance.Haptic(MyHapticTypes.Selection);
    }

    public static void SetHaptics(bool setOn)
    {
        PlayerPrefs.SetInt("haptics", setOn ? 1 : 0);
        if (HapticsManager.instance)
            HapticsManager.instance.enableHaptics = setOn ? 1 : 0;
    }

    private void HandleTimerToggle(bool isOn)
    {
        Audio.Event("ui_bird");
        TimerManager.SetEnabled(isOn);
    }

    public void ResetProgress()
    {
        ProgressLoaderSaver.ResetProgress();
    }

    public void UnlockAll()
    {
        ProgressLoaderSaver.UnlockAll();
    }
}
