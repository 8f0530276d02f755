/*
 * Identifies a level by world and level number. Equality compares both numbers. ToInt and ToString
 * pack them as world times 100 plus level, so world 2 level 7 gives 207, which stays distinct only
 * for level numbers below 100.
 */
using System;

[Serializable]
public struct LevelInfo
{
    public int worldNum, levelNum;

    public LevelInfo(int worldNum, int levelNum)
    {
        this.worldNum = worldNum;
        this.levelNum = levelNum;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        LevelInfo other = (LevelInfo)obj;
        return other.levelNum == levelNum && other.worldNum == worldNum;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return ((worldNum * 100) + levelNum).ToString();
    }

    public int ToInt()
    {
        return worldNum * 100 + levelNum;
    }
}
