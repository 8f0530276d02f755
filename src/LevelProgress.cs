/*
 * Keeps the best stats for one level and for its challenge variant. Complete merges a run into the
 * matching stats, then copies challenge gems and the super gem into the normal stats.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelProgress {
    public LevelInfo levelInfo;
    
    [SerializeField]
    public LevelStats levelStats = new LevelStats(true);

    public LevelStats levelStatsChallenge = new LevelStats(true);
    
    /// <summary>
    /// Completes the level
    /// </summary>
    /// <param name="newStats">The new stats found when beating this level</param>
    /// <param name="isChallenge">If the stats are for the standard level, or challenge level</param>
    public LevelStats Complete(LevelStats newStats, bool isChallenge) {
        if (isChallenge) {
            levelStatsChallenge.UpdateStats(newStats);
            // Both branches inject, so the normal stats always include every gem earned in either
            // variant, and a normal run never loses challenge gems.
            InjectChallengeHearts();
            return levelStatsChallenge;
        }
        levelStats.UpdateStats(newStats);
        InjectChallengeHearts();
        return levelStats;
    }

    public void Reset() {
        levelStats = new LevelStats(true);
        levelStatsChallenge = new LevelStats(true);
    }

    /// <summary>
    /// Takes the hearts from the challenge and saves them in the normal level's stats
    /// </summary>
    public void InjectChallengeHearts() {
        // Gems are ORed index by index, so the challenge gem array must be at least as long as the
        // normal one.
        for (var i = 0; i < levelStats.gems.Length; i++) {
            levelStats.gems[i] = levelStats.gems[i] || levelStatsChallenge.gems[i];
        }
        levelStats.superGem = levelStats.superGem || levelStatsChallenge.superGem;
    }
}
