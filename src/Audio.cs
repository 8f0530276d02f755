using UnityEngine;

/// <summary>
/// The game's sound: events, switches, states, RTPC values and the music go to the sound engine.
/// At start it applies the music and effects volumes that SettingsPanel saved.
/// </summary>
public static class Audio
{
    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        Rtpc("rtpc_options_vol_music", PlayerPrefs.GetFloat("music", 100));
        Rtpc("rtpc_options_vol_sfx", PlayerPrefs.GetFloat("effects", 100));
    }

    public static void Event(string eventName)
    {
        SoundEngine.PostEvent(eventName, null);
    }

    public static void Event(string eventName, GameObject gameObject)
    {
        SoundEngine.PostEvent(eventName, gameObject);
    }

    public static void Switch(string switchGroup, string switchState)
    {
        SoundEngine.SetSwitch(switchGroup, switchState, null);
    }

    public static void Switch(string switchGroup, string switchState, GameObject gameObject)
    {
        SoundEngine.SetSwitch(switchGroup, switchState, gameObject);
    }

    public static void State(string stateGroup, string state)
    {
        SoundEngine.SetState(stateGroup, state);
    }

    public static void Rtpc(string rtpcName, float value)
    {
        SoundEngine.SetRtpc(rtpcName, value);
    }

    public static void SetMusic(bool setOn)
    {
        SoundEngine.SetMusic(setOn);
    }
}
