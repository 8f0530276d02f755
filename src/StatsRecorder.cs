using UnityEngine;

/// <summary>
/// Records each run of the level from the bubble's spawn: gems picked up, jumps, time and realtime,
/// and on a win its completion, which it saves through ProgressLoaderSaver.CompleteLevel. The best
/// stats from before that merge stay in previousStats for the complete screen.
/// </summary>
public class StatsRecorder : MonoBehaviour
{
    public static LevelStats currentStats = new LevelStats(true);
    public static LevelStats previousStats = new LevelStats(true);

    private float _startTime;

    private void OnEnable()
    {
        Bubble.OnSpawn += HandleSpawn;
        Bubble.OnStartShot += HandleStartShot;
        Gem.OnPickup += HandlePickup;
        WinZone.OnPreWinLevel += HandleWin;
    }

    private void OnDisable()
    {
        Bubble.OnSpawn -= HandleSpawn;
        Bubble.OnStartShot -= HandleStartShot;
        Gem.OnPickup -= HandlePickup;
        WinZone.OnPreWinLevel -= HandleWin;
        TimerManager.PauseGlobalTimer();
    }

    private void HandleSpawn()
    {
        currentStats = new LevelStats(true) { time = 0, realtime = 0, jumps = 0 };
        _startTime = Time.time;
        TimerManager.StartLevelTimer();
        TimerManager.UnpauseGlobalTimer();
    }

    private void HandleStartShot(Vector2 hit)
    {
        currentStats.jumps++;
    }

    private void HandlePickup(int gemId)
    {
        currentStats.gems[gemId] = true;
    }

    private void HandleWin()
    {
        TimerManager.StopLevelTimer();
        TimerManager.PauseGlobalTimer();

        currentStats.isCompleted = true;
        currentStats.time = Time.time - _startTime;
        currentStats.realtime = TimerManager.levelTimer;

        previousStats = CurrentLevel.currentStats;
        ProgressLoaderSaver.CompleteLevel(CurrentLevel.levelInfo, currentStats, CurrentLevel.playType == PlayType.challenge);
    }
}
