/*
 * Stores the best results for a level. 999 marks time, realtime and jumps as unset, and
 * UpdateStats keeps the lower values and ORs completion and gems.
 */
using System;
using UnityEngine;

[Serializable]
public struct LevelStats {
    public LevelStats(bool auto) {
        time = 999f;
        realtime = 999f;
        jumps = 999;
        gems = new[] { false, false, false };
        isCompleted = false;
        superGem = false;
    }

    public void UpdateStats(LevelStats newStats) {
        isCompleted = isCompleted || newStats.isCompleted;
        if (newStats.time < time) {
            time = newStats.time;
        }
        if (newStats.realtime < realtime) {
            realtime = newStats.realtime;
        }
        if (newStats.jumps < jumps) {
            jumps = newStats.jumps;
        }
        // Copying the array first keeps struct copies that shared the old array unchanged.
        // newStats.gems needs at least three entries.
        gems = new[] { gems[0], gems[1], gems[2] };
        for (var i = 0; i < gems.Length; i++) {
            gems[i] = gems[i] || newStats.gems[i];
        }
        superGem = superGem || newStats.superGem;
    }

    public bool isCompleted;
    public float time;
    public float realtime;
    public int jumps;
    public bool[] gems;
    public bool superGem;
}
