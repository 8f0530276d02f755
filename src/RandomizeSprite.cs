/*
 * Gives the object's own sprite renderer, or else the first one in its children, a random sprite
 * from sprites once on Awake.
 */
using UnityEngine;

public class RandomizeSprite : MonoBehaviour
{
    public Sprite[] sprites;
    SpriteRenderer _spriteRenderer;

    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        if (!_spriteRenderer)
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        // The integer Random.Range leaves out the upper bound, so every index from 0 to Length-1
        // can be chosen.
        _spriteRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
    }

    
}
