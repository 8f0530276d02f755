/*
 * Plain data for levels: a serializable pack holds worlds, each holding blueprints, with
 * timestamps and text metadata alongside.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct WorldPack
{
    public List<World> worlds;
    public WorldPackInfo worldPackInfo;
}

[System.Serializable]
public struct WorldPackInfo
{
    public long modified;

}

[System.Serializable]
public struct World
{
    public List<Blueprint> blueprints;
    public WorldInfo worldInfo;
}

[System.Serializable]
public struct BlueprintInfo
{
    public long created;
    public long lastModified;
    public string author;
    public string title;
    public string description;
    public string message;
}

/// <summary>
/// Not marked serializable; a default instance reads shotType notLegal and isDangerous false.
/// </summary>
public struct PredictedShotInfo
{
    public ShotType shotType;
    public bool isDangerous;
    public RegisterTrajectory registerTrajectory;
}
