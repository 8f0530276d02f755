/*
 * Describes one placed tile: its block type and its position and rotation relative to its section.
 * It also holds an inverted position and blocked directions, which the constructor leaves unset.
 * BlockSpriteData pairs a sprite type with a rotation that defaults to up.
 */
using System;
using UnityEngine;

[Serializable]
public class TileData
{
    public BlockType blockType;
    [HideInInspector]
    public Vector2 localPosition;
    [HideInInspector]
    public float localRotation;
    [HideInInspector]
    public Vector2 localPositionInverted;
    [HideInInspector]
    public bool[] blockedDirections;

    public TileData(BlockType blockType, Vector2 localPosition, float localRotation)
    {
        this.blockType = blockType;
        this.localPosition = localPosition;
        this.localRotation = localRotation;
    }
}

public struct BlockSpriteData
{
    public BlockSpriteType spriteType;
    public BlockSpriteRotation spriteRotation;

    public BlockSpriteData(BlockSpriteType spriteType)
    {
        this.spriteType = spriteType;
        this.spriteRotation = BlockSpriteRotation.up;
    }

    public BlockSpriteData(BlockSpriteType spriteType, BlockSpriteRotation spriteRotation)
    {
        this.spriteType = spriteType;
        this.spriteRotation = spriteRotation;
    }
}
