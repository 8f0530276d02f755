// Stand-ins for the device and service ends of the game: the sound engine that Audio talks to and
// the analytics service that AnalyticsManager sends screen events to. Nothing is played or sent:
// each keeps what it was told, so the host can show and check it, and forgets it on Host.Reset.
using System.Collections.Generic;
using UnityEngine;

public static class SoundEngine
{
    public static readonly List<string> events = new List<string>();
    public static readonly Dictionary<string, string> states = new Dictionary<string, string>();
    public static readonly Dictionary<string, string> switches = new Dictionary<string, string>();
    public static readonly Dictionary<string, float> rtpcs = new Dictionary<string, float>();
    public static bool isMusicPlaying;

    static SoundEngine()
    {
        Host.onReset += () => { events.Clear(); states.Clear(); switches.Clear(); rtpcs.Clear(); isMusicPlaying = false; };
    }

    static string On(string name, GameObject gameObject) => gameObject ? name + "@" + gameObject.name : name;

    public static void PostEvent(string eventName, GameObject gameObject) => events.Add(On(eventName, gameObject));
    public static void SetSwitch(string group, string value, GameObject gameObject) => switches[On(group, gameObject)] = value;
    public static void SetState(string group, string value) => states[group] = value;
    public static void SetRtpc(string name, float value) => rtpcs[name] = value;
    public static void SetMusic(bool play) => isMusicPlaying = play;
}

public static class AnalyticsService
{
    public static readonly List<string> screenEvents = new List<string>();

    static AnalyticsService()
    {
        Host.onReset += () => screenEvents.Clear();
    }

    public static void ScreenEvent(string screenName) => screenEvents.Add(screenName);
}
