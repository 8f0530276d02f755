/*
 * Maps string keys to per-world colors and sprites stored in WorldColorsSO and WorldSpritesSO
 * assets, indexed by world number. Awake publishes the static instance and fills both dictionaries
 * from the inspector arrays. Each lookup picks the keyed asset, or the backup asset when the key
 * is absent, and clamps the world number into that asset's array. The Current variants read the
 * world number from CurrentLevel.levelInfo.
 */
using UnityEngine;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
public class ColorManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so callers must not use it before this component has woken.
    /// </summary>
    public static ColorManager instance;

    public WorldColorsSO backupWorldColorsSO;
    public WorldColorsSO[] worldColorSOs;
    
    public WorldSpritesSO backupWorldSpritesSO;
    public WorldSpritesSO[] worldSpriteSOs;
    
    public Dictionary<string, WorldColorsSO> worldColorDictionary = new Dictionary<string, WorldColorsSO>();
    public Dictionary<string, WorldSpritesSO> worldSpriteDictionary = new Dictionary<string, WorldSpritesSO>();
    
    void Awake()
    {
        instance = this;
        // Dictionary.Add throws on a repeated key, so two assets sharing a key make Awake fail
        // partway through.
        foreach(WorldColorsSO worldColorsSO in worldColorSOs)
        {
            worldColorDictionary.Add(worldColorsSO.key, worldColorsSO);
        }
        foreach (WorldSpritesSO spriteSo in worldSpriteSOs)
        {
            worldSpriteDictionary.Add(spriteSo.key, spriteSo);
        }
    }

    public Color GetCurrentColor(string key)
    { 
       return GetColor(key, CurrentLevel.levelInfo.worldNum);
    }
    
    public Color GetColor(string key, int worldNum)
    {
        WorldColorsSO worldColors = GetWorldColorSO(key);
        // Out-of-range worlds reuse the nearest entry: with five colors, world 7 reads index 4 and
        // world -1 reads index 0.
        worldNum = Mathf.RoundToInt(Mathf.Clamp(worldNum, 0, worldColors.worldColors.Length - 1));
        return worldColors.worldColors[worldNum];
    }

    private WorldColorsSO GetWorldColorSO(string key)
    {
        WorldColorsSO returnSO = null;
        worldColorDictionary.TryGetValue(key, out returnSO);
        // Unity's object truthiness treats a missing or destroyed asset as false, so the backup
        // asset is returned instead.
        return returnSO ? returnSO : backupWorldColorsSO;
    }

    public Sprite GetCurrentSprite(string key)
    {
        return GetSprite(key, CurrentLevel.levelInfo.worldNum);
    }
    
    public Sprite GetSprite(string key, int worldNum)
    {
        WorldSpritesSO worldSprites = GetWorldSpriteSO(key);
        // Same clamp as GetColor, but against this asset's sprite count.
        worldNum = Mathf.RoundToInt(Mathf.Clamp(worldNum, 0, worldSprites.worldSprites.Length - 1));
        return worldSprites.worldSprites[worldNum];
    }

    private WorldSpritesSO GetWorldSpriteSO(string key)
    {
        WorldSpritesSO returnSO = null;
        worldSpriteDictionary.TryGetValue(key, out returnSO);
        return returnSO ? returnSO : backupWorldSpritesSO;
    }

}
