/*
 * Holds one level's layout: tile records, background element records, and the level and blueprint
 * info they belong to. Tile edits stamp the blueprint info with the current UTC ticks, and
 * SaveToFile hands the whole object to BlueprintHolder.
 */
using System.Collections.Generic;

[System.Serializable]
public class Blueprint
{
    public List<TileData> tileDataList;
    public List<BackgroundElementData> backgroundElements;
    public LevelInfo levelInfo;
    public BlueprintInfo blueprintInfo;

    public Blueprint(LevelInfo levelInfo, BlueprintInfo blueprintInfo)
    {
        tileDataList = new List<TileData>();
        backgroundElements = new List<BackgroundElementData>();
        this.levelInfo = levelInfo;
        this.blueprintInfo = blueprintInfo;
    }

    /// <summary>
    /// The given list is stored by reference, not copied, so later changes to it appear here.
    /// </summary>
    public Blueprint(List<TileData> tileDatas, LevelInfo levelInfo, BlueprintInfo blueprintInfo)
    {
        tileDataList = tileDatas;
        backgroundElements = new List<BackgroundElementData>();
        this.levelInfo = levelInfo;
        this.blueprintInfo = blueprintInfo;
    }

    public void Clean()
    {

    }

    public void AddTile(TileData tileData)
    {
        tileDataList.Add(tileData);
        // Only tile changes update lastModified. Background element changes do not.
        blueprintInfo.lastModified = System.DateTime.UtcNow.Ticks;
    }

    public void RemoveTile(TileData tileData)
    {
        tileDataList.Remove(tileData);
        blueprintInfo.lastModified = System.DateTime.UtcNow.Ticks;
    }

    /// <summary>
    /// Returns the first tile of that type in list order, or null when there is none.
    /// </summary>
    public TileData GetTileOfType(BlockType type)
    {
        foreach (var t in tileDataList)
        {
            if (t.blockType == type)
            {
                return t;
            }
        }
        return null;
    }

    public void AddBackgroundElement(BackgroundElementData data)
    {
        backgroundElements.Add(data);
    }

    public void UpdateBackgroundElement(int index, BackgroundElementData data)
    {
        // Replaces the element in place, so index must already be within the list.
        backgroundElements[index] = data;
    }

    public void SaveToFile()
    {
        BlueprintHolder.SaveChangesToBlueprint(this);
    }
}
