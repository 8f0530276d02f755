/*
 * Tracks two stopwatches in static state on unscaled time, so Time.timeScale does not affect them,
 * and persists whether timing is shown. The level timer reports live elapsed time while running
 * and a saved value while stopped; the global timer adds the running stretch to a total banked on
 * each pause. RestartTimer zeroes both and leaves them paused, so StartLevelTimer and
 * UnpauseGlobalTimer must follow for either to count.
 */
using System;
using UnityEngine;

public static class TimerManager
{
    public static System.Action<bool> OnChangeEnabled;
    public static bool enableTimer { get; private set; }
    
    static float _levelStartTime;
    static float _savedLevelTime;
	static float _lastGlobalStartTime;
	static float _accumulatedGlobalTime;
	static bool _levelTimerPaused = true;
	static bool _globalTimerPaused = true;

    public static float globalTimer
	{
		get
		{
			if (_globalTimerPaused) return _accumulatedGlobalTime;
			return _accumulatedGlobalTime + Time.unscaledTime - _lastGlobalStartTime;
		}
	}

	public static float levelTimer
	{
		get { return _levelTimerPaused ? _savedLevelTime : Time.unscaledTime - _levelStartTime; }
	}

	[RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        // Reads the saved setting when the game starts; only a stored 1 turns it on.
        enableTimer = PlayerPrefs.GetInt("timer", 0) == 1;
    }
    
    public static void SetEnabled(bool setOn)
    {
        enableTimer = setOn;
        PlayerPrefs.SetInt("timer", setOn ? 1 : 0);
        if (setOn)
        {
            _savedLevelTime = 0;
            _accumulatedGlobalTime = 0;
        }
        OnChangeEnabled?.Invoke(setOn);
    }

	public static void StartLevelTimer()
	{
		_levelStartTime = Time.unscaledTime;
		_levelTimerPaused = false;
	}

	public static void StopLevelTimer()
	{
		_savedLevelTime = Time.unscaledTime - _levelStartTime;
		_levelTimerPaused = true;
	}

	public static void RestartTimer()
	{
		_savedLevelTime = 0;
		_levelStartTime = Time.unscaledTime;
		_levelTimerPaused = true;

		_lastGlobalStartTime = Time.unscaledTime;
		_accumulatedGlobalTime = 0f;
		_globalTimerPaused = true;
	}

	public static void PauseGlobalTimer()
	{
		// The early return keeps a repeated pause from banking the same stretch twice.
		if (_globalTimerPaused) return;

		_accumulatedGlobalTime += Time.unscaledTime - _lastGlobalStartTime;
		_globalTimerPaused = true;
	}

	public static void UnpauseGlobalTimer()
	{
		if (!_globalTimerPaused) return;

		_lastGlobalStartTime = Time.unscaledTime;
		_globalTimerPaused = false;
	}

	public static string TimeToStringShort(float time)
	{
		// Truncates rather than rounds: 75.456 gives 75.45.
		return $"{(int)time:00}.{(int)(time * 100) % 100:00}";
	}

	public static string TimeToStringLong(float time)
	{
		// Example: 75.456 gives 01:15.45.
		return $"{(int)(time / 60):00}:{(int)time % 60:00}.{(int)(time * 100) % 100:00}";
	}
}
