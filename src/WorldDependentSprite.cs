/*
 * Sets the sprite on this object's SpriteRenderer, a child's SpriteRenderer or a UI Image to the
 * entry of sprites picked by the current world number. It refreshes when enabled and again
 * whenever LevelGenerator announces a new section.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldDependentSprite : MonoBehaviour
{
    public Sprite[] sprites;

    SpriteRenderer _spriteRenderer;
    Image _image;

    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        if (!_spriteRenderer)
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        // The Image is looked up only when no SpriteRenderer was found, so a renderer always takes
        // priority over an Image.
        if (!_spriteRenderer)
        {
            _image = GetComponent<Image>();
        }
    }

    void OnEnable()
    {
        UpdateSprite();
        LevelGenerator.OnNewSection += UpdateSprite;
    }

    void OnDisable()
    {
        LevelGenerator.OnNewSection -= UpdateSprite;
    }

    void UpdateSprite(LevelSection levelSection)
    {
        UpdateSprite();
    }

    void UpdateSprite()
    {
        // Worlds past the end of the array fall back to the first sprite, so the array needs at
        // least one entry. For example, three sprites and world 5 give sprites[0].
        if (sprites.Length > CurrentLevel.levelInfo.worldNum)
        {
            if (_spriteRenderer)
            {
                _spriteRenderer.sprite = sprites[CurrentLevel.levelInfo.worldNum];
            }
            else if (_image)
            {
                _image.sprite = sprites[CurrentLevel.levelInfo.worldNum];
            }
        }
        else
        {
            if (_spriteRenderer)
            {
                _spriteRenderer.sprite = sprites[0];
            }
            else if (_image)
            {
                _image.sprite = sprites[0];
            }
        }
    }
}
