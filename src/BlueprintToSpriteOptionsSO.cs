/*
 * Editor asset holding the colours and placement rectangle that BlueprintToSprite uses when
 * drawing and cutting thumbnails.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BlueprintToSpriteOptions", menuName = "SO/BlueprintToSpriteOptionSO")]
public class BlueprintToSpriteOptionsSO : ScriptableObject
{
    public Color baseColor;
    public Color lineColor;
    public Vector2Int startOffset;
    public Vector2Int levelSize;
}
