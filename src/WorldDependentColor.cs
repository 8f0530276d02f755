/*
 * On enable, colours the sprite by world number. It falls back to the first colour when `colors`
 * has no entry for the world, so `colors` must not be empty.
 */
using UnityEngine;

public class WorldDependentColor : MonoBehaviour
{
	public Color[] colors;

	private SpriteRenderer _spriteRenderer;

	private void OnEnable()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		
		if (!_spriteRenderer)
		{
			_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		}
		
		if (colors.Length > CurrentLevel.levelInfo.worldNum)
		{
			_spriteRenderer.color = colors[CurrentLevel.levelInfo.worldNum];
		}
		else
		{
			_spriteRenderer.color = colors[0];
		}
	}
}
