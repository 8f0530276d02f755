/*
 * Each LateUpdate, if a sheet exists for the current world, replaces the shown sprite with the
 * same-named sprite from that sheet. Frames set elsewhere are remapped per world this way.
 */
using System;
using UnityEngine;

/// <summary>
/// Wraps a sprite array so Unity can serialize an array of them.
/// </summary>
[Serializable]
public class SpriteSheet
{
	public Sprite[] sprites;
}

public class WorldDependentAnimation : MonoBehaviour
{
	public SpriteSheet[] spriteSheets;

	private SpriteRenderer _spriteRenderer;

	private void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();

		// Falls back to a child renderer.
		if (!_spriteRenderer)
		{
			_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		}
	}

	private void LateUpdate()
	{
		if (spriteSheets.Length > CurrentLevel.levelInfo.worldNum)
		{
			string spriteName = _spriteRenderer.sprite.name;

			SpriteSheet spriteSheet = spriteSheets[CurrentLevel.levelInfo.worldNum];
			// `Array.Find` gives null when no sprite has a matching name.
			Sprite sprite = Array.Find(spriteSheet.sprites, item => item.name == spriteName);
			_spriteRenderer.sprite = sprite;
		}
	}
}
