/*
 * Describes a world by its number, with flags for whether it is custom, whether its stats are
 * tracked and whether it has a story.
 */
using System;

[Serializable]
public struct WorldInfo {
    public int worldNum;
    public bool isCustomWorld;
    public bool trackStats;
    public bool hasStory;

    public WorldInfo(int worldNum, bool isCustomWorld, bool trackStats, bool hasStory) {
        this.worldNum = worldNum;
        this.isCustomWorld = isCustomWorld;
        this.trackStats = trackStats;
        this.hasStory = hasStory;
    }
}
