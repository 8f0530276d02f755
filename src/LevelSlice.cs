/*
 * Describes a subset of the game by listing world numbers and how many levels of each world are
 * included.
 */
using System;

[Serializable]
public class LevelSlice {
    public int[] worlds;
    public int numLevelsInWorld;

    public bool IsWithinSlice(LevelInfo levelInfo) {
        foreach(var w in worlds) {
            if (levelInfo.worldNum == w) {
                // With numLevelsInWorld 5, only level numbers below 5 count as inside, for example
                // 0 to 4.
                if(levelInfo.levelNum < numLevelsInWorld) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsWithinSlice(WorldInfo worldInfo) {
        foreach (var w in worlds) {
            if (worldInfo.worldNum == w) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the world's position in worlds, or -1 when it isn't listed.
    /// </summary>
    public int GetWorldIndex(int worldNum) {
        for(var i = 0; i < worlds.Length; i++) {
            if(worlds[i] == worldNum) {
                return i;
            }
        }
        return -1;
    }
}
