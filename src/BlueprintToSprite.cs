/*
 * Draws level thumbnails into one shared 512×512 texture laid out as a 16×16 grid of 32-pixel
 * cells, and returns a Sprite that views one cell. Each Generate call paints into the cell chosen
 * by _count, clearing the whole texture to the base colour whenever the count is zero. ResetCount
 * restarts the grid, so later sprites overwrite earlier cells in the same texture. Only tiles
 * whose block type value is 0 or 1 are drawn, one pixel each, in the line colour.
 */
using UnityEngine;

public static class BlueprintToSprite
{
    private static readonly int FULL_DIM = 512;
    private static readonly int SPRITE_DIM = 32;
    private static readonly int SPRITES_PER_ROW = FULL_DIM / SPRITE_DIM;

    private static Texture2D _tex = new Texture2D(FULL_DIM, FULL_DIM, TextureFormat.ARGB32, false);
    private static Color32[] _cols;

    private static int _count = 0;

    static BlueprintToSprite()
    {
        _cols = _tex.GetPixels32();
        _tex.filterMode = FilterMode.Point;
    }

    public static void ResetCount()
    {
        _count = 0;
    }

    private static void Clear(BlueprintToSpriteOptionsSO options)
    {
        for(int i = 0; i < _cols.Length; i++)
        {
            _cols[i] = options.baseColor;
        }

        _count = 0;

        Apply();
    }

    public static Sprite Generate(Blueprint blueprint, BlueprintToSpriteOptionsSO options)
    {
        if(_count == 0)
        {
            Clear(options);
        }

        foreach(var data in blueprint.tileDataList)
        {
            if((int)data.blockType > 1) continue;

            int x = (int)data.localPosition.x;
            // Tile y is shifted up by 9 pixels inside the cell.
            int y = (int)data.localPosition.y + 9;

            // Example: cell 17 starts at (32, 32), so a tile at (3, 0) maps to pixel (35, 41),
            // giving index 35 + 41*512 = 21027.
            int index = IndexFromCoordinates(x, y, _count);

            // Pixels outside the texture are dropped. A pixel past the cell edge but still inside
            // the texture lands in a neighbouring cell.
            if(index < _cols.Length && index >= 0)
            {
                _cols[index] = options.lineColor;
            }
        }

        var offset = GetOffsetOf(_count) + options.startOffset;
        // The rect is the cell origin plus startOffset, sized by levelSize and pivoted at its
        // centre. Every sprite shares the one texture.
        var sprite = Sprite.Create(_tex, new Rect(offset.x, offset.y, options.levelSize.x, options.levelSize.y), Vector2.one * 0.5f);
        Apply();

        _count++;

        return sprite;
    }

    private static void Apply()
    {
        _tex.SetPixels32(_cols);
        _tex.Apply();
    }

    private static int IndexFromCoordinates(int x, int y, int spriteNum)
    {
        var startOffset = GetOffsetOf(spriteNum);

        int xMod = x + startOffset.x;
        int yMod = y + startOffset.y;

        int index = xMod + (yMod * FULL_DIM);

        return index;
    }

    private static Vector2Int GetOffsetOf(int spriteNum)
    {
        int xPart = spriteNum % SPRITES_PER_ROW;
        int yPart = spriteNum / SPRITES_PER_ROW;

        int offsetX = xPart * SPRITE_DIM;
        int offsetY = yPart * SPRITE_DIM;

        return new Vector2Int(offsetX, offsetY);
    }

}
